/*
 * Profile card opened over the game for a player: Show fills it from PlayerSyncData and hides the
 * emoji bar, and the close button brings the bar back. Six buttons send morale changes of ±1, ±10
 * or ±100 to the server. On success the new value is applied through PlayerInstance and the card
 * is redrawn.
 */
using UnityEngine;

public class PlayerInfo : MonoBehaviour
{
    public string playerId;
    public UISprite flag;
    public UISprite country_img;
    public UILabel nickname;
    public UILabel lv;
    public UILabel win;
    public UILabel lose;
    public UILabel like;
    public UILabel morale;
    public GameObject btn_close;

    public GameObject qishi_jia_1;
    public GameObject qishi_jia_2;
    public GameObject qishi_jia_3;
    public GameObject qishi_jian_1;
    public GameObject qishi_jian_2;
    public GameObject qishi_jian_3;
    
    void Start()
    {
        UIEventListener.Get(btn_close).onClick += onClick;

        UIEventListener.Get(qishi_jia_1).onClick += onClick;
        UIEventListener.Get(qishi_jia_2).onClick += onClick;
        UIEventListener.Get(qishi_jia_3).onClick += onClick;
        UIEventListener.Get(qishi_jian_1).onClick += onClick;
        UIEventListener.Get(qishi_jian_2).onClick += onClick;
        UIEventListener.Get(qishi_jian_3).onClick += onClick;

        // Each label gets the signed change and its size, for example "+10" and "10".
        qishi_jia_1.GetComponentInChildren<UILabel>().text = Localization.Format("btn-qishi", "+1", "1");
        qishi_jia_2.GetComponentInChildren<UILabel>().text = Localization.Format("btn-qishi", "+10", "10");
        qishi_jia_3.GetComponentInChildren<UILabel>().text = Localization.Format("btn-qishi", "+100", "100");
        qishi_jian_1.GetComponentInChildren<UILabel>().text = Localization.Format("btn-qishi", "-1", "1");
        qishi_jian_2.GetComponentInChildren<UILabel>().text = Localization.Format("btn-qishi", "-10", "10");        
        qishi_jian_3.GetComponentInChildren<UILabel>().text = Localization.Format("btn-qishi", "-100", "100");        
    }

    void onClick(GameObject go)
    {
        // Closing hides this card and restores the emoji bar that Show hid.
        if (go == btn_close) {
            gameObject.SetActive(false);
            IngamePage.instance.emojiBar.SetActive(true);
        }

        if (go == qishi_jia_1) Morale(1);
        if (go == qishi_jia_2) Morale(10);
        if (go == qishi_jia_3) Morale(100);
        if (go == qishi_jian_1) Morale(-1);
        if (go == qishi_jian_2) Morale(-10);
        if (go == qishi_jian_3) Morale(-100);
    }

    void Morale(int num)
    {
        // Uses the playerId set by the last Show, so Show must run before any morale button press.
        CloudNet.Morale(playerId, num,
            delegate(string s) {
                var player = DFE.instance.GetPlayerSyncData(playerId);
                // The server reply is parsed as an integer and passed along with the local player
                // id, the target id and the requested change; a non-numeric reply throws
                // FormatException.
                PlayerInstance.self.ChangeMorale(PlayerInstance.self.playerId, playerId, int.Parse(s), num);
                // The card is redrawn from the sync data fetched for this player before
                // ChangeMorale ran.
                Show(player);
                Utils.Bob(morale.gameObject);
            },
            delegate(string e) {
                Alert.Init(e, null);
            }
        );
    }

    public void Show(PlayerSyncData value)
    {
        gameObject.SetActive(true);
        // Stores the id that later morale requests target.
        playerId = value.playerId;
        nickname.text = value.playerName;
        lv.text = "Lv." + value.lv;
        win.text = Localization.Format("win", value.win.ToString());
        lose.text = Localization.Format("lose", value.lose.ToString());
        like.text = Localization.Format("good", value.good.ToString());
        morale.text = Localization.Format("morale", value.morale.ToString());
        country_img.spriteName = value.country + "_32";
        country_img.MakePixelPerfect();
        IngamePage.instance.emojiBar.SetActive(false);
	}
}
