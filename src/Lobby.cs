/*
 * Lobby screen that publishes the local user's profile as network player properties and shows live
 * ping and player and room counts. It starts quick matches by joining the open room of the
 * requested size whose stored level is closest to the user's, or creating one if none fits.
 * Private games get a random four-digit name. Buttons open shop, charge and leaderboard popups, or
 * disconnect back to the title.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

public class Lobby : MonoBehaviour {
	public static Lobby instance;
	public UILabel ping;
	public UILabel players;
	public UILabel rooms;
	public UILabel server;
	public UILabel msg;
	public GameObject leaveLobby_btn;
	public GameObject leaderboard_btn;

    public GameObject shop_btn;
    public GameObject gold_box;
    public GameObject crystal_box;

    void Awake () {
		instance = this;
        UIEventListener.Get(shop_btn).onClick += ShowShop;
        UIEventListener.Get(gold_box).onClick += ShowCharge;
        UIEventListener.Get(crystal_box).onClick += ShowShop;
		UIEventListener.Get(leaveLobby_btn).onClick += LeaveLobby;
		UIEventListener.Get(leaderboard_btn).onClick += ShowLeaderboard;
		// On the googleplay channel only the shop button is hidden; the crystal box still opens
		// the shop.
		if(BuildSettings.instance.Channel == "googleplay"){
			shop_btn.SetActive(false);
		}
	}
	
	void OnEnable(){
		AdBridge.HideBanner();
        if (SoundManager.bgmPlayingClip != "sd_title") SoundManager.PlayBGM("sd_title", 2);
        PlayerPropertiesUpdate();
        // Tracking gets account and level only when a user is loaded; a positive check-in level
        // opens its window.
        if (GameData.user != null) {
            Tracking.SetAccount(GameData.user.id);
            Tracking.SetLevel(GameData.user.lv);
        }
        if (GameData.checkInLevel > 0) CheckInWin.Init(GameData.checkInLevel);
	}

	public void FreeBattle(){
		PlayerPropertiesUpdate();
		MyPage.RootPopUp("BattleFree");
	}

	public void PrivateBattle(){
		PlayerPropertiesUpdate();
		MyPage.RootPopUp("BattlePrivate");
	}

	public void SingleBattle(){
		MyPage.RootPopUp("BattleSingle");
	}

	/// <summary>
	/// Copies profile fields into the hashtable other players read. It runs on enable and before
	/// each battle popup so the values follow the latest user record.
	/// </summary>
	void PlayerPropertiesUpdate(){
		Hashtable properties = new Hashtable();
		properties.Add("playerName", GameData.user.displayname);
		properties.Add("country", GameData.user.country);
		properties.Add("win", GameData.user.win);
		properties.Add("lose", GameData.user.lose);
		properties.Add("like", GameData.user.good);
		properties.Add("morale", GameData.user.morale);
        properties.Add("lv", GameData.user.lv);
		properties.Add("vip", GameData.user.isMember);

		BattleNet.playerCustomProperties = properties;
	}

	void Update () {
		ping.text = Localization.Format("ping", BattleNet.ping);
		players.text = Localization.Format("players", BattleNet.countOfPlayers);
		rooms.text = Localization.Format("games", BattleNet.countOfRooms);
	}

	public void CreateFreeGame(int num){
		List<RoomInfo> freeRooms = new List<RoomInfo>();

		foreach(RoomInfo r in BattleNet.roomList){
			// Only rooms of exactly the requested size with a free seat qualify.
			if(r.maxPlayers == num && r.maxPlayers > r.playerCount){
				freeRooms.Add(r);
			}
		}

		RoomInfo fitRoom = null;
		int minLevel = int.MaxValue;
		// Keeps the room with the smallest level gap, reading key "l" (0 if absent); ties keep the
		// earlier room. With user level 10 and rooms at levels 7 and 12, the level-12 room wins
		// with a gap of 2.
		foreach(RoomInfo r in freeRooms){
			int value = Mathf.Abs(GameData.user.lv - r.customProperties.GetValue<int>("l", 0));
			if(minLevel > value){
				minLevel = value;
				fitRoom = r;
			}
		}

		if(fitRoom != null){
            // Both branches tag the room with its type, a 2v2 flag for four players and the user's
            // level. Both also pass "l" as the listed key, which the matching above reads back
            // from roomList.
            BattleNet.JoinOrCreateRoom(fitRoom.name, num, new Hashtable() { { "t", (int)GameType.Match }, { "i", num == 4 }, { "l", GameData.user.lv } }, new string[] { "l" });
		}else{
            BattleNet.CreateRoom(null, num, new Hashtable() { { "t", (int)GameType.Match }, { "i", num == 4 }, { "l", GameData.user.lv } }, new string[] { "l" });
        }
	}

	public string CreatePrivateGame(int num){
		// The name is a random number in 1000..9998 and is returned to the caller. The room always
		// allows 20 players; num only sets the 2v2 flag.
		string roomname = UnityEngine.Random.Range(1000, 9999).ToString();
		int maxPlayers = 20;

		Hashtable customProperty = new Hashtable();
        customProperty.Add("t", (int)GameType.Private);
        customProperty.Add("i", num == 4);

		BattleNet.CreateRoom(roomname, maxPlayers, customProperty, null, "private");
		return roomname;
	}

	void LeaveLobby(GameObject go){
        BattleNet.Disconnect();
        HUD.instance.GotoTitle();
    }
	
	void ShowLeaderboard(GameObject go){
		Tracking.Event("pages", "pos", "Leaderboard");
		MyPage.RootPopUp("Leaderboard");
	}

    void ShowShop(GameObject go) {
        Tracking.Event("pages", "pos", "Shop");
        MyPage.RootPopUp("Shop");
    }

    void ShowCharge(GameObject go) {
        Tracking.Event("pages", "pos", "Charge");
        MyPage.RootPopUp("Charge");
    }
}
