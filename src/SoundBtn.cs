/*
 * Mute toggle: a click flips SoundManager.isMute and refreshes the icon by calling OnEnable again.
 */
using UnityEngine;

public class SoundBtn : MonoBehaviour
{
	public UISprite sprite;

	void OnEnable()
	{
		sprite.spriteName = SoundManager.isMute ? "sound_off" : "sound_on";
	}

	void OnClick()
	{
		SoundManager.isMute = !SoundManager.isMute;
		OnEnable();
	}
}
