/*
 * Toggles a camera-follow setting on click, keeping it in PlayerPrefs, showing its localized name
 * on a child label and applying it to the game camera if one exists.
 */
using UnityEngine;

public class CameraSet : MonoBehaviour
{
	private UILabel label;
	private int cs;

	private void Awake ()
	{
		label = GetComponentInChildren <UILabel> ();
	}

	private void OnEnable ()
	{
		// With no saved value this defaults to 1, which turns follow on.
		cs = PlayerPrefs.GetInt ("CameraSet", 1);
		SetCamera ();
	}

	private void OnClick ()
	{
		// Any value other than 1 flips to 1.
		cs = (cs == 1) ? 0 : 1;
		SetCamera ();
		PlayerPrefs.SetInt ("CameraSet", cs);
	}

	private void SetCamera ()
	{
		if (cs == 1) {
			label.text = Localization.Get ("camera-set1");
			if (GameCamera.instance != null) {
				GameCamera.instance.follow = true;
			}
		} else {
			label.text = Localization.Get ("camera-set2");
			if (GameCamera.instance != null) {
				GameCamera.instance.follow = false;
			}
		}		
	}
}
