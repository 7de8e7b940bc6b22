/*
 * Resets the sprite and background to full opacity whenever the object is enabled.
 */
using UnityEngine;

public class EmojiMsg : MonoBehaviour {
    public UISprite sprite;
    public UISprite bg;

    void OnEnable()
    {
        sprite.alpha = 1;
        bg.alpha = 1;
    }
	
	void Update ()
    {
	}
}
