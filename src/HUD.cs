/*
 * Drives top-level page changes and reacts to BattleNet connection events. Awake records the
 * singleton, subscribes to the lobby, room, connect and disconnect events, and picks a default
 * language. Start shows the title page. Reaching the lobby or a room switches pages and reports
 * the state to SkyNet.
 */
using UnityEngine;

public class HUD : MonoBehaviour
{
    public static HUD instance;
    public GameObject netPlugin;

    void Awake()
    {
        instance = this;
        BattleNet.OnInLobby += GotoLobby;
        BattleNet.OnInRoom += OnInRoom;
        BattleNet.OnConnected += OnConnected;
        BattleNet.OnDisconnected += OnDisconnected;
        // change language
        if (PlayerPrefs.GetString("Language") == string.Empty) {
            if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified) {
                Localization.language = Localization.knownLanguages[1];
            } else {
                Localization.language = Localization.knownLanguages[0];
            }
        }
    }

    void Start()
    {
        GotoTitle();
    }

    /// <summary>
    /// Requires GameData.user to be set, since it passes the id and level to SkyNet before
    /// GameData.Init.
    /// </summary>
    public void OnConnected()
    {
        SkyNet.Connect(GameData.user.id, GameData.user.lv);
        GameData.Init();
    }

    public void OnDisconnected()
    {
        SkyNet.Disconnect();
    }

    public void GotoTitle()
    {
        MyPage.RootSwitchTo("StartPage");
    }

    /// <summary>
    /// When not yet in the lobby it only connects; the lobby page is shown later by the OnInLobby
    /// event handler, GotoLobby.
    /// </summary>
    public void GotoMultiPlay()
    {
        if (BattleNet.insideLobby) {
            GotoLobby();
        } else {
			Connect();
        }
    }

    /// <summary>
    /// Reports state 0 for the lobby; OnInRoom reports 1.
    /// </summary>
    public void GotoLobby()
    {
        MyPage.RootSwitchTo("LobbyPage");
        SkyNet.SetState(0);
    }

    public void OnInRoom()
    {
        SkyNet.SetState(1);
        MyPage.RootSwitchTo("RoomPage");
    }

    public void GotoGame()
    {
        MyPage.RootSwitchTo("IngamePage");
    }

    public void GotoSetting()
    {
        MyPage.RootSwitchTo("SettingPage");
    }

    public void Connect()
    {
        BattleNet.ConnectToMaster(GameData.user.id, null,"1.0");
    }
}
