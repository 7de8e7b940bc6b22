// Stand-in for 2D Toolkit's tk2dCamera: only its zoom setting.
using UnityEngine;

[System.Serializable]
public class tk2dCameraSettings
{
	public float orthographicPixelsPerMeter = 220f;
}

public class tk2dCamera : MonoBehaviour
{
	public tk2dCameraSettings CameraSettings = new tk2dCameraSettings();
}
