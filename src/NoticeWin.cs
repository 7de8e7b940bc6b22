/*
 * Pooled drop-down notification: Show parses the sender, fills the texts and chooses by type what
 * OK does. OnEnable slides it in from above, and Close slides it back out and recycles it 0.3 s
 * later. If no button is pressed, the window closes itself after 10 seconds.
 */
using UnityEngine;

public class NoticeWin : MonoBehaviour
{
    public enum Type
    {
        notice_addfriend,
        notice_addfriend_succeed,
        notice_game,
        notice_liked
    }

    public UILabel info_txt;
    public UILabel title_txt;
    public GameObject btn_ok;
    public GameObject btn_close;

    public string friendName;
    public string friendId;
    public string roomName;
    float delay;
    float startPoint;
    float endPoint;
    System.Action onClickOk;

    void Awake()
    {
        UIEventListener.Get(btn_ok).onClick += onClick;
        UIEventListener.Get(btn_close).onClick += onClick;
    }

    public static void Show(NoticeWin.Type type, string sender, string param = null)
    {
        // Game invites are dropped while already in a room.
        if (type == Type.notice_game && BattleNet.inRoom)
            return;

        // The sender must be "id|name"; without the '|' separator, reading data[1] throws.
        var data = sender.Split('|');
        var instance = GameObjectPool.Instantiate<NoticeWin>("NoticeWin", HUD.instance.transform, Vector3.zero);
        instance.friendId = data[0];
        instance.friendName = data[1];
        instance.roomName = (type == Type.notice_game) ? param : string.Empty;
        instance.info_txt.text = instance.friendName;
        // The title key is the type name with underscores turned into hyphens, so notice_addfriend
        // becomes notice-addfriend.
        instance.title_txt.text = Localization.Get(type.ToString().Replace('_', '-'));
        instance.btn_close.SetActive(true);

        if (type == Type.notice_addfriend) {
            instance.onClickOk = instance.AddFriend;
        } else if (type == Type.notice_addfriend_succeed || type == Type.notice_liked) {
            // Pure notices hide the close button, and OK only dismisses them.
            instance.btn_close.SetActive(false);
            instance.onClickOk = null;
        } else if (type == Type.notice_game) {
            instance.onClickOk = 
                delegate() {
                    BattleNet.JoinRoom(param);
                };
        }            
    }

    void OnEnable()
    {
        float aspect    = (float)Screen.width / Screen.height;
        // The height is derived from a 1140-wide panel: at 1920x1080 the aspect is 1.78 and the
        // height 641, so start is 641/2+60 = 380 and end is 260 with integer division.
        int   panelHeight = (int)(1140f / aspect);
        startPoint = panelHeight/2 + 60;
        endPoint = panelHeight/2 - 60;
        transform.localPosition = new Vector3(0, startPoint, 0);
        TweenPosition.Begin(gameObject, 0.2f, new Vector3(0, endPoint, 0));
        delay = 10;
    }

    private void Update()
    {
        if (delay > 0) {
            delay -= Time.deltaTime;
            // Fires once: after crossing zero, delay stays negative and Update stops counting.
            if (delay < 0)
                Close();
        }
    }

    void onClick(GameObject go)
    {
        if (go == btn_ok) {
            if (onClickOk != null)
                onClickOk();
            Close();
        }

        if (go == btn_close)
            Close();
    }

    void AddFriend()
    {
        // Over the limit, an alert shows instead; on success the friend list is replaced by the
        // server reply and the sender is notified through SkyNet.
        if (GameData.friends.Count < GameData.user.friendsLimit) {
            CloudNet.FriendAdd(friendId,
                delegate(string s)
                {
                    GameData.friends = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<PlayerData>>(s);
                    SkyNet.AddFriendSucced(friendId);
                },
                null
            );
        } else {
            Alert.Init(Localization.Get("friend-needmore"), null);
        }
    }

    void Close()
    {
        TweenPosition.Begin(gameObject, 0.2f, new Vector3(0, startPoint, 0));
        // Delayed past the 0.2 s slide-out so the tween finishes before the object returns to the
        // pool.
        Invoke("Recycle", 0.3f);
    }

    void Recycle()
    {
        GameObjectPool.Recycle(gameObject);
    }
}
