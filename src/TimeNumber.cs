/*
 * A float that remembers its previous value, so callers can check whether the last change crossed
 * a threshold. Adding or subtracting copies cur into old before cur changes, while the constructor
 * and Set give both the same value. The ordering operators compare cur only, but == against a
 * float reports whether that number lies strictly between old and cur, in either direction.
 */
using UnityEngine;
using System;

[Serializable]
public struct TimeNumber
{
  public float cur;
  public float old;

  public TimeNumber(object num) {
    // Accepts any value that Convert.ToSingle can convert, such as ints, doubles or numeric
    // strings.
    float tmp = Convert.ToSingle(num);
    old = tmp;
    cur = tmp;
  }
  public void Set (object num)
  {
    float tmp = Convert.ToSingle(num);
    old = tmp;
    cur = tmp;
  }

  public override bool Equals (object obj)
  {
    Debug.Log(obj);
    return base.Equals (obj);
  }

  public override int GetHashCode ()
  {
    return base.GetHashCode ();
  }

  public override string ToString ()
  {
    return "(" + cur + ", " + old + ")";
  }

  public static TimeNumber operator+ (TimeNumber value, float num)
  {
    // Saving old first is what lets == see the interval that this step covered.
    value.old = value.cur;
    value.cur += num;
    return value;
  }
  public static TimeNumber operator- (TimeNumber value, float num)
  {
    value.old = value.cur;
    value.cur -= num;
    return value;
  }
  public static bool operator<= (TimeNumber value, float num)
  {
    return value.cur <= num;
  }
  public static bool operator>= (TimeNumber value, float num)
  {
    return value.cur >= num;
  }
  public static bool operator< (TimeNumber value, float num)
  {
    return value.cur < num;
  }
  public static bool operator> (TimeNumber value, float num)
  {
    return value.cur > num;
  }

  public static bool operator== (TimeNumber value, float num)
  {
    // With old 3 and cur 5, == 4 is true but == 3 and == 5 are false because the bounds are
    // excluded; after Set both bounds are equal, so == is always false.
    if (value.old < num && num < value.cur)
      return true;
    if (value.old > num && num > value.cur)
      return true;
    return false;
  }
  public static bool operator!= (TimeNumber value, float num)
  {
    return !(value == num);
  }
}
