/*
 * One friend row: each frame it reads the friend's TNet player, which FriendList sets, to show
 * online state and level. It also sets up one button that deletes the friend in edit mode and
 * invites them otherwise. Invites are recorded in the static lastInvited table, keyed by friend id
 * and holding the room name, so while that entry matches the row's room the row shows invited and
 * disables the button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

public class FriendListItem : MonoBehaviour
{
    public UILabel label;
    public UILabel state;
    public string nickname;
    public string id;
    public GameObject btn_invite;
    public TNet.Player tnetPlayer;
    /// <summary>
    /// Shared by all rows; a missing id reads as null, so a friend who was never invited does not
    /// match a set room name.
    /// </summary>
    public static Hashtable lastInvited = new Hashtable();

    /// <summary>
    /// Captured in Init as the text "null" when not in a room, and overwritten on each invite.
    /// </summary>
    private string roomName;

    public string fname {
        get { return label.text; }
        set { label.text = value; }
    }

    public int tnetState
    {
        get {
            if (tnetPlayer == null)
                return -1; // -1(离线);0(在线);1(游戏中)
            else if (tnetPlayer.data != null)
                return tnetPlayer.dataNode.GetChild<int>("state");
            return 0;
        }
    }

    public string tnetLv {
        get
        {
            if (tnetPlayer == null)
                return string.Empty;
            else if (tnetPlayer.data != null)
                return string.Format(" Lv:{0}", tnetPlayer.dataNode.GetChild<int>("lv"));
            return string.Empty;
        }
    }

    /// <summary>
    /// Write-only toggle: an enabled button gets a white label and a disabled one a gray label.
    /// </summary>
    bool active {
        set {
            if (value) {
                btn_invite.GetComponent<UIButton>().isEnabled = true;
                btn_invite.GetComponentInChildren<UILabel>().color = Color.white;
            } else {
                btn_invite.GetComponent<UIButton>().isEnabled = false;
                btn_invite.GetComponentInChildren<UILabel>().color = Color.gray;
            }
        }
    }

    void OnEnable()
    {
        // Subscribed in OnEnable and removed in OnDisable so that the handler is never attached
        // twice while the row is enabled.
        UIEventListener.Get(btn_invite).onClick += onClick;
    }

    void OnDisable()
    {
        UIEventListener.Get(btn_invite).onClick -= onClick;
    }

    public void Init(string name, string id)
    {
        nickname = name;
        this.id = id;
        roomName = BattleNet.room == null ? "null" : BattleNet.room.name;
    }
    
    void Update()
    {
        fname = nickname + tnetLv;

        if (tnetState == -1) {
            state.text = Localization.Get("friend-offline");
            state.color = Color.gray;
        }
        if (tnetState == 0) {
            state.text = Localization.Get("friend-online");
            state.color = Color.white;
        }
        if (tnetState == 1) {
            state.text = Localization.Get("friend-playing");
            state.color = Color.white;
        }
            

        if (FriendList.isEdit)
        {
            btn_invite.GetComponentInChildren<UILabel>().text = Localization.Get("btn-delete");
            active = true;
        }
        else
        {
            if (roomName == (string)lastInvited[id])
                btn_invite.GetComponentInChildren<UILabel>().text = Localization.Get("btn-invited");
            else
                btn_invite.GetComponentInChildren<UILabel>().text = Localization.Get("btn-invite");

            // Invite is allowed only while the friend is online but not playing, and not already
            // invited to this row's room.
            active = (tnetState == 0 && (string)lastInvited[id] != roomName) ? true : false;
        }
    }

    void onClick(GameObject go)
    {
        if (FriendList.isEdit) {
            Alert.Init(Localization.Format("friend-delete", fname),
                       delegate {
                            // This callback is passed to Alert; on success the server reply
                            // replaces the whole friend list, and the panel is rebuilt, which
                            // destroys this row.
                            CloudNet.FriendRemove(id,
                                delegate(string s)
                                {
                                    GameData.friends = JsonConvert.DeserializeObject<List<PlayerData>>(s);
                                    FriendList.instance.ShowFriendList();
                                },
                                delegate(string e)
                                {
                                    Alert.Init(e, null);
                                }
                            );
                       }
            );

        } else {
            roomName = string.Empty;
            // Invites to the current room, or creates a 2-player private game when not in one, and
            // records the room so that repeat invites are blocked.
            if (BattleNet.room != null)
                roomName = BattleNet.room.name;
            else
                roomName = Lobby.instance.CreatePrivateGame(2);
            SkyNet.InviteGame(id, roomName);
            lastInvited[id] = roomName;
        }
    }
}
