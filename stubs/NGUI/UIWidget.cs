// Stand-in for NGUI's widgets: UIWidget, UILabel, UISprite and UIPanel, holding what they draw.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public virtual int width
	{
		get { return mWidth; }
		set { mWidth = value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value; }
	}

	public void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
	[SerializeField] bool mSized;

	// Unless a width was set, it follows the text: about 12 pixels a character.
	public override int width
	{
		get { return mSized ? mWidth : (text ?? string.Empty).Length * 12; }
		set { mWidth = value; mSized = true; }
	}
}

public class UISprite : UIWidget
{
	public string spriteName;
	public float fillAmount = 1f;
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
}
