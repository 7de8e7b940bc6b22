/*
 * Shows a pooled message box under the HUD. Init fills the text and layout, and both buttons go to
 * one click handler. The callback runs only for OK, and the box is then recycled.
 */
using System;
using UnityEngine;

public class Alert : MonoBehaviour
{
	public UILabel info_txt;
	public GameObject btn_ok;
	public GameObject btn_close;
	public Action goAction;

	public static void Init(string info, Action action = null)
	{
		Alert alert = GameObjectPool.Instantiate<Alert>( "Alert", HUD.instance.transform, Vector3.zero );
		alert.info_txt.text = info;
		// With no callback, the close button is hidden and OK is centred at x 0. With a callback,
		// OK moves to x 120 beside close.
		if(action == null){
			alert.goAction = null;
			alert.btn_close.SetActive(false);
			alert.btn_ok.transform.localPosition = new Vector3(0,-60,0);
		} else {
			alert.goAction = action;
			alert.btn_close.SetActive(true);
			alert.btn_ok.transform.localPosition = new Vector3(120,-60,0);
		}
	}

	void OnEnable()
	{
		UIEventListener.Get(btn_ok).onClick += onClick;
		UIEventListener.Get(btn_close).onClick += onClick;
	}

	void OnDisable()
	{
		UIEventListener.Get(btn_ok).onClick -= onClick;
		UIEventListener.Get(btn_close).onClick -= onClick;
	}

	void onClick(GameObject go)
	{
		if(go == btn_ok && goAction != null){
			goAction();
		}

		Close();
	}

	void Close()
	{
		GameObjectPool.Recycle(this.gameObject);
	}
}
