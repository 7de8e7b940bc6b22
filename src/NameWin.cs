/*
 * Rename window that checks the typed name for length, banned words and enough gold, then sends it
 * to the cloud service. On success it updates the user, records the purchase at the rename cost
 * and pops the window.
 */
using UnityEngine;

public class NameWin : MonoBehaviour
{
	public UILabel code_txt;
	public UILabel info_txt;
	public GameObject btn;
	public GameObject btn_close;

	/// <summary>
	/// The same cost is shown, checked against gold locally and passed to tracking.
	/// </summary>
	int RenameCost = Shop.PRICE_RENAME;

	/// <summary>
	/// Handlers are added in Awake and never removed, so each object adds them only once, however
	/// often it is shown.
	/// </summary>
	void Awake()
	{
		UIEventListener.Get(btn).onClick += onClick;
		UIEventListener.Get(btn_close).onClick += onClick;
	}

	void OnEnable()
	{
		code_txt.text = string.Empty;
		info_txt.text = Localization.Format("item-cost",RenameCost);
	}

	void onClick(GameObject go)
	{
		if(go == btn){
			ReName();
		}

		if(go == btn_close){
			Close();
		}
	}

	void ReName()
	{
		if(code_txt.text.Length < 3){
			info_txt.text = Localization.Get("type-des");
			Warning();
			return;
		}

		if(Utility.IsSensitiveWord(code_txt.text)){
			info_txt.text = Localization.Get("sensitiveword");
			Warning();
			return;
		}

		if(GameData.user.gold < RenameCost){
			info_txt.text = Localization.Format("item-cost",RenameCost);
			Warning();
			return;
		}

		CloudNet.ReName(code_txt.text,s=>{
			GameData.UpdateUser(s);
			Tracking.ItemPurchase("重命名",1,RenameCost);
			Close();
		},e=>{
			Alert.Init(e);
		});
	}

	void Warning()
	{
		info_txt.alpha = 1f;
		Utils.Bob(info_txt.gameObject);
	}

	void Close()
	{
		MyPage.RootPopDown();
	}
}
