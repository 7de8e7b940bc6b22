/*
 * End-of-match screen. On enable it fills the four player panels from DFE's sync records, or hides
 * them offline. While in a room it titles the result win or lose. Continue leaves the game; share
 * posts the image with localized text and the configured URL.
 */
using UnityEngine;

public class Result : MonoBehaviour {
    public UILabel title;
    public GameObject share_btn;
    public GameObject continue_btn;

    public Texture2D shareImage;

    public ResultPlayer player1;
    public ResultPlayer player2;
    public ResultPlayer player3;
    public ResultPlayer player4;

    void Awake(){
		UIEventListener.Get(share_btn).onClick += onClick;
        UIEventListener.Get(continue_btn).onClick += onClick;
    }
	
	void OnEnable(){
        if (BattleNet.offlineMode) {
            player1.gameObject.SetActive(false);
            player2.gameObject.SetActive(false);
            player3.gameObject.SetActive(false);
            player4.gameObject.SetActive(false);
        } else {
            player1.Init(DFE.instance.playerSyncData1);
            player2.Init(DFE.instance.playerSyncData2);
            player3.Init(DFE.instance.playerSyncData3);
            player4.Init(DFE.instance.playerSyncData4);
        }
        if (BattleNet.inRoom) {
			string result = DFE.instance.isWin ? "result-win" : "result-lose";
			// If the local player has no sync record, the title reads finish instead of win or
			// lose.
			if(DFE.instance.GetPlayerSyncData(PlayerInstance.self.playerId) == null){
				result = "result-finish";
			}
			title.text = Localization.Get(result);
        }
	}
	
	void onClick(GameObject go){
		if(go == continue_btn){
			DFE.instance.LeaveGame();
		}
		if(go == share_btn){
			Tracking.Event("pages", "pos", "ResultPage Share");
			MobileNative.ShareImage(shareImage, Localization.Get("share-msg") + ' ' + BraneVioConfig.ShareURL);
		}
	}
}
