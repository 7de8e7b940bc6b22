/*
 * Changes from one MyPage to another, either instantly or by sliding one page sideways with a
 * 0.2-second position tween. Show resets the page to the origin, activates it and sends OnEnter.
 * Hide sends OnExit while the page is still active and then deactivates it. In both slide modes
 * the old page is hidden only when the tween finishes.
 */
using UnityEngine;

public class MyPageSwitcher
{
  static void Show (MyPage page)
  {
    if (page == null) return;
    page.transform.localPosition = Vector3.zero;
    page.gameObject.SetActive (true);
    page.SendMessage ("OnEnter", SendMessageOptions.DontRequireReceiver);
  }

  static void Hide (MyPage page)
  {
    if (page == null) return;
    page.SendMessage ("OnExit", SendMessageOptions.DontRequireReceiver);
    page.gameObject.SetActive (false);
  }

  static void SlideTransform (MyPage page, Vector3 from, Vector3 to, System.Action onComplete)
  {
    // With a null page no tween starts and onComplete never runs, so the old page is not hidden.
    if (page == null) return;
    page.transform.localPosition = from;
    TweenPosition tw = TweenPosition.Begin (page.gameObject, 0.2f, to);
    tw.SetOnFinished (delegate() {
      onComplete ();
    });
  }

  public static void Switch (MyPage oldPage, MyPage page, SwitchTransitionType type=SwitchTransitionType.None)
  {
    if (type == SwitchTransitionType.None) {
      Show (page);
      Hide (oldPage);
    }
    if (type == SwitchTransitionType.SlideInRight) {
      Show (page);
      // The new page starts one screen width to the right and slides to the origin over the old
      // page.
      SlideTransform (page, new Vector3 (Screen.width, 0, 0), Vector3.zero, delegate() {
        Hide (oldPage);
      });
    }
    if (type == SwitchTransitionType.SlideOutRight) {
      Show (page);
      // The new page is shown at once underneath, and the old page slides off to the right before
      // it is hidden.
      SlideTransform (oldPage, Vector3.zero, new Vector3 (Screen.width, 0, 0), delegate() {
        Hide (oldPage);
      });
    }
  }
}
