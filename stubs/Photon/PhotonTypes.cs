// Stand-in for Photon PUN's types: Photon.MonoBehaviour, PhotonView, PhotonPlayer, RoomInfo/Room, RoomOptions, TypedLobby, PhotonStream, RPC targets.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum LobbyType { Default, SqlLobby, AsyncRandomLobby }

public enum DisconnectCause { ExceptionOnConnect, DisconnectByServerTimeout, DisconnectByClientTimeout, DisconnectByServerLogic, Exception }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class PhotonPlayer
{
    public readonly bool isLocal;
    public string name;
    public Hashtable customProperties = new Hashtable();
    public int ID { get; internal set; }
    internal int unit; // a remote player's: the unit their client trains

    public PhotonPlayer(bool isLocal, int id, string name)
    {
        this.isLocal = isLocal;
        ID = id;
        this.name = name;
    }

    public void SetCustomProperties(Hashtable properties)
    {
        // Only this local table changes in this stub, with no OnPhotonPlayerPropertiesChanged
        // callback, which PUN sends.
        foreach (KeyValuePair<object, object> p in properties)
            if (p.Value == null) customProperties.Remove(p.Key);
            else customProperties[p.Key] = p.Value;
    }

    public static PhotonPlayer Find(int id)
    {
        foreach (PhotonPlayer p in PhotonNetwork.playerList)
            if (p.ID == id) return p;
        return null;
    }

    public override string ToString() { return "#" + ID + " '" + name + "'"; }
}

public class RoomInfo
{
    public string name;
    public int maxPlayers;
    public bool open = true, visible = true;
    public Hashtable customProperties = new Hashtable();
    internal int count;
    public int playerCount { get { return count; } }

    public override string ToString() { return "Room '" + name + "' " + count + "/" + maxPlayers + " " + customProperties; }
}

public class Room : RoomInfo
{
    public string[] propertiesListedInLobby;
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal string lobby;
    internal int lastId;

    public Room(string name, RoomOptions options, TypedLobby typedLobby)
    {
        this.name = name ?? Guid.NewGuid().ToString();
        maxPlayers = options.maxPlayers;
        open = options.isOpen;
        visible = options.isVisible;
        if (options.customRoomProperties != null) customProperties.SetAll(options.customRoomProperties);
        propertiesListedInLobby = options.customRoomPropertiesForLobby ?? new string[0];
        lobby = typedLobby == null || typedLobby.name == null ? string.Empty : typedLobby.name;
    }

    internal bool full { get { return maxPlayers > 0 && count >= maxPlayers; } }

    internal PhotonPlayer Add(PhotonPlayer p)
    {
        p.ID = ++lastId;
        players.Add(p);
        count = players.Count;
        return p;
    }

    internal void Remove(PhotonPlayer p)
    {
        players.Remove(p);
        count = players.Count;
    }

    internal RoomInfo Listing()
    {
        RoomInfo r = new RoomInfo { name = name, maxPlayers = maxPlayers, open = open, visible = visible, count = count };
        foreach (string k in propertiesListedInLobby)
            if (customProperties.ContainsKey(k)) r.customProperties[k] = customProperties[k];
        return r;
    }
}

static class HashtableCopy
{
    internal static void SetAll(this Hashtable to, Hashtable from)
    {
        foreach (KeyValuePair<object, object> p in from) to[p.Key] = p.Value;
    }
}

public class RoomOptions
{
    public int maxPlayers;
    public bool isVisible = true, isOpen = true;
    public Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby;
}

public class TypedLobby
{
    public string name;
    public LobbyType type;
    public static readonly TypedLobby Default = new TypedLobby();

    public TypedLobby() { name = string.Empty; }
    public TypedLobby(string name, LobbyType type) { this.name = name; this.type = type; }
}

public class PhotonView : Photon.MonoBehaviour
{
    public int viewID;
    public int ownerId;
    public Component observed;
    public object[] instantiationData;

    public PhotonPlayer owner { get { return PhotonPlayer.Find(ownerId); } }
    public bool isMine { get { return ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID; } }

    // Nobody else runs here: RPCs to others go nowhere; to all (or to the master, when that is us) run at once.
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered || target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient) return;
        // Methods are matched by name and argument count alone in this stub, while PUN invokes
        // only methods marked with PunRPC.
        foreach (UnityEngine.MonoBehaviour b in GetComponents<UnityEngine.MonoBehaviour>())
            PhotonNetwork.Call(b, methodName, parameters);
    }
}

public class PhotonStream
{
    readonly List<object> data;
    int next;
    public readonly bool isWriting;

    public PhotonStream(bool write, object[] incomingData)
    {
        isWriting = write;
        data = new List<object>(incomingData ?? new object[0]);
    }

    /// <summary>
    /// This stub appends even when the stream is reading, while PUN's SendNext logs an error for a
    /// stream that is not writing.
    /// </summary>
    public void SendNext(object obj) { data.Add(obj); }
    public object ReceiveNext() { return data[next++]; }
}

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly double timestamp;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
    {
        sender = player;
        this.timestamp = timestamp;
        photonView = view;
    }
}
