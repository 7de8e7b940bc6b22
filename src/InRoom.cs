/*
 * Runs the waiting room between matchmaking and play. OnEnable reads the room type and size from
 * room properties and resets the shared player slots held by DFE. Update lists the players and
 * either fills slots in join order (match) or updates the start button (private). Starting plays a
 * four-second countdown coroutine. For non-private rooms, Check cancels the countdown and reopens
 * the room if it stops being full. Slot changes and the choice of master are made only on the
 * master client.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InRoom : MonoBehaviour
{
    public static InRoom instance;
    public RoomPlayer playerIcon1, playerIcon2, playerIcon3, playerIcon4;
    public UILabel info;
    public UILabel code;
    public UITextList list_players;
    public UITextList textlist;
    public UIInput input;
    public GameObject submit;
    public Transform sign;
    public GameObject leave_btn;
    public GameObject start_btn;

    /// <summary>
    /// Stored GameType value of the current room.
    /// </summary>
    int type;
    bool is2v2;
    /// <summary>
    /// True while the countdown runs; stops Update from starting the game again every frame.
    /// </summary>
    bool fading;

    void Awake()
    {
        instance = this;
        UIEventListener.Get(leave_btn).onClick += LeaveRoom;
        UIEventListener.Get(start_btn).onClick += StartRoom;
        UIEventListener.Get(submit).onClick += OnChat;
        input.onSubmit.Add(new EventDelegate(MsgInput));
    }

    void OnEnable()
    {
        // The master client picks the terrain for everyone, an id from 1 to 4 because
        // Random.Range's int upper bound is exclusive.
        if (DFE.instance.showAd) {
            AdBridge.ShowBanner();
        }
        if (BattleNet.isMasterClient) {
            DFE.instance.terrainId = Random.Range(1, 5);
        }
        PlayerInstance.Create();
        // Invisible or offline rooms skip the lobby UI and go straight into the game.
        if (!BattleNet.room.visible || BattleNet.offlineMode) {
            HUD.instance.GotoGame();
            return;
        }
        // Room property "t" holds the game type (default Match) and "i" whether it is 2v2 (default
        // true).
        type = BattleNet.room.customProperties.GetValue<int>("t", (int)GameType.Match);
        is2v2 = BattleNet.room.customProperties.GetValue<bool>("i", true);
        DFE.instance.gameType = type;

        playerIcon3.gameObject.SetActive(is2v2);
        playerIcon4.gameObject.SetActive(is2v2);
        fading = false;
        leave_btn.GetComponent<UIButton>().isEnabled = true;
        start_btn.GetComponent<UIButton>().isEnabled = false;
        info.text = Localization.Get(type == (int)GameType.Private? "btn-private" : "btn-free");
        code.text = type == (int)GameType.Private ? Localization.Format("room-code", BattleNet.room.name) : string.Empty;

        textlist.Clear();
        MsgOutput(Localization.Get("privateroom-msg"));
        MsgOutput(Localization.Get("wait-player"));
        DFE.instance.ResetPlayerSyncData();
        // In private rooms the local player takes a slot at once; match rooms fill slots in
        // TryStartType instead.
        if (type == (int)GameType.Private) {
            SetPlayer(BattleNet.player);
        }
    }

    void Start()
    {
        textlist.scrollValue = 1;
    }

    void Update()
    {
        ShowRoomList();
        TryStartType();
    }

    /// <summary>
    /// Photon callbacks keep private-room slots in step with joins and leaves.
    /// </summary>
    void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
        if (type == (int)GameType.Private) {
            SetPlayer(newPlayer);
        }
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer leavePlayer) {
        if (type == (int)GameType.Private) {
            SetPlayer(leavePlayer, true);
        }
    }

    /// <summary>
    /// In match rooms the master copies up to four player names into the slots in list order and
    /// starts once the filled count equals maxPlayers. In private rooms it only enables the start
    /// button, for the master, when exactly 2 or 4 slots are filled.
    /// </summary>
    void TryStartType()
    {
        if (type == (int)GameType.Match) {
            if (!BattleNet.isMasterClient) {
                return;
            }
            DFE.instance.playerSyncData1.playerId = (BattleNet.playerList.Length > 0 ? BattleNet.playerList[0].name : string.Empty);
            DFE.instance.playerSyncData2.playerId = (BattleNet.playerList.Length > 1 ? BattleNet.playerList[1].name : string.Empty);
            DFE.instance.playerSyncData3.playerId = (BattleNet.playerList.Length > 2 ? BattleNet.playerList[2].name : string.Empty);
            DFE.instance.playerSyncData4.playerId = (BattleNet.playerList.Length > 3 ? BattleNet.playerList[3].name : string.Empty);
            if (DFE.instance.PlayerSyncDataCount == BattleNet.room.maxPlayers && !fading) {
                StartRoom();
            }
        }

        if (type == (int)GameType.Private) {
            start_btn.GetComponent<UIButton>().isEnabled = BattleNet.isMasterClient && !fading && 
                (DFE.instance.PlayerSyncDataCount == 4 || DFE.instance.PlayerSyncDataCount == 2);
        }
    }

    /// <summary>
    /// A join looks for the first slot whose id is empty and writes the name there. A leave looks
    /// for the slot holding that name and clears it. For example, with A in slot 1, B joining lands
    /// in slot 2. Slots 3 and 4 are used only in 2v2.
    /// </summary>
    void SetPlayer(PhotonPlayer photonPlayer, bool isLeave = false)
    {
        if (!BattleNet.isMasterClient) {
            return;
        }
        string oldname = isLeave ? photonPlayer.name : string.Empty;
        string newname = isLeave ? string.Empty : photonPlayer.name;
        if (FillPlayerTest(DFE.instance.playerSyncData1, oldname, newname)) {
            return;
        }
        if (FillPlayerTest(DFE.instance.playerSyncData2, oldname, newname)) {
            return;
        }
        if (!is2v2) {
            return;
        }
        if (FillPlayerTest(DFE.instance.playerSyncData3, oldname, newname)) {
            return;
        }
        if (FillPlayerTest(DFE.instance.playerSyncData4, oldname, newname)) {
            return;
        }
    }

    /// <summary>
    /// Returns true when the slot matched oldname and was overwritten, which ends the search in
    /// SetPlayer.
    /// </summary>
    bool FillPlayerTest(PlayerSyncData playerSyncData, string oldname, string newname)
    {
        if (playerSyncData.playerId == oldname) {
            playerSyncData.playerId = newname;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hides the room and locks both buttons, then counts 4 to 1 a second apart. Each step runs
    /// Check, which may stop this coroutine, before the game page opens and ping is reported.
    /// </summary>
    IEnumerator FadeStart()
    {
        fading = true;
        BattleNet.room.visible = false;
        start_btn.GetComponent<UIButton>().isEnabled = false;
        leave_btn.GetComponent<UIButton>().isEnabled = false;
        // Runs before the countdown so the lowest-ping player holds master when play begins.
        SetFasterMaster();
        MsgOutput(Localization.Format("game-will-start", 4));
        SoundManager.PlaySFX("timer");
        Check();
        yield return new WaitForSeconds(1);
        MsgOutput(Localization.Format("game-will-start", 3));
        SoundManager.PlaySFX("timer");
        Check();
        yield return new WaitForSeconds(1);
        MsgOutput(Localization.Format("game-will-start", 2));
        SoundManager.PlaySFX("timer");
        Check();
        yield return new WaitForSeconds(1);
        MsgOutput(Localization.Format("game-will-start", 1));
        SoundManager.PlaySFX("timer");
        Check();
        yield return new WaitForSeconds(1);
        HUD.instance.GotoGame();
        PingEvent();
    }

    /// <summary>
    /// Picks the player whose "ping" property is smallest, treating a missing value as 1000, and
    /// makes that player master.
    /// </summary>
    void SetFasterMaster()
    {
        if (BattleNet.isMasterClient) {
            int ping = int.MaxValue;
            PhotonPlayer owner = null;
            foreach (PhotonPlayer player in BattleNet.playerList) {
                int value = player.customProperties.GetValue<int>("ping", 1000);
                if (value < ping) {
                    ping = value;
                    owner = player;
                }
            }
            BattleNet.SetMasterClient(owner);
        }
    }

    /// <summary>
    /// Acts only outside private rooms: if the room is no longer full, it ends the countdown, shows
    /// the room again and re-enables leaving.
    /// </summary>
    void Check()
    {
        if (type != (int)GameType.Private) {
            if (!BattleNet.roomIsFull) {
                fading = false;
                StopCoroutine("FadeStart");
                BattleNet.room.visible = true;
                leave_btn.GetComponent<UIButton>().isEnabled = true;
                start_btn.GetComponent<UIButton>().isEnabled = type == (int)GameType.Private;
            }
        }
    }

    /// <summary>
    /// Rebuilt every frame; a player with no sync slot is labelled as a watcher.
    /// </summary>
    void ShowRoomList()
    {
        list_players.Clear();
        foreach (PhotonPlayer player in BattleNet.playerList) {
            var str = string.Format("{0} (Lv.{1}) - {2}", 
                                    player.customProperties.GetValue<string>("playerName", "player"),
                                    player.customProperties.GetValue<int>("lv", 1),
                                    Localization.Get(DFE.instance.GetPlayerSyncData(player.name) == null? "watcher" : "player"));
            list_players.Add(str);
        }
    }

    /// <summary>
    /// Only the master tells PlayerInstance to start the game, but every client runs the countdown.
    /// It is started by name so Check can stop it by name.
    /// </summary>
    public void StartRoom(GameObject go = null)
    {
        if (BattleNet.isMasterClient) {
            PlayerInstance.self.StartGame();
        }
        StartCoroutine("FadeStart");
    }

    /// <summary>
    /// Clears the slots before leaving so the next room starts empty.
    /// </summary>
    void LeaveRoom(GameObject go = null)
    {
        DFE.instance.ResetPlayerSyncData();
        BattleNet.LeaveRoom();
    }

    void OnChat(GameObject go)
    {
        input.isSelected = true;
    }

    /// <summary>
    /// Ignores empty input. Members' messages go through PlayerData.DisplayColorText, and the
    /// message is passed to PlayerInstance.self.ShowMsg.
    /// </summary>
    void MsgInput()
    {
        string msg = input.value;
        if (msg.Length > 0) {
            msg = GameData.user.nickname + ": " + msg;
            if (GameData.user.isMember) {
                msg = PlayerData.DisplayColorText(msg);
            }
            PlayerInstance.self.ShowMsg(msg);
            input.value = string.Empty;
        }
    }

    public void MsgOutput(string str)
    {
        textlist.Add(str);
    }

    /// <summary>
    /// Sends the current ping to tracking as a 100-wide bucket, so 150 reports "ping 100~200" and
    /// 500 or more reports "ping 500+".
    /// </summary>
    void PingEvent()
    {
        string eventText;
        if (BattleNet.ping < 100) {
            eventText = "ping 0~100";
        } else if (BattleNet.ping < 200) {
            eventText = "ping 100~200";
        } else if (BattleNet.ping < 300) {
            eventText = "ping 200~300";
        } else if (BattleNet.ping < 400) {
            eventText = "ping 300~400";
        } else if (BattleNet.ping < 500){
            eventText = "ping 400~500";
        } else {
            eventText = "ping 500+";
        }
        Tracking.Event("ping", "pingRange", eventText);
    }

    void OnGUI()
    {
        // Editor-only button on macOS that calls PlayerInstance.self.Master().
        if (Application.platform == RuntimePlatform.OSXEditor) {
            if (GUI.Button(new Rect(0, 300, 200, 100), "master")) {
                PlayerInstance.self.Master();
            }
        }
    }
}
