/*
 * Extension methods on GameObject that act on its direct children by position or name. They can
 * destroy trailing children, switch children on or off by index, fetch one child or a component on
 * it, and find the first child with a given name.
 */
using UnityEngine;

public static class GameObjectExtension
{
  /// <summary>
  /// Destroy all children. You can keep only the specified number of children by using the argument "keep".
  /// </summary>
  public static void DestroyChildren (this GameObject go, int keep=0)
  {
    Transform t = go.transform;
    // Removes the last child on each pass until childCount equals keep; with 5 children and
    // keep=2, children 4, 3 and 2 go. The immediate destroy makes childCount drop inside the loop.
    while (t.childCount > keep) {
      GameObject child = t.GetChild (t.childCount - 1).gameObject;
      GameObject.DestroyImmediate (child);
    }
  }

  public static void DeactiveChildren (this GameObject go, int keep=0)
  {
    Transform t = go.transform;
    for (int i = 0; i < t.childCount; i++) {
      GameObject child = t.GetChild (i).gameObject;
      // Nothing is destroyed here: with keep=2, children 0 and 1 are activated and every later
      // child is deactivated.
      if ( i < keep )
        child.SetActive (true);
      else
        child.SetActive (false);
    }
  }

  public static GameObject GetChild (this GameObject gameObject, int index)
  {
    return gameObject.transform.GetChild (index).gameObject;
  }

  public static T GetComponentInChildrenAtIndex<T> (this GameObject gameObject, int index) where T: Component
  {
    return gameObject.transform.GetChild (index).GetComponent<T> ();
  }

  public static GameObject SearchInChildren(this GameObject gameObject, string name)
  {
    Transform t = gameObject.transform;
    for(int i = 0;i < t.childCount; i++) {
      var child = t.GetChild(i);
      if(child.name == name) {
        return child.gameObject;
      }
    }
    return null;
  }
}
