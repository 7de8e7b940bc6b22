using UnityEngine;
using System.Collections.Generic;

public enum SwitchTransitionType
{
  None,
  SlideInRight,
  SlideOutRight
}

public enum PopupTransitionType
{
  None,
  ScaleIn,
  ScaleOut
}

/// <summary>
/// A page or popup under the UI root, found by its object name.
/// </summary>
public class MyPage : MonoBehaviour
{
  static MyPage current;
  static List<MyPage> popups = new List<MyPage> ();

  static MyPage Find (string name)
  {
    foreach (MyPage page in UIRoot.list[0].GetComponentsInChildren<MyPage> (true)) {
      if (page.name == name) return page;
    }
    return null;
  }

  public static void RootSwitchTo (string name, SwitchTransitionType type = SwitchTransitionType.None)
  {
    MyPage page = Find (name);
    MyPage old = current;
    // Recorded before the switch, since the new page's OnEnable may switch again.
    current = page;
    MyPageSwitcher.Switch (old == page ? null : old, page, type);
  }

  public static void RootPopUp (string name, PopupTransitionType type = PopupTransitionType.ScaleIn)
  {
    MyPage page = Find (name);
    popups.Remove (page);
    popups.Add (page);
    MyPagePopuper.Popup (page, type);
  }

  public static void RootPopDown (PopupTransitionType type = PopupTransitionType.ScaleOut)
  {
    if (popups.Count == 0) return;
    MyPage page = popups[popups.Count - 1];
    popups.RemoveAt (popups.Count - 1);
    MyPagePopuper.Popdown (page, type);
  }
}
