/*
 * Each frame moves size a fifth of the way toward 68 and applies it to the sprite's width and
 * height.
 */
using UnityEngine;

public class ScaleSelf : MonoBehaviour
{
	UISprite spt;

	public float size;

	void Start()
	{
		spt = GetComponent<UISprite>();
	}

	void Update()
	{
		size += (68 - size)*0.2f;
		spt.height = spt.width = (int)size;
	}
}
