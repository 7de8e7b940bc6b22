// Stand-in for the Photon cloud: the rooms and the other clients, driven by the host and the tests.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonServer
{
    public static readonly List<Room> rooms = new List<Room>();
    public static int ping;
    internal static int connects;

    internal static Room Find(string name) { return rooms.Find(r => r.name == name); }

    internal static void Remove(Room room, PhotonPlayer p)
    {
        room.Remove(p);
        if (room.playerCount == 0) rooms.Remove(room);
    }

    static PhotonPlayer Remote(string userId)
    {
        Room r = PhotonNetwork.room;
        return r == null ? null : r.players.Find(x => !x.isLocal && x.name == userId);
    }

    // A remote player's client in the local player's room creates its Player object (InRoom.OnEnable calls PlayerInstance.Create).
    internal static void Arrive(PhotonPlayer p) { PhotonNetwork.Spawn("Player", Vector3.zero, Quaternion.identity, p.ID, null); }

    // What their client sends for it (PlayerInstance's id, selected, ping): the unit picked for them, selected as in the prefab, their ping.
    internal static object[] Sent(PhotonPlayer p) { return new object[] { p.unit, 1, p.customProperties["ping"] ?? 0 }; }

    // A room that someone else made, with playerCount remote players in it ("remote1".."remoteN").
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
        Arrive(p);
        PhotonNetwork.Queue("OnPhotonPlayerConnected", p);
        return p;
    }

    public static bool RemoteLeave(string userId)
    {
        PhotonPlayer p = Remote(userId);
        if (p == null) return false;
        PhotonNetwork.Queue("OnPhotonPlayerDisconnected", p);
        PhotonNetwork.DestroyOwned(p);
        Remove(PhotonNetwork.room, p);
        return true;
    }

    // The unit a remote player in the local player's room picks to train; false when there is no such player.
    public static bool Pick(string userId, int unit)
    {
        PhotonPlayer p = Remote(userId);
        if (p != null) p.unit = unit;
        return p != null;
    }

    // The connection drops: OnLeftRoom (when in a room), OnConnectionFail, OnDisconnectedFromPhoton.
    public static void Drop() { PhotonNetwork.Drop(); }
}
