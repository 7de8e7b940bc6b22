// Stand-in for NGUI's UIGrid, UIScrollView, UITextList and UIRoot.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellHeight = 200f;

	// Lays the active children out in one column, cellHeight apart.
	public void Reposition()
	{
		int n = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (t.gameObject.activeSelf) t.localPosition = new Vector3(0f, -cellHeight * n++, t.localPosition.z);
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	/// <summary>
	/// This is empty in this stub, while NGUI's ResetPosition moves the content back to the scroll
	/// view's starting corner.
	/// </summary>
	public void ResetPosition() { }
}

public class UITextList : MonoBehaviour
{
	public int paragraphHistory = 100;
	public float scrollValue;
	public List<string> lines = new List<string>();

	public void Add(string text)
	{
		lines.Add(text);
		if (lines.Count > paragraphHistory) lines.RemoveAt(0);
	}

	public void Clear() { lines.Clear(); }
}

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();
	public int manualWidth = 1136;

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
}
