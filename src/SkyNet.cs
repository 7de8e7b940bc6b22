/*
 * Wraps the TNet connection for social messages between online players. Connect uses the account
 * id as the player name and sends the level and state in a shared data node as player data. A
 * successful connect joins channel 1; a failure starts a timer in Update that retries with a
 * growing delay. Send forwards a command with the sender's id and nickname to a target, and the
 * Message RFC on the receiver turns it into a notice window.
 */
using UnityEngine;
using TNet;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;


public class SkyNet : MonoBehaviour
{
	static SkyNet instance;
	static TNObject tno;

	public bool debugLog = true;
	public bool debugUI;
	public string server;
	public int state;

	public DataNode dataNode = new DataNode("state",0);

	float reconnectTime;
	int retryTimes;

	/// <summary>
	/// Connect, SetState and Send go through instance or tno, so this Awake must have run before
	/// they are called.
	/// </summary>
	void Awake()
	{
		instance = this;
		tno = GetComponent<TNObject>();
	}

	public static TNet.List<Player> players{ get{ return TNManager.players;}}

	void Update()
	{
		// The timer counts down only while positive, and Reconnect fires once when it drops below
		// zero.
		if(reconnectTime > 0){
			reconnectTime -= Time.deltaTime;
			if(reconnectTime<0){
				Reconnect();
			}
		}
	}

	public static void Connect(string id,int lv)
	{
		TNManager.playerName = id;
		TNManager.Connect(instance.server);
		
		instance.dataNode.SetChild("lv", lv);

		TNManager.playerData = instance.dataNode;
	}

	public static void Reconnect()
	{
		// Reuses the name and the lv child read back from TNManager's player data.
		Connect(TNManager.playerName,TNManager.playerDataNode.GetChild<int>("lv"));
	}

	public static void Disconnect()
	{
		TNManager.Disconnect();
	}

	public static void SetState(int s)
	{
		// State is sent by reassigning the whole node, which also carries lv.
		instance.dataNode.SetChild("state", s);
		TNManager.playerData = instance.dataNode;
	}

	public static void AddFriend(string targetId)
	{
		Send(targetId, "/friend");
	}

	public static void AddFriendSucced(string targetId)
	{
		Send(targetId, "/friendSucced");
	}

	public static void Liked(string targetId)
	{
		Send(targetId, "/liked");
	}

	public static void InviteGame(string targetId,string roomName)
	{
		Send(targetId,"/invite",roomName);
	}

	public static void Send(string targetId, string msg, string param = "")
	{
		// The sender string is "id|nickname", and the receiving notice gets the whole string.
		string sender = TNManager.playerName + "|" +  GameData.user.nickname;
		tno.Send("Message",targetId,sender,msg,param);
	}

	[RFC]
	void Message(string sender,string msg,string param = "")
	{	
		if(debugLog) print(sender + "=>" + msg + " " + param);

		if(msg == "/friend"){
			NoticeWin.Show(NoticeWin.Type.notice_addfriend,sender);			
		}

		if(msg == "/friendSucced"){
			NoticeWin.Show(NoticeWin.Type.notice_addfriend_succeed,sender);
			CloudNet.FriendUpdate(s=>{
				GameData.friends = JsonConvert.DeserializeObject<System.Collections.Generic.List<PlayerData>>(s);
			});
		}

		if(msg == "/liked"){
			NoticeWin.Show(NoticeWin.Type.notice_liked,sender);			
		}

		if(msg == "/invite"){
			NoticeWin.Show(NoticeWin.Type.notice_game,sender,param);
		}
	}

	public static Player FindPlayerByName(string name)
	{
		foreach(Player p in TNManager.players){
			if(p.name == name){
				return p;
			}
		}
		return null;
	}
		
	void OnNetworkConnect (bool success, string message)
	{
		if(debugLog) print("OnNetworkConnect=>" + success + " " + message);

		if(success){
			TNManager.JoinChannel(1,string.Empty);
			retryTimes = 0;
		}else{
			// The retry delay is 3 s times the failure count, capped at 20: 3, 6, up to 18, then
			// 20 from the seventh failure on.
			retryTimes++;
			reconnectTime = retryTimes * 3;
			if(reconnectTime > 20){
				reconnectTime = 20;
			}
		}
	}

	void OnNetworkDisconnect ()
	{
		if(debugLog) print("OnNetworkDisconnect");
	}

	void OnNetworkJoinChannel (bool success, string message)
	{
		if(debugLog) print("OnNetworkJoinChannel=>" + success + " " + message);
	}
	
	void OnNetworkLeaveChannel ()
	{
		if(debugLog) print("OnNetworkLeaveChannel");
	}

	void OnNetworkPlayerJoin (Player p)
	{
	}

	void OnNetworkPlayerLeave (Player p)
	{
	}

	void OnNetworkPlayerRenamed (Player p, string previousName)
	{
		if(debugLog) print("OnNetworkPlayerRenamed=>" + p + " " + previousName);
	}
	
	void OnNetworkError (string error)
	{
		if(debugLog) print("OnNetworkError=>" + error);
	}

	/// <summary>
	/// Holding N, or setting debugUI, shows connection info and a button that sends a friend
	/// request to the player's own id.
	/// </summary>
	void OnGUI()
	{
		if(Input.GetKey(KeyCode.N) || debugUI)
		{
			GUILayout.Label("totalPlayers: " + TNManager.players.Count);
			GUILayout.Label("name: " + TNManager.playerName + " id: " + TNManager.playerID + " data: " + TNManager.playerDataNode.GetChild<int>("state"));
			foreach(Player p in TNManager.players){
				if(p.name == "10000"){
					GUILayout.Label(p.name);
				}
			}

			if(GUI.Button(new Rect(0,600,200,100),"Test")){
				AddFriend(GameData.user.id);
			}
		}
	}
}
