// Stand-in for Photon Chat (ExitGames.Client.Photon.Chat): in-process clients and channels; callbacks only from Service().
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon.Chat
{
    public enum ChatState { Uninitialized, ConnectingToNameServer, ConnectedToNameServer, Authenticating, Authenticated, DisconnectingFromNameServer, ConnectingToFrontEnd, ConnectedToFrontEnd, DisconnectingFromFrontEnd, QueuedComingFromFrontEnd, Disconnecting, Disconnected }

    public static class ChatUserStatus
    {
        public const int Offline = 0, Invisible = 1, Online = 2, Away = 3, DND = 4, LFG = 5, Playing = 6;
    }

    public class AuthenticationValues
    {
        public string UserId;
        public AuthenticationValues() { }
        public AuthenticationValues(string userId) { UserId = userId; }
    }

    public interface IChatClientListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnDisconnected();
        void OnConnected();
        void OnChatStateChange(ChatState state);
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        void OnPrivateMessage(string sender, object message, string channelName);
        void OnSubscribed(string[] channels, bool[] results);
        void OnUnsubscribed(string[] channels);
        void OnStatusUpdate(string user, int status, bool gotMessage, object message);
    }

    public class ChatClient
    {
        static readonly List<ChatClient> online = new List<ChatClient>();
        static readonly Dictionary<string, List<KeyValuePair<string, object>>> history = new Dictionary<string, List<KeyValuePair<string, object>>>();

        readonly IChatClientListener listener;
        readonly Queue<Action> pending = new Queue<Action>();
        int session;
        public readonly List<string> channels = new List<string>(), friends = new List<string>();
        public string ChatRegion = "EU", AppId, AppVersion;
        public int status;
        public object statusMessage;
        public string UserId { get; private set; }
        public ChatState State { get; private set; }
        public bool CanChat { get { return State == ChatState.ConnectedToFrontEnd; } }

        public ChatClient(IChatClientListener listener, ConnectionProtocol protocol = ConnectionProtocol.Udp) { this.listener = listener; }

        public void Service()
        {
            for (int n = pending.Count; n > 0; n--) pending.Dequeue()();
        }

        // One step of the login per Service call: name server, authentication, front end.
        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            AppId = appId;
            AppVersion = appVersion;
            UserId = authValues.UserId;
            channels.Clear();
            online.Remove(this);
            int s = ++session;
            State = ChatState.ConnectingToNameServer;
            pending.Enqueue(() => Advance(s));
            return true;
        }

        void Advance(int s)
        {
            if (s != session) return;
            State++;
            if (State == ChatState.ConnectedToFrontEnd)
            {
                online.Add(this);
                listener.OnConnected();
                listener.OnChatStateChange(State);
                return;
            }
            listener.OnChatStateChange(State);
            pending.Enqueue(() => Advance(s));
        }

        public void Disconnect()
        {
            if (State == ChatState.Uninitialized || State == ChatState.Disconnected) return;
            if (CanChat) SetOnlineStatus(ChatUserStatus.Offline);
            online.Remove(this);
            int s = ++session;
            State = ChatState.Disconnecting;
            pending.Enqueue(() =>
            {
                if (s != session) return;
                State = ChatState.Disconnected;
                listener.OnChatStateChange(State);
                listener.OnDisconnected();
            });
        }

        public bool Subscribe(string[] channels, int messagesFromHistory)
        {
            if (!CanChat) return false;
            foreach (string c in channels)
            {
                if (!this.channels.Contains(c)) this.channels.Add(c);
                List<KeyValuePair<string, object>> h;
                if (messagesFromHistory == 0 || !history.TryGetValue(c, out h)) continue;
                var last = h.Skip(messagesFromHistory < 0 ? 0 : Math.Max(0, h.Count - messagesFromHistory)).ToArray();
                pending.Enqueue(() => listener.OnGetMessages(c, last.Select(m => m.Key).ToArray(), last.Select(m => m.Value).ToArray()));
            }
            pending.Enqueue(() => listener.OnSubscribed(channels, channels.Select(c => true).ToArray()));
            return true;
        }

        public bool PublishMessage(string channelName, object message)
        {
            if (!CanChat || !channels.Contains(channelName)) return false;
            string from = UserId;
            if (!history.ContainsKey(channelName)) history[channelName] = new List<KeyValuePair<string, object>>();
            history[channelName].Add(new KeyValuePair<string, object>(from, message));
            foreach (ChatClient c in online.Where(c => c.channels.Contains(channelName)))
                c.pending.Enqueue(() => c.listener.OnGetMessages(channelName, new[] { from }, new[] { message }));
            return true;
        }

        // Reaches the clients here that are logged in as the target (oneself included); a message to anyone else is recorded.
        public bool SendPrivateMessage(string target, object message)
        {
            if (!CanChat) return false;
            string from = UserId, channel = from + ":" + target;
            // The sender gets no copy unless writing to itself, and every receiver sees the
            // channel as sender:target. In Photon Chat the sender also gets the message in
            // OnPrivateMessage, and each side names the channel with its own user ID first.
            foreach (ChatClient c in online.Where(c => c.UserId == target))
                c.pending.Enqueue(() => c.listener.OnPrivateMessage(from, message, channel));
            if (target != from)
                UnityEngine.Debug.Log("Chat: private message " + from + " -> " + target + ": " + message);
            return true;
        }

        public bool SetOnlineStatus(int status, object message = null)
        {
            if (!CanChat) return false;
            this.status = status;
            statusMessage = message;
            string from = UserId;
            int shown = status == ChatUserStatus.Invisible ? ChatUserStatus.Offline : status;
            foreach (ChatClient c in online.Where(c => c.friends.Contains(from)))
                c.pending.Enqueue(() => c.listener.OnStatusUpdate(from, shown, message != null, message));
            return true;
        }

        public bool AddFriends(string[] friends)
        {
            if (!CanChat) return false;
            foreach (string f in friends.Except(this.friends).ToArray())
            {
                this.friends.Add(f);
                ChatClient c = online.FirstOrDefault(x => x.UserId == f && x.status > ChatUserStatus.Invisible);
                if (c != null) pending.Enqueue(() => listener.OnStatusUpdate(f, c.status, c.statusMessage != null, c.statusMessage));
            }
            return true;
        }
    }
}
