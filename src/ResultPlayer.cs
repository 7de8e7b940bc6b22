/*
 * One player row on the result screen: Init hides empty seats, fills in name and level, and
 * decides which buttons show. Update disables the friend button once the player is in the friend
 * list. Like and friend clicks disable their button at once, so each can be sent only once per
 * showing.
 */
using UnityEngine;

public class ResultPlayer : MonoBehaviour {
	public GameObject btn_like;
	public GameObject btn_friend;
    public UILabel label;
	public UILabel info;

    public string playerId;
	/// <summary>
	/// Static strings shared by every row; only the local player's row displays them.
	/// </summary>
	public static string addgold;
	public static string addexp;
    
    void Awake()
    {
        UIEventListener.Get(btn_like).onClick += OnClick;
        UIEventListener.Get(btn_friend).onClick += OnClick;
    }
    
    void OnEnable()
    {
        // Resets both buttons on every enable so that a disabled state from an earlier showing
        // does not carry over.
        btn_like.GetComponent<UIButton>().isEnabled = true;
        btn_friend.GetComponent<UIButton>().isEnabled = true;
        btn_like.GetComponentInChildren<UILabel>(true).text = Localization.Get("btn-good");
        btn_friend.GetComponentInChildren<UILabel>(true).text = Localization.Get("btn-addfriend");
    }

    public void Init(PlayerSyncData playerSyncData)
    {
		// An empty playerId marks an unused seat and hides the row.
		if (playerSyncData.playerId == string.Empty) {
			gameObject.SetActive(false);
			return;
		}   
		gameObject.SetActive (true);
        playerId = playerSyncData.playerId;
		label.text = string.Format("{0}  Lv.{1}", playerSyncData.playerName, playerSyncData.lv);
		// Rewards and the like button appear only for a quick match; the gold and exp rewards are
		// shown on your own row.
		info.text = (playerId == GameData.user.id && DFE.instance.gameType == (int)GameType.Match) ? string.Format ("(g)+{0}           Exp +{1}", addgold, addexp) : string.Empty;
		btn_like.gameObject.SetActive (playerId != GameData.user.id && DFE.instance.gameType == (int)GameType.Match);
        // The friend button shows on every row except your own, in any game type.
        btn_friend.gameObject.SetActive(playerId != GameData.user.id);
    }

    void Update()
    {
        // Scans the whole friend list each frame, so a friend added while this screen is open is
        // also caught.
        foreach (var a in GameData.friends) {
            if (playerId == a.id) {
                btn_friend.GetComponent<UIButton>().isEnabled = false;
                btn_friend.GetComponentInChildren<UILabel>().text = Localization.Get("btn-addedfriend");
            }
        }
    }

    void OnClick(GameObject go)
    {
        if (go == btn_like) {
            btn_like.GetComponent<UIButton>().isEnabled = false;
            CloudNet.Like(playerId,
                delegate(string s) {
                    btn_like.GetComponentInChildren<UILabel>().text = Localization.Get("btn-gooded");
                    SkyNet.Liked(playerId);
                },
                null
            );
        }

        // The button stays disabled even when the limit alert shows instead of the request being
        // sent.
        if (go == btn_friend) {
            btn_friend.GetComponent<UIButton>().isEnabled = false;
            if (GameData.friends.Count < GameData.user.friendsLimit) {
                SkyNet.AddFriend(playerId);
            } else {
                Alert.Init(Localization.Get("friend-needmore"), null);
            }
        }           
    }
}
