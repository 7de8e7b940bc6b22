/*
 * A float pair that holds a current value and a maximum it can be reset to. The arithmetic and
 * comparison operators act only on cur and leave max unchanged. Because this is a struct, the
 * operators return changed copies, so the caller must assign the result back.
 */
using UnityEngine;
using System;

[Serializable]
public struct ShadowFloat
{
  [HideInInspector]
  public float cur;
  public float max;

  public ShadowFloat(float num=0) {
    // Both values start equal, so a new value reports isInit as true.
    cur = max = num;
  }

  public void Reset()
  {
    cur = max;
  }

  public bool isInit {
    get {
      // An exact float comparison, so any change to cur that is not undone exactly makes this
      // false.
      return cur == max;
    }
  }

  public override string ToString ()
  {
    return "(" + cur + ", " + max + ")";
  }

  public static ShadowFloat operator+ (ShadowFloat value, float num)
  {
    value.cur += num;
    return value;
  }
  public static ShadowFloat operator- (ShadowFloat value, float num)
  {
    value.cur -= num;
    return value;
  }
  public static bool operator<= (ShadowFloat value, float num)
  {
    return value.cur <= num;
  }
  public static bool operator>= (ShadowFloat value, float num)
  {
    return value.cur >= num;
  }
  public static bool operator< (ShadowFloat value, float num)
  {
    return value.cur < num;
  }
  public static bool operator> (ShadowFloat value, float num)
  {
    return value.cur > num;
  }
}
