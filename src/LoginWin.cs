/*
 * Login window that puts a gray hint in the email field and logs in with email and password.
 * Success loads the returned data, switches the HUD to multiplayer and destroys the window.
 * Failure shows an Alert.
 */
using UnityEngine;

public class LoginWin : MonoBehaviour
{
	public UIInput email;
	public UIInput pwd;
	public GameObject btn;
	public GameObject btn_close;
	public UILabel info_txt;
	public UILabel title_txt;

	void OnEnable()
	{
		info_txt.alpha = 0f;
		email.value = Localization.Get("account-tip");
		email.GetComponent<UILabel>().color = Color.gray;
		UIEventListener.Get(btn).onClick += onClick;
		UIEventListener.Get(btn_close).onClick += onClick;
		UIEventListener.Get(email.gameObject).onSelect += onSelect;
	}

	void OnDisable()
	{
		UIEventListener.Get(btn).onClick -= onClick;
		UIEventListener.Get(btn_close).onClick -= onClick;
		UIEventListener.Get(email.gameObject).onSelect -= onSelect;		
	}

	void onClick(GameObject go)
	{
		if(go == btn){
			DoLogin();
		}

		if(go == btn_close){
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// On focus, the hint is cleared and the text turns white. On blur, an empty field gets the
	/// gray hint back. Because the check compares against the hint text, a typed value equal to the
	/// hint is also cleared.
	/// </summary>
	void onSelect(GameObject go, bool s)
	{
		if(s && email.value == Localization.Get("account-tip")){
			email.value = string.Empty;
			email.GetComponent<UILabel>().color = Color.white;
		}

		if(!s && email.value == string.Empty){
			email.value = Localization.Get("account-tip");
			email.GetComponent<UILabel>().color = Color.gray;
		}
	}

	void DoLogin()
	{
		// An empty password returns silently.
		if(pwd.value.Length == 0){
			return;
		}

		CloudNet.Login(email.value, pwd.value,s=>{
			GameData.Update(s);
			HUD.instance.GotoMultiPlay();
			Destroy(this.gameObject);
		},e=>{
			Alert.Init(e);
		});
	}
}
