/*
 * Drives an NGUI chat panel on top of a Photon Chat client. Awake builds the client and hooks the
 * input's submit event, and Update has to call chatClient.Service every frame. The private
 * chatState moves from connecting (set by Connect) to connected or cooldown (set by
 * OnChatStateChange), then to sending (set by MessageSend), then back to connected when the user's
 * own message is echoed in OnGetMessages. Update only reads that state to relabel and enable the
 * chat button. The static Connect, Reconnect and Disconnect go through the single instance, and
 * inChat decides whether a disconnect reconnects.
 */
using UnityEngine;
using ExitGames.Client.Photon.Chat;
using ExitGames.Client.Photon;
using UnityEngine.SocialPlatforms;

public class ChatWin1 : MonoBehaviour,IChatClientListener
{
	/// <summary>
	/// Assigned in Awake, so the static Connect, Reconnect and Disconnect calls need Awake to have
	/// run first.
	/// </summary>
	public static ChatWin1 instance;
	public UILabel label;
	public UIInput input;
	public UIButton chatBtn;
	public UIButton openBtn;
	
	ChatClient chatClient;
	
	/// <summary>
	/// Time.time at the last OnConnected; OnDisconnected logs how long the connection lasted.
	/// </summary>
	float time;
	UITextList textList;
	enum chatState{
		connecting = 0,
		connected = 1,
		disconnected = 2,
		cooldown = 3,
		sending = 4,
	}
	
	chatState state = chatState.disconnected;
	/// <summary>
	/// Whether the panel is slid out; ChatWin2 toggles it and ChatMessage reads it.
	/// </summary>
	bool isOpen;
	/// <summary>
	/// True from Connect until Disconnect; OnDisconnected reconnects only while it is set.
	/// </summary>
	bool inChat;
	/// <summary>
	/// Counted down in Update while in the cooldown state; MessageSend ignores submits while it is
	/// above zero.
	/// </summary>
	private float cooldown;
	private string userId;
	
	void Awake()
	{
		instance = this;
		isOpen = false;
		textList = GetComponent<UITextList>();
		input.onSubmit.Add(new EventDelegate(MessageSend));
		chatClient = new ChatClient(this, ConnectionProtocol.Udp);
		chatClient.ChatRegion = "ASIA";
	}
	
	void OnEnable()
	{
		textList.Clear();
		textList.Add(string.Empty);
	}
	
	void Update () {
		// Service is what delivers the listener callbacks below, so without it no state change or
		// message would ever arrive.
		chatClient.Service();
		
		if(state == chatState.connecting)
		{
			chatBtn.isEnabled = false;
			chatBtn.GetComponentInChildren<UILabel>().text = Localization.Get("connecting");
		}
		else if(state == chatState.connected)
		{
			chatBtn.isEnabled = true;
			chatBtn.GetComponentInChildren<UILabel>().text = Localization.Get("chat-btn");
		}
		else if(state == chatState.cooldown)
		{
			// The label shows the truncated seconds, e.g. 2.7 shows 2. At zero or below it clamps
			// and returns to connected, whose branch re-enables the button on the next frame.
			if(cooldown > 0) {
				cooldown -= Time.deltaTime;
				chatBtn.GetComponentInChildren<UILabel>().text = "1(g) ("+((int)cooldown)+"s)";
			}else{
				cooldown = 0;
				state = chatState.connected;
			}
		}
		else if(state == chatState.sending)
		{
			chatBtn.isEnabled = false;
			chatBtn.GetComponentInChildren<UILabel>().text = "Sending..";
		}
	}
	
	
	public void SetState(int state) {
		chatClient.SetOnlineStatus(state);
	}
	
	public void WatchFriends(string[] friends) {
		chatClient.AddFriends(friends);
	}
	
	public void AddFriend(string target, string fname) {
		Trace.Log(chatClient.CanChat, target,fname);
		chatClient.SendPrivateMessage(target,"/friend/" + fname);
	}
	
	/// <summary>
	/// Slides the panel between two x positions over 0.3 seconds and flips the arrow on openBtn.
	/// </summary>
	public void ChatWin2()
	{
		if(isOpen)
		{
			isOpen = false;
			openBtn.GetComponentInChildren<UILabel>().text = ">>";
			TweenPosition.Begin(gameObject,0.3f,new Vector3(-1264,-33));
		}else{
			isOpen = true;
			openBtn.GetComponentInChildren<UILabel>().text = "<<";
			TweenPosition.Begin(gameObject,0.3f,new Vector3(-589,-33));
		}
	}
	
