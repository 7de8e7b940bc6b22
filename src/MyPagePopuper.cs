/*
 * Opens and closes a MyPage as a popup, either instantly or by tweening its local scale for 0.2
 * seconds with an ease-in-out curve. Popup activates the page and then grows it from 1% to full
 * size. Popdown shrinks the page first and deactivates it only in the tween's finish callback, so
 * it stays visible while it animates.
 */
using UnityEngine;

public class MyPagePopuper
{
  static System.Action hs;
  static void Show (MyPage page)
  {
    if (page == null) return;
    page.transform.localPosition = Vector3.zero;
    page.gameObject.SetActive (true);
  }

  static void Hide (MyPage page)
  {
    if (page == null) return;
    page.gameObject.SetActive (false);
  }

  static void ScaleTransform (MyPage page, Vector3 from, Vector3 to, System.Action onComplete)
  {
    page.transform.localScale = from;
    TweenScale tw = TweenScale.Begin (page.gameObject, 0.2f, to);
    tw.method = UITweener.Method.EaseInOut;
    tw.SetOnFinished (delegate() {
      onComplete ();
    });
  }

  public static void Popup (MyPage page, PopupTransitionType type = PopupTransitionType.ScaleIn)
  {
    // Only None and ScaleIn are handled; any other type leaves the page untouched.
    if (type == PopupTransitionType.None) {
      Show (page);
    }
    if (type == PopupTransitionType.ScaleIn) {
      Show (page);
      ScaleTransform (page, Vector3.one * 0.01f, Vector3.one, delegate() {});
    }
  }

  public static void Popdown (MyPage page, PopupTransitionType type = PopupTransitionType.ScaleOut)
  {
    if (type == PopupTransitionType.None) {
      Hide (page);
    }
    // The scale is left at 1% after hiding, but the next ScaleIn popup sets its start scale again.
    if (type == PopupTransitionType.ScaleOut) {
      ScaleTransform (page, Vector3.one, Vector3.one * 0.01f, delegate() {
        Hide (page);
      });
    }
  }
}
