/*
 * Bob pulses a GameObject: it scales to 1.2 and turns red over 0.15 s, then returns to normal size
 * and white.
 */
using UnityEngine;

public class Utils
{
	public static void Bob( GameObject go )
	{		
		TweenScale.Begin(go, 0.15f, Vector3.one*1.2f).AddOnFinished(() => {
			TweenScale.Begin(go, 0.15f, Vector3.one);
		});

		TweenColor.Begin(go, 0.15f, Color.red).AddOnFinished(() => {
			TweenColor.Begin(go, 0.15f, Color.white);
		});
	}
}
