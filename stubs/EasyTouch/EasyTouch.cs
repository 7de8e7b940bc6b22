// Stand-in for EasyTouch: the pinch events; the host raises them with Pinch.
public class Gesture
{
	public float deltaPinch;
}

public class EasyTouch
{
	public delegate void PinchInHandler(Gesture gesture);
	public delegate void PinchOutHandler(Gesture gesture);
	public static event PinchInHandler On_PinchIn;
	public static event PinchOutHandler On_PinchOut;

	// A positive delta is a pinch out (zoom in), a negative one a pinch in.
	public static void Pinch(float delta)
	{
		Gesture g = new Gesture { deltaPinch = System.Math.Abs(delta) };
		if (delta > 0 && On_PinchOut != null) On_PinchOut(g);
		if (delta < 0 && On_PinchIn != null) On_PinchIn(g);
	}
}
