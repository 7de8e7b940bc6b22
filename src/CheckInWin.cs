/*
 * Builds the check-in window from config: one reward slot per user reward, a highlight on the
 * current level, and a member bonus line. Clicking sends the check-in and recycles the window at
 * once, without waiting for the reply.
 */
using UnityEngine;

public class CheckInWin : MonoBehaviour
{
	public GameObject rewards;
	public GameObject highlight;
	public UILabel content_txt;
	public UILabel info_txt;
	public GameObject btn_checkIn;
	

	public static void Init(int checkInLevel)
	{
		CheckInWin win = GameObjectPool.Instantiate<CheckInWin>( "CheckInWin", HUD.instance.transform, Vector3.zero );
		win.highlight.SetActive(false);
		var userRewards = GameData.config.userRewards;
		// Child i of rewards shows entry i; entries without gold get empty text.
		for(int i=0;i<userRewards.Length;i++){
			var dict = userRewards[i];
			UISprite item = win.rewards.GetChild(i).GetComponent<UISprite>();
			UILabel info = item.GetComponentInChildren<UILabel>();
			info.text = dict.ContainsKey("gold") ? "(g)" + dict["gold"] : string.Empty;

			// Levels count from 1, so level 3 highlights slot index 2. A level of 0, or one past
			// the list, leaves the highlight hidden.
			if(i+1 == checkInLevel){
				win.highlight.SetActive(true);
				win.highlight.transform.localPosition = item.transform.localPosition;
			}
		}
		
		var memberRewards = GameData.config.memberRewards;
		win.content_txt.text = Localization.Format("checkin-content", GameData.checkInLevel);
		win.info_txt.text =  memberRewards.ContainsKey("crystal") ? Localization.Format("checkin-member",memberRewards["crystal"]) : string.Empty;
		// Non-members see the member line dimmed to half opacity.
		win.info_txt.alpha =  GameData.user.isMember ? 1 : 0.5f;
	}

	void OnEnable()
	{
		UIEventListener.Get(btn_checkIn).onClick += onClick;
	}

	void OnDisable()
	{
		UIEventListener.Get(btn_checkIn).onClick -= onClick;
	}

	void onClick(GameObject go)
	{
		CloudNet.CheckIn(json=>{
			GameData.checkInLevel = 0;
			GameData.UpdateUser(json);
		});
		GameObjectPool.Recycle(this.gameObject);
	}
}
