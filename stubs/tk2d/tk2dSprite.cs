// Stand-in for 2D Toolkit's sprites: tk2dBaseSprite, tk2dSprite and tk2dTiledSprite (colour, scale, sprite id).
using System.Collections.Generic;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public int spriteId;
	// The sprite collection's names, in id order, as the host fills them.
	public List<string> spriteNames = new List<string>();


	public int GetSpriteIdByName(string name) { return spriteNames.IndexOf(name); }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dTiledSprite : tk2dBaseSprite { }
