// Stand-in for the Photon cloud: the rooms and the other clients, driven by the host and the tests.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public static class PhotonServer
{
    public static readonly List<Room> rooms = new List<Room>();
    public static int ping;
    internal static int connects;

    internal static Room Find(string name) { return rooms.Find(r => r.name == name); }

    internal static void Remove(Room room, PhotonPlayer p)
    {
        if (room.Remove(p) && room == PhotonNetwork.room) PhotonNetwork.Queue("OnMasterClientSwitched", PhotonNetwork.masterClient);
        if (room.playerCount == 0) rooms.Remove(room);
    }

    // A room that someone else made, with playerCount remote players in it ("remote1".."remoteN", the first is its master).
    public static Room AddRoom(string name, int maxPlayers, Hashtable customProperties, string[] propsForLobby, int playerCount)
    {
        Room r = new Room(name, new RoomOptions { maxPlayers = maxPlayers, customRoomProperties = customProperties, customRoomPropertiesForLobby = propsForLobby }, null);
        for (int i = 1; i <= playerCount; i++) r.Add(new PhotonPlayer(false, 0, "remote" + i));
        rooms.Add(r);
        return r;
    }

    // A remote player joins the room the local player is in; null when there is none or it is full.
    public static PhotonPlayer RemoteJoin(string userId, Hashtable properties)
    {
        Room r = PhotonNetwork.room;
        if (r == null || PhotonNetwork.offlineMode || r.full) return null;
        PhotonPlayer p = r.Add(new PhotonPlayer(false, 0, userId));
        if (properties != null) p.customProperties.SetAll(properties);
        PhotonNetwork.Queue("OnPhotonPlayerConnected", p);
        return p;
    }

    public static bool RemoteLeave(string userId)
    {
        Room r = PhotonNetwork.room;
        PhotonPlayer p = r == null ? null : r.players.Find(x => !x.isLocal && x.name == userId);
        if (p == null) return false;
        PhotonNetwork.Queue("OnPhotonPlayerDisconnected", p);
        Remove(r, p);
        return true;
    }

    // The connection drops: OnLeftRoom (when in a room), OnConnectionFail, OnDisconnectedFromPhoton.
    public static void Drop() { PhotonNetwork.Drop(); }

    public static void Reset()
    {
        PhotonNetwork.Reset();
        rooms.Clear();
        connects = 0;
    }
}
