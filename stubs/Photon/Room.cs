// Stand-in for Photon PUN's PhotonPlayer, RoomInfo, Room and ExitGames' Hashtable: not Photon PUN's code.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { object v; TryGetValue(key, out v); return v; }
			set { base[key] = value; }
		}

		internal void Merge(Hashtable add)
		{
			foreach (KeyValuePair<object, object> kv in add)
				if (kv.Key is string) { if (kv.Value == null) Remove(kv.Key); else base[kv.Key] = kv.Value; }
		}
	}
}

public class PhotonPlayer
{
	public readonly bool isLocal;
	public int ID { get; internal set; }
	public string name { get; set; }
	public Hashtable customProperties { get; private set; }

	public PhotonPlayer(bool isLocal, int actorID, string name)
	{
		this.isLocal = isLocal;
		ID = actorID;
		this.name = name;
		customProperties = new Hashtable();
	}

	/// <summary>
	/// Only this object's table changes here, whereas Photon PUN also sends the new values through
	/// the server so the other clients see them.
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet) { customProperties.Merge(propertiesToSet); }

	public static PhotonPlayer Find(int ID)
	{
		if (PhotonNetwork.player.ID == ID) return PhotonNetwork.player;
		return PhotonNetwork.room == null ? null : PhotonNetwork.room.players.Find(p => p.ID == ID);
	}
}

public class RoomInfo
{
	int count;
	public string name { get; protected set; }
	public virtual int playerCount { get { return count; } }
	public int maxPlayers { get; protected set; }
	public bool open { get; protected set; }
	public bool visible { get; protected set; }
	public Hashtable customProperties { get; protected set; }

	protected RoomInfo() { customProperties = new Hashtable(); }

	internal RoomInfo(Room r) : this()
	{
		name = r.name;
		count = r.playerCount;
		maxPlayers = r.maxPlayers;
		open = r.open;
		visible = r.visible;
		foreach (string k in r.lobbyKeys) if (r.customProperties.ContainsKey(k)) customProperties[k] = r.customProperties[k];
	}
}

public class Room : RoomInfo
{
	internal List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal string[] lobbyKeys;
	int lastId;

	internal Room(string roomName, RoomOptions o)
	{
		name = roomName;
		maxPlayers = o.maxPlayers;
		open = o.isOpen;
		visible = o.isVisible;
		lobbyKeys = o.customRoomPropertiesForLobby ?? new string[0];
		if (o.customRoomProperties != null) customProperties.Merge(o.customRoomProperties);
	}

	public override int playerCount { get { return players.Count; } }
	internal PhotonPlayer master { get { return players.OrderBy(p => p.ID).FirstOrDefault(); } }
	internal bool full { get { return maxPlayers > 0 && playerCount >= maxPlayers; } }
	internal int NewId() { return ++lastId; }

	/// <summary>
	/// The change stays local here, unlike Photon PUN: nothing goes to the server and no
	/// room-properties-changed callback follows.
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet) { customProperties.Merge(propertiesToSet); }

	// stand-in: another client joins this room
	public PhotonPlayer AddPlayer(string playerName)
	{
		PhotonPlayer p = new PhotonPlayer(false, NewId(), playerName);
		players.Add(p);
		if (this == PhotonNetwork.room) PhotonNetwork.Later("OnPhotonPlayerConnected", p);
		return p;
	}

	// stand-in: that client leaves this room
	public void RemovePlayer(PhotonPlayer player)
	{
		players.Remove(player);
		if (playerCount == 0) PhotonNetwork.RemoveRoom(this);
		if (this == PhotonNetwork.room) PhotonNetwork.Later("OnPhotonPlayerDisconnected", player);
	}
}
