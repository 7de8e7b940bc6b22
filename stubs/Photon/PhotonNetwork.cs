// Stand-in for Photon PUN's PhotonNetwork: the local client, in-process. Calls change the state at once;
// callbacks go by name to every active MonoBehaviour on the hidden runner's next Update.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
    /// <summary>
    /// In this stub this sets how often OnPhotonSerializeView runs. In PUN that rate is
    /// sendRateOnSerialize (10 by default), and sendRate (20 by default) paces outgoing packets.
    /// </summary>
    public static int sendRate = 10;
    public static readonly PhotonPlayer player = new PhotonPlayer(true, -1, string.Empty);
    static bool offline, online, lobby;
    static int lastViewId = 1000;
    static readonly List<GameObject> instantiated = new List<GameObject>();
    static readonly List<Action> pending = new List<Action>();
    static PhotonRunner runner;

    public static Room room { get; private set; }

    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline) return;
            if (online) { Debug.LogError("PhotonNetwork: can't start offline mode while connected"); return; }
            // Nothing is queued when offline mode turns on, while PUN sends OnConnectedToMaster at
            // that point.
            offline = value;
            room = null;
            player.ID = -1;
        }
    }

    public static bool connected { get { return offline || online; } }
    public static bool insideLobby { get { return lobby; } }
    public static bool inRoom { get { return room != null; } }
    // Remote players run no code, so the master of the local player's room is always the local player.
    public static bool isMasterClient { get { return offline || room != null; } }
    public static PhotonPlayer[] playerList { get { return room == null ? new[] { player } : room.players.ToArray(); } }
    public static string playerName { get { return player.name; } set { player.name = value; } }
    public static int countOfRooms { get { return online ? PhotonServer.rooms.Count : 0; } }
    public static int countOfPlayers { get { return online ? PhotonServer.rooms.Sum(r => r.playerCount) + (room == null ? 1 : 0) : 0; } }

    public static int GetPing() { return online ? PhotonServer.ping : 0; }
    public static void SetPlayerCustomProperties(Hashtable properties) { player.SetCustomProperties(properties); }

    public static RoomInfo[] GetRoomList()
    {
        return lobby ? PhotonServer.rooms.Where(r => r.visible && r.lobby == string.Empty).Select(r => r.Listing()).ToArray() : new RoomInfo[0];
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connected) { Debug.LogWarning("PhotonNetwork: already connected"); return false; }
        online = true;
        // GetPing gives one fixed value per connection, from 30 to 80 and seeded by the connect
        // count, while PUN reports a measured round-trip time.
        PhotonServer.ping = new System.Random(++PhotonServer.connects).Next(30, 81);
        // This stub always reports OnConnectedToMaster and never joins the lobby by itself, while
        // PUN, with autoJoinLobby on (its default), joins the lobby and reports OnJoinedLobby.
        Queue("OnConnectedToMaster");
        return true;
    }

    public static bool JoinLobby()
    {
        if (!online || room != null || lobby) return false;
        lobby = true;
        Queue("OnJoinedLobby");
        return true;
    }

    public static void Disconnect()
    {
        if (!connected) return;
        Close();
        offline = false;
        Queue("OnDisconnectedFromPhoton");
    }

    internal static void Drop()
    {
        if (!online) return;
        Close();
        Queue("OnConnectionFail", DisconnectCause.DisconnectByServerTimeout);
        Queue("OnDisconnectedFromPhoton");
    }

    static void Close()
    {
        if (room != null) Leave();
        online = lobby = false;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!connected || room != null) { Debug.LogError("PhotonNetwork: CreateRoom needs a connection and no room"); return false; }
        // A taken name gives true in this stub, with no room entered and no callback, while PUN
        // reports OnPhotonCreateRoomFailed.
        if (!offline && roomName != null && PhotonServer.Find(roomName) != null) return true;
        Room r = new Room(roomName, roomOptions ?? new RoomOptions(), typedLobby);
        if (!offline) PhotonServer.rooms.Add(r);
        Enter(r);
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!online || room != null) { Debug.LogError("PhotonNetwork: JoinRoom needs a connection and no room"); return false; }
        Room r = PhotonServer.Find(roomName);
        if (r == null || !r.open || r.full)
            Queue("OnPhotonJoinRoomFailed", (object)new object[] { (short)(r == null ? 32758 : r.full ? 32765 : 32764), r == null ? "Game does not exist" : r.full ? "Game full" : "Game closed" });
        else
            Enter(r);
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return online && PhotonServer.Find(roomName) != null ? JoinRoom(roomName) : CreateRoom(roomName, roomOptions, typedLobby);
    }

    static void Enter(Room r)
    {
        lobby = false;
        room = r;
        r.Add(player);
        foreach (PhotonPlayer p in r.players.Where(p => !p.isLocal)) PhotonServer.Arrive(p);
        Queue("OnJoinedRoom");
    }

    public static bool LeaveRoom()
    {
        if (room == null) { Debug.LogWarning("PhotonNetwork: LeaveRoom while not in a room"); return false; }
        Leave();
        if (online) Queue("OnConnectedToMaster");
        return true;
    }

    static void Leave()
    {
        Room r = room;
        room = null;
        if (!offline) PhotonServer.Remove(r, player);
        player.ID = -1;
        DestroyAll();
        Queue("OnLeftRoom");
    }

    // A remote player given the role would hand it back at once (as Photon does when a master leaves): it stays here.
    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        return room != null && room.players.Contains(masterClientPlayer);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data = null)
    {
        // The group argument is ignored in this stub, while PUN uses it as the interest group of
        // the instantiate event.
        return Spawn(prefabName, position, rotation, player.ID, data);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        if (!isMasterClient) { Debug.LogError("PhotonNetwork: only the master client instantiates scene objects"); return null; }
        return Spawn(prefabName, position, rotation, 0, data);
    }

    // The prefab's view carries the new id, owner and data while it is cloned, so the clone's Awake/OnEnable can read them.
    internal static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int owner, object[] data)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        PhotonView view = prefab == null ? null : prefab.GetComponent<PhotonView>();
        if (room == null || view == null) { Debug.LogError("PhotonNetwork: can't instantiate " + prefabName + (room == null ? " outside a room" : ": no prefab with a PhotonView")); return null; }
        int id = view.viewID, ownerId = view.ownerId;
        object[] old = view.instantiationData;
        // IDs count up from 1001 across all owners in this stub, while PUN gives each player a
        // block of its own.
        view.viewID = ++lastViewId;
        view.ownerId = owner;
        view.instantiationData = data;
        GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        view.viewID = id;
        view.ownerId = ownerId;
        view.instantiationData = old;
        // No OnPhotonInstantiate message reaches the new object in this stub, though PUN sends
        // one.
        instantiated.Add(go);
        return go;
    }

    public static void Destroy(GameObject targetGo)
    {
        // This stub destroys any object without checking ownership, while PUN logs an error unless
        // the caller owns the object or is the master client.
        instantiated.Remove(targetGo);
        UnityEngine.Object.Destroy(targetGo);
    }

    // What Photon cleans up when a player leaves: the objects they own.
    internal static void DestroyOwned(PhotonPlayer owner)
    {
        foreach (GameObject go in instantiated.Where(g => g != null && g.GetComponent<PhotonView>().ownerId == owner.ID).ToArray()) Destroy(go);
    }

    /// <summary>
    /// This stub makes no master-client check, while PUN's DestroyAll logs an error when called by
    /// any other client.
    /// </summary>
    public static void DestroyAll()
    {
        // Gone for the rest of this frame too, as objects already cleaned up.
        foreach (GameObject go in instantiated) { go.SetActive(false); UnityEngine.Object.Destroy(go); }
        instantiated.Clear();
    }

    internal static void Queue(string callback, params object[] args)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<PhotonRunner>();
        }
        pending.Add(() => Send(callback, args));
    }

    static void Send(string callback, object[] args)
    {
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>().Select(b => b.gameObject).Distinct().ToArray())
            if (go != null)
            {
                if (args.Length == 0) go.SendMessage(callback, SendMessageOptions.DontRequireReceiver);
                else go.SendMessage(callback, args[0], SendMessageOptions.DontRequireReceiver);
            }
    }

    internal static void Dispatch()
    {
        Action[] now = pending.ToArray();
        pending.Clear();
        foreach (Action a in now) a();
    }

    internal static void Call(object target, string method, object[] args)
    {
        for (Type t = target.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == method && m.GetParameters().Length == args.Length)
                {
                    try { m.Invoke(target, args); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    return;
                }
    }

    class PhotonRunner : UnityEngine.MonoBehaviour
    {
        float elapsed;

        void Update()
        {
            Dispatch();
            if (room == null || (elapsed += Time.unscaledDeltaTime) < 1f / sendRate) return;
            elapsed = 0;
            foreach (PhotonView v in FindObjectsOfType<PhotonView>())
                if (v.observed != null && v.isMine)
                    Call(v.observed, "OnPhotonSerializeView", new object[] { new PhotonStream(true, null), new PhotonMessageInfo(player, Time.time, v) });
                else if (v.observed != null && v.owner != null && !v.owner.isLocal)
                    Call(v.observed, "OnPhotonSerializeView", new object[] { new PhotonStream(false, PhotonServer.Sent(v.owner)), new PhotonMessageInfo(v.owner, Time.time, v) });
        }
    }
}
