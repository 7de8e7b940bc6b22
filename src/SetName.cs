/*
 * Prefills the current nickname and rejects names under 3 characters or containing banned words.
 * It then sends the country code and name to the cloud service and switches the HUD to multiplayer
 * on success. No failure callback is passed.
 */
using UnityEngine;

public class SetName : MonoBehaviour
{
	public UIInput input_txt;
	public UILabel info_txt;
	public GameObject login_btn;

	void Awake()
	{
		UIEventListener.Get(login_btn).onClick += ClickLogin;
	}

	void OnEnable()
	{
		input_txt.value = GameData.user.nickname;
	}

	void ClickLogin(GameObject go)
	{
		if(input_txt.value.Length < 3){
			info_txt.text = Localization.Get("type-des");
			Warning();
			return;
		}

		if(Utility.IsSensitiveWord(input_txt.value)){
			info_txt.text = Localization.Get("sensitiveword");
			Warning();
			return;
		}
		DoLogin();
	}

	void DoLogin()
	{
		CloudNet.UpdateCountry(BraneVioConfig.CountryCode, input_txt.value, s=>{
			GameData.UpdateUser(s);
			HUD.instance.GotoMultiPlay();
		});
	}

	void Warning()
	{
		info_txt.alpha = 1f;
		Utils.Bob(info_txt.gameObject);
	}
}
