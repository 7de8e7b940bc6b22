/*
 * Pools copies of prefabs in two static maps: prefabOf remembers which prefab each copy came from,
 * and recycled holds inactive copies waiting for reuse. Instantiate reuses a surviving recycled
 * copy or makes a new one, then parents, positions and activates it. Recycle deactivates a copy
 * and files it under its prefab.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reuses recycled copies of the same prefab; copies destroyed by their owner are dropped.
/// </summary>
public class GameObjectPool
{
  static Dictionary<GameObject, List<GameObject>> recycled = new Dictionary<GameObject, List<GameObject>> ();
  static Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject> ();

  public static T Instantiate<T> (string name, Transform parent, Vector3 localPosition) where T : Component
  {
    return Instantiate<T> (Resources.Load<GameObject> (name), parent, localPosition);
  }

  public static T Instantiate<T> (GameObject prefab, Transform parent, Vector3 localPosition) where T : Component
  {
    GameObject go = null;
    List<GameObject> list;
    if (recycled.TryGetValue (prefab, out list)) {
      // Copies destroyed while waiting compare equal to null in Unity, so they are pruned here
      // before one is taken.
      list.RemoveAll (o => o == null);
      if (list.Count > 0) {
        go = list[0];
        list.RemoveAt (0);
      }
    }
    if (go == null) {
      go = (GameObject)Object.Instantiate (prefab);
      prefabOf[go] = prefab;
    }
    go.transform.SetParent (parent, false);
    go.transform.localPosition = localPosition;
    go.SetActive (true);
    // Gives null when the object has no T component, yet the object stays active and parented.
    return go.GetComponent<T> ();
  }

  public static void Recycle (GameObject go)
  {
    go.SetActive (false);
    GameObject prefab;
    // Objects this pool did not create are only deactivated and never stored for reuse.
    if (prefabOf.TryGetValue (go, out prefab)) {
      if (!recycled.ContainsKey (prefab)) recycled[prefab] = new List<GameObject> ();
      recycled[prefab].Add (go);
    }
  }
}
