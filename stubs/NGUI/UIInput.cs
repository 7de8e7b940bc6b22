// Stand-in for NGUI's UIInput: a text field whose value shows on its label; selection and submit.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput selection;
	public UILabel label;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	[SerializeField] string mValue = string.Empty;

	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? string.Empty;
			UILabel l = label != null ? label : GetComponent<UILabel>();
			if (l != null) l.text = mValue;
		}
	}

	// Selecting sends OnSelect(true) to the object, unselecting OnSelect(false), as NGUI does.
	public bool isSelected
	{
		get { return selection != null && selection == this; }
		set
		{
			if (value == isSelected) return;
			if (value && selection != null) selection.isSelected = false;
			selection = value ? this : null;
			gameObject.SendMessage("OnSelect", value, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void Submit()
	{
		EventDelegate.Execute(onSubmit);
	}
}
