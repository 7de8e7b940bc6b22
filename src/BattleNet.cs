/*
 * Wraps Photon's static PhotonNetwork API in static members the rest of the game calls, and turns
 * Photon's callback messages, received by a BattleNet component in the scene, into static C#
 * events. ConnectToMaster starts a connection and sets the connecting flag; each later arrival at
 * the master joins the lobby, but OnConnected is raised only while the flag is set, and a
 * disconnect clears it. Both CreateRoom overloads and JoinOrCreateRoom build their RoomOptions
 * through Options, and a connection failure shows the reconnect page that the scene assigns.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class BattleNet : MonoBehaviour
{
    /// <summary>
    /// These static events are raised only from the callbacks of a BattleNet instance, so with none
    /// in the scene they never fire.
    /// </summary>
    public static event System.Action OnConnected;
    public static event System.Action OnDisconnected;
    public static event System.Action OnInLobby;
    public static event System.Action OnInRoom;
    public static event System.Action OnJoinRoomFailed;

    public GameObject reconnectPage;

    /// <summary>
    /// True from a successful ConnectUsingSettings until the first arrival at the master or a
    /// disconnect.
    /// </summary>
    static bool connecting;

    public static bool offlineMode
    {
        get { return PhotonNetwork.offlineMode; }
        set { PhotonNetwork.offlineMode = value; }
    }

    public static bool isOnline { get { return PhotonNetwork.connected && !PhotonNetwork.offlineMode; } }
    public static bool isMasterClient { get { return PhotonNetwork.isMasterClient; } }
    public static bool insideLobby { get { return PhotonNetwork.insideLobby; } }
    public static bool inRoom { get { return PhotonNetwork.inRoom; } }
    public static Room room { get { return PhotonNetwork.room; } }
    public static RoomInfo[] roomList { get { return PhotonNetwork.GetRoomList(); } }
    /// <summary>
    /// False when not in a room; a room holding 4 of 4 players counts as full.
    /// </summary>
    public static bool roomIsFull { get { return room != null && room.playerCount >= room.maxPlayers; } }
    public static PhotonPlayer player { get { return PhotonNetwork.player; } }
    public static PhotonPlayer[] playerList { get { return PhotonNetwork.playerList; } }
    public static int ping { get { return PhotonNetwork.GetPing(); } }
    public static int countOfPlayers { get { return PhotonNetwork.countOfPlayers; } }
    public static int countOfRooms { get { return PhotonNetwork.countOfRooms; } }

    public static string playerName
    {
        get { return PhotonNetwork.playerName; }
        set { PhotonNetwork.playerName = value; }
    }

    // The ping goes along so that the room can pick the fastest master.
    public static Hashtable playerCustomProperties
    {
        get { return PhotonNetwork.player.customProperties; }
        set
        {
            PhotonNetwork.SetPlayerCustomProperties(value);
            // Photon merges player properties, so the given table is sent first and the current
            // ping is then added on top, replacing any ping key in it.
            PhotonNetwork.SetPlayerCustomProperties(new Hashtable() { { "ping", ping } });
        }
    }

    public static void ConnectToMaster(string userId, string address, string gameVersion)
    {
        if (PhotonNetwork.connected) {
            // An existing connection is kept as it is, and the player name is left unchanged.
            return;
        }
        playerName = userId;
        // The flag records whether the connection attempt could be started.
        connecting = PhotonNetwork.ConnectUsingSettings(gameVersion);
    }

    public static void Disconnect()
    {
        PhotonNetwork.Disconnect();
    }

    public static void CreateRoom(string name, int maxPlayers, System.Collections.Hashtable properties, string[] lobbyProperties, string lobbyName = null)
    {
        Hashtable table = new Hashtable();
        // Copies the entries into Photon's own Hashtable type, then uses the overload below.
        foreach (System.Collections.DictionaryEntry entry in properties) {
            table[entry.Key] = entry.Value;
        }
        CreateRoom(name, maxPlayers, table, lobbyProperties, lobbyName);
    }

    public static void CreateRoom(string name, int maxPlayers, Hashtable properties, string[] lobbyProperties, string lobbyName = null)
    {
        // Without a lobby name, null is passed as the lobby.
        PhotonNetwork.CreateRoom(name, Options(maxPlayers, properties, lobbyProperties), lobbyName == null ? null : new TypedLobby(lobbyName, LobbyType.Default));
    }

    public static void JoinRoom(string name)
    {
        PhotonNetwork.JoinRoom(name);
    }

    public static void JoinOrCreateRoom(string name, int maxPlayers, Hashtable properties, string[] lobbyProperties)
    {
        PhotonNetwork.JoinOrCreateRoom(name, Options(maxPlayers, properties, lobbyProperties), TypedLobby.Default);
    }

    static RoomOptions Options(int maxPlayers, Hashtable properties, string[] lobbyProperties)
    {
        RoomOptions options = new RoomOptions();
        options.maxPlayers = maxPlayers;
        options.customRoomProperties = properties;
        options.customRoomPropertiesForLobby = lobbyProperties;
        return options;
    }

    public static void LeaveRoom()
    {
        // Leaving is requested only while in a room, so a call outside one does nothing.
        if (PhotonNetwork.inRoom) {
            PhotonNetwork.LeaveRoom();
        }
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        return PhotonNetwork.Instantiate(prefabName, position, rotation, group);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        return PhotonNetwork.InstantiateSceneObject(prefabName, position, rotation, group, data);
    }

    public static void Destroy(GameObject go)
    {
        PhotonNetwork.Destroy(go);
    }

    public static void DestroyAll()
    {
        PhotonNetwork.DestroyAll();
    }

    public static void SetMasterClient(PhotonPlayer newMaster)
    {
        PhotonNetwork.SetMasterClient(newMaster);
    }

    public static PhotonPlayer FindPhotonPlayer(int id)
    {
        return PhotonPlayer.Find(id);
    }

    static void Raise(System.Action action)
    {
        // An event with no subscribers is simply skipped.
        if (action != null) {
            action();
        }
    }

    // Photon callbacks. OnConnected is raised once per connection, not on each return from a room.
    void OnConnectedToMaster()
    {
        // Joins the lobby on every arrival at the master, including the return after leaving a
        // room.
        PhotonNetwork.JoinLobby();
        if (connecting) {
            connecting = false;
            Raise(OnConnected);
        }
    }

    void OnJoinedLobby()
    {
        Raise(OnInLobby);
    }

    void OnJoinedRoom()
    {
        Raise(OnInRoom);
    }

    void OnPhotonJoinRoomFailed()
    {
        Raise(OnJoinRoomFailed);
    }

    void OnConnectionFail()
    {
        // The reconnect page must be assigned, as the scene does before this component wakes.
        reconnectPage.SetActive(true);
    }

    void OnDisconnectedFromPhoton()
    {
        // Clearing the flag lets the next ConnectToMaster raise OnConnected again.
        connecting = false;
        Raise(OnDisconnected);
    }
}