	/// <summary>
	/// The first press only opens the panel; focus goes to the input on a later press.
	/// </summary>
	public void ChatMessage()
	{
		if(!isOpen) {
			ChatWin2();
			return;
		}
		input.isSelected = true;
	}
	
	void MessageSend()
	{
		// Empty input or an active cooldown drops the submit. With gold it publishes to main-cn
		// and waits in sending; otherwise it opens the Shop popup.
		if(input.value!=string.Empty && cooldown<=0)
		{
			if(GameData.user.gold > 0)
			{
				state = chatState.sending;
				chatClient.PublishMessage("main-cn", input.value);
			}
			else
			{
				MyPage.RootPopUp("Shop");
			}
		}
		else
		{
			return;
		}
	}
	
	public static void Connect(string id) {
		instance.inChat = true;
		instance.userId = id;
		// The given id becomes the chat user id, and OnGetMessages compares against it to spot the
		// echo.
		instance.chatClient.Connect("YOUR_PHOTON_CHAT_APP_ID", "1.0"
			, new ExitGames.Client.Photon.Chat.AuthenticationValues(id));
		instance.state = chatState.connecting;
	}
	
	public static void Reconnect() {
		Connect(instance.userId);
	}
	
	public static void Disconnect() {
		// Clearing inChat before disconnecting stops OnDisconnected from reconnecting.
		instance.inChat = false;
		instance.chatClient.Disconnect();
	}
	
	#region IChatClientListener implementation

	public void DebugReturn (DebugLevel level, string message)
	{
		Trace.Log("DebugReturn=>" + message);
	}

	public void OnDisconnected ()
	{
		state = chatState.disconnected;

		// Unexpected drops reconnect with the stored userId, but only while this component is
		// active.
		if(isActiveAndEnabled && inChat) {
			Trace.Log(Time.time - time);
			Reconnect();
		}
	}

	public void OnConnected ()
	{
		time = Time.time;
		// Asks for 14 messages of history on main-cn and clears any half-typed input.
		chatClient.Subscribe(new string[]{"main-cn"},14);
		input.value = string.Empty;
	}

	public void OnChatStateChange (ExitGames.Client.Photon.Chat.ChatState cstate)
	{
		Trace.Log("OnChatStateChange=>"+cstate);

		if(cstate == ChatState.ConnectedToFrontEnd)
		{
			// On reaching the front end, any remaining cooldown resumes; otherwise the state
			// becomes connected.
			state = (cooldown>0?chatState.cooldown:chatState.connected);
			chatClient.SetOnlineStatus(ChatUserStatus.Online);
			chatClient.AddFriends(new string[]{ "000000000000000000000001" });
		}
	}

	public void OnGetMessages (string channelName, string[] senders, object[] messages)
	{
		// senders and messages are parallel arrays, so index i pairs each message with its sender.
		for (int i = 0; i < senders.Length; i++) {
			Trace.Log("OnGetMessages=>"+channelName + " " + senders[i] + " " + messages[i] );
			textList.Add(messages[i].ToString());
			// The own message coming back ends the sending.
			if(senders[i] == chatClient.UserId && state == chatState.sending) {
				state = chatState.connected;
				input.value = string.Empty;
			}
		}
	}

	public void OnPrivateMessage (string sender, object message, string channelName)
	{
		Trace.Log("OnPrivateMessage=>"+channelName + " " + sender + " " + message );
		var msg = (string)message;
		if(msg.StartsWith("/friend/") && sender!=chatClient.UserId) {
		}
	}

	public void OnSubscribed (string[] channels, bool[] results)
	{
		foreach (var channel in channels) {
			Trace.Log("OnSubscribed=>" + channel);
		}
	}

	public void OnUnsubscribed (string[] channels)
	{
	}

	public void OnStatusUpdate (string user, int status, bool gotMessage, object message)
	{
		Trace.Log( "status: " + string.Format("{0} is {1}. Msg:{2}", user, status, message));
	}

	#endregion

	void OnGUI()
	{
		// Debug builds only: sends a friend request to a fixed id.
		if(Debug.isDebugBuild && GUI.Button(new Rect(0,100,200,100),"msg")){
			AddFriend("000000000000000000000001","tester");
		}
	}
}
