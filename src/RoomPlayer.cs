/*
 * Room slot for one of four players. OnEnable binds the slot to the DFE sync data that matches id.
 * Every frame it shows the name and level, or empty text with a gray flag when no player is
 * present. Slots 1 and 3 share one flag sprite, and slots 2 and 4 share another.
 */
using UnityEngine;

public class RoomPlayer : MonoBehaviour
{
	public UISprite flag;
	public UILabel label;
	public int id;
	public PlayerSyncData playerSyncData;	

	void OnEnable()
	{
		if(id==1){
			playerSyncData = DFE.instance.playerSyncData1;
		}
		if(id==2){
			playerSyncData = DFE.instance.playerSyncData2;
		}
		if(id==3){
			playerSyncData = DFE.instance.playerSyncData3;
		}
		if(id==4){
			playerSyncData = DFE.instance.playerSyncData4;
		}
		Update();
	}

	void Update()
	{
		label.text = playerSyncData.player==null ? string.Empty : string.Format("{0} (Lv.{1})",playerSyncData.playerName,playerSyncData.lv.ToString());
		if(id==1 || id == 3){
			flag.spriteName = playerSyncData.player==null ? "uit_missionflagicon05_gray_1-1" : "uit_missionflagicon05_1-1";
		}
		if(id==2 || id == 4){
			flag.spriteName = playerSyncData.player==null ? "uit_missionflagicon01_gray_1-1" : "uit_missionflagicon01_1-1";
		}
	}
}
