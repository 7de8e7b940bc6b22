/*
 * Small conversion helpers: a typed dictionary lookup with a fallback, parsing of bools and
 * Vector2 values from strings, and conversion between 2D directions and angles in degrees.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class OtherExtension
{
  public static T GetValue<T>(this IDictionary<string, object> dict, string key, T defaultValue)
  {
    object value = defaultValue;
    if (dict.TryGetValue(key, out value))
      return (T)value;
    return defaultValue;
  }
  public static bool boolParse(this string str)
  {
    // Only the exact lowercase "true" gives true.
    return str == "true" ? true : false;
  }
  public static float ToAngle(this Vector3 vec)
  {
    // Gives degrees in -180..180, measured from +x; (0, 1) gives 90 and z is ignored.
    return Mathf.Atan2(vec.y, vec.x) * Mathf.Rad2Deg;
  }
  public static float ToAngle(this Vector2 vec)
  {
    return Mathf.Atan2(vec.y, vec.x) * Mathf.Rad2Deg;
  }
  public static Vector2 ToDirection(this float angle)
  {
    return new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
  }
  public static Vector2 ToVector2(this string str)
  {
    // Drops the first and last characters, so "(1.5,2)" gives (1.5, 2); parsing follows the
    // current culture.
    string[] axis = str.Substring(1, str.Length-2).Split(',');
    return new Vector2(float.Parse(axis[0]), float.Parse(axis[1]));
  }
}
