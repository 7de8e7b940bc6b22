using UnityEngine;

public class clickurl : MonoBehaviour
{
	public string url;
	public bool hideInMobile = true;

	void Start()
	{
		// With the default true, the sprite is hidden on mobile, but the component stays active and
		// OnClick can still fire.
		if(hideInMobile && Application.isMobilePlatform){
			GetComponent<UISprite>().enabled = false;
		}
	}

	public void OnClick()
	{
		Tracking.Event("Click_URL","link",url);
		Application.OpenURL(url);
	}
}
