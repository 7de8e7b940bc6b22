/*
 * Runs one Photon Chat client behind static methods. Awake sets the shared instance and client,
 * and Update must call Service each frame so the client can send, receive and raise the callbacks
 * below. Connect stores the user id and sets inChat, which OnDisconnected reads to reconnect with
 * that id. Disconnect clears inChat first, so a deliberate disconnect stays down.
 */
using UnityEngine;
using ExitGames.Client.Photon.Chat;
using ExitGames.Client.Photon;

public class Chat : MonoBehaviour, IChatClientListener
{
    public static Chat instance;

    /// <summary>
    /// Static and created in Awake, so every static method needs Awake to have run first.
    /// </summary>
    static ChatClient chatClient;

    string userId;
    /// <summary>
    /// Time.time at connection, used to log how long the session lasted.
    /// </summary>
    float time;
    bool inChat;

    void Awake()
    {
        instance = this;
        chatClient = new ChatClient(this, ConnectionProtocol.Udp);
        chatClient.ChatRegion = "ASIA";
    }

    void Update()
    {
        chatClient.Service();
    }

    public static void Connect(string id)
    {
        // Set before connecting, so a drop at any later point triggers a reconnect.
        instance.inChat = true;
        instance.userId = id;
        chatClient.Connect("YOUR_PHOTON_CHAT_APP_ID", "1.0", new AuthenticationValues(id));
    }

    public static void Reconnect()
    {
        // Reuses the id saved by the last Connect call.
        Connect(instance.userId);
    }

    public static void Disconnect()
    {
        instance.inChat = false;
        chatClient.Disconnect();
    }

    public static void SetState(int state)
    {
        chatClient.SetOnlineStatus(state);
    }

    public static void AddFriend(string target, string fname)
    {
        Trace.Log(chatClient.CanChat,target,fname);
        chatClient.SendPrivateMessage(target, "/friend/" + fname);
    }

    //From Chat
    public void DebugReturn(DebugLevel level, string message)
    {
    }

    public void OnConnected()
    {
        time = Time.time;
        // Requests up to 14 earlier messages from the channel's history.
        chatClient.Subscribe(new string[] { "main-cn" }, 14);
        print("Chat Connected");
    }

    public void OnDisconnected()
    {
        if (inChat)
        {
            //MonoBehaviour保持运行，所以可以重连
            Reconnect();
        }
        print("Chat Disconnected=>" + (Time.time - time));
    }

    public void OnChatStateChange(ChatState s)
    {
        Trace.Log("ChatStateChange=>" + s);
        if (s == ChatState.ConnectedToFrontEnd)
        {
            chatClient.SetOnlineStatus(2);
        }
    }

    public void OnGetMessages(string channelName, string[] senders, object[] messages)
    {
        for (int i = 0; i < senders.Length; i++)
        {
            print("GetMessages=>" + channelName + " " + senders[i] + " " + messages[i]);
        }
    }

    public void OnPrivateMessage(string sender, object message, string channelName)
    {
        print("PrivateMessage=>" + channelName + " " + sender + " " + message);
        // The cast assumes every private message is a string.
        string msg = (string)message;
        if(msg.StartsWith("/friend/") && sender!= chatClient.UserId)
        {
        }
        
    }

    public void OnSubscribed(string[] channels, bool[] results)
    {
        // Logs each requested channel; results is not read.
        foreach (string s in channels)
        {
            print("Subscribed=>" + s);
        }
    }

    public void OnUnsubscribed(string[] channels)
    {
        foreach (string s in channels)
        {
            print("Unsubscribed=>" + s);
        }
    }

    public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
    {
        print("StatusUpdate: " + string.Format("{0} status is {1}. Msg:{2}", user, status, message));
    }
}
