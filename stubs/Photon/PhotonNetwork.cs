// Stand-in for Photon PUN's PhotonNetwork, settings and room options: not Photon PUN's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ExitGames.Client.Photon;

public enum CloudRegionCode { eu = 0, us = 1 }
/// <summary>
/// Only All exists here; PUN also targets others, the master client and buffered sets.
/// </summary>
public enum PhotonTargets { All }
public class ServerSettings { public string AppID = ""; }
public class TypedLobby { }
public class RoomOptions
{
	public bool isVisible = true, isOpen = true;
	public byte maxPlayers;
	public Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby = new string[0];
}

/// <summary>
/// Rooms, players and instantiated objects live only in this process here, unlike PUN, which shares
/// them with other clients through Photon's servers.
/// </summary>
public static class PhotonNetwork
{
	public static ServerSettings PhotonServerSettings = new ServerSettings();
	public static PhotonPlayer player { get; private set; }
	public static Room room { get; private set; }
	static bool online, connecting, offline, lobby;
	static string region;
	static int serverMs, session;
	static List<Room> rooms = new List<Room>();
	static List<GameObject> instantiated = new List<GameObject>();
	internal static Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();

	static PhotonNetwork() { Reset(); }

	public static bool connected { get { return offline || online; } }
	public static bool insideLobby { get { return online && lobby; } }
	public static bool inRoom { get { return room != null; } }
	public static bool isMasterClient { get { return offline || room != null && room.master == player; } }
	public static double time { get { return serverMs / 1000.0; } }
	public static int countOfPlayers { get { return rooms.Sum(r => r.playerCount) + (online && room == null ? 1 : 0); } }
	// stand-in: no cloud here, the address names the region's in-process server
	public static string ServerAddress { get { return online ? "stand-in-" + region : "<not connected>"; } }

	public static bool offlineMode
	{
		get { return offline; }
		set
		{
			if (value == offline) return;
			if (value && (online || connecting)) { Debug.LogError("Can't start OFFLINE mode while connected!"); return; }
			offline = value;
			if (!value) LeaveRoom();
		}
	}

	public static bool OverrideBestCloudServer(CloudRegionCode region)
	{
		PlayerPrefs.SetString("PUNCloudBestRegion", region.ToString());
		return true;
	}

	public static bool ConnectToBestCloudServer(string gameVersion)
	{
		if (online || connecting) { Debug.LogWarning("ConnectToBestCloudServer() failed. Can only connect while disconnected."); return false; }
		if (offline) { offlineMode = false; Debug.LogWarning("ConnectToBestCloudServer() disabled the offline mode. No longer offline."); }
		region = PlayerPrefs.GetString("PUNCloudBestRegion");
		// stand-in: no regions to ping here, the first one is the best
		if (region == "") PlayerPrefs.SetString("PUNCloudBestRegion", region = CloudRegionCode.eu.ToString());
		connecting = true;
		Op(() => { connecting = false; online = lobby = true; Send("OnJoinedLobby"); });
		return true;
	}

	public static void Disconnect()
	{
		if (!connected && !connecting) return;
		bool wasInRoom = room != null;
		if (wasInRoom)
		{
			foreach (GameObject go in instantiated) if (go) UnityEngine.Object.Destroy(go);
			LeaveRoom();
		}
		offline = online = connecting = lobby = false;
		session++;
		Engine.NextFrame(() => { if (wasInRoom) Send("OnLeftRoom"); Send("OnDisconnectedFromPhoton"); });
	}

	public static bool CreateRoom(string roomName) { return Enter(roomName, null, true, false); }
	public static bool JoinRoom(string roomName) { return Enter(roomName, null, false, true); }
	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) { return Enter(roomName, roomOptions, true, true); }

	static bool Enter(string name, RoomOptions options, bool create, bool join)
	{
		options = options ?? new RoomOptions();
		if (offline && room == null)
		{
			Join(new Room(name, options));
			Engine.NextFrame(() => Joined(true));
			return true;
		}
		if (!online || connecting || room != null) { Debug.LogError("Operation failed. Client is not on Master Server or not yet ready to call operations."); return false; }
		Op(() =>
		{
			Room r = rooms.Find(x => x.name == name);
			int code = r == null ? (create ? 0 : 32758) : !join ? 32766 : !r.open ? 32764 : r.full ? 32765 : 0;
			if (code != 0)
			{
				Send(join ? "OnPhotonJoinRoomFailed" : "OnPhotonCreateRoomFailed", new object[] { (short)code, code == 32758 ? "Game does not exist"
					: code == 32766 ? "A game with the specified id already exist." : code == 32764 ? "Game closed" : "Game full" });
				return;
			}
			bool made = r == null;
			if (made) rooms.Add(r = new Room(name ?? Guid.NewGuid().ToString(), options));
			Join(r);
			Joined(made);
		});
		return true;
	}

	static void Join(Room r)
	{
		room = r;
		lobby = false;
		player.ID = r.NewId();
		r.players.Add(player);
	}

	static void Joined(bool made)
	{
		if (made) Send("OnCreatedRoom");
		Send("OnJoinedRoom");
	}

	static void LeaveRoom()
	{
		if (room == null) return;
		room.players.Remove(player);
		if (room.playerCount == 0) rooms.Remove(room);
		room = null;
		player.ID = -1;
		instantiated.Clear();
	}

	public static RoomInfo[] GetRoomList()
	{
		return insideLobby ? rooms.Where(r => r.visible).Select(r => new RoomInfo(r)).ToArray() : new RoomInfo[0];
	}

	// stand-in: a room that another client made, with the players in it
	public static Room AddRoom(string roomName, RoomOptions roomOptions, params string[] playerNames)
	{
		Room r = new Room(roomName, roomOptions);
		rooms.Add(r);
		foreach (string n in playerNames) r.AddPlayer(n);
		return r;
	}

	internal static void RemoveRoom(Room r) { rooms.Remove(r); }

	/// <summary>
	/// The group is ignored here, unlike PUN, which uses it for interest groups;
	/// InstantiateSceneObject also drops its data, which PUN hands to the new views.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		return Spawn(prefabName, position, rotation, player.ID);
	}

	// A scene object: no player owns it (owner null), the master client runs it.
	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
	{
		if (!isMasterClient) { Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room."); return null; }
		return Spawn(prefabName, position, rotation, 0);
	}

	static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int ownerId)
	{
		GameObject prefab = room == null ? null : Resources.Load(prefabName, typeof(GameObject)) as GameObject;
		if (!prefab) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + (room == null ? ". Client should be in a room." : ". Verify the Prefab is in a Resources folder.")); return null; }
		PhotonView[] vs = prefab.GetComponentsInChildren<PhotonView>(true);
		int id = ownerId * 1000;
		foreach (PhotonView v in vs) { v.ownerId = ownerId; v.viewIdField = id = FreeId(id); }
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		foreach (PhotonView v in vs) v.ownerId = v.viewIdField = 0;
		instantiated.Add(go);
		return go;
	}

	public static void Destroy(GameObject targetGo)
	{
		if (!targetGo) { Debug.LogError("Failed to 'network-remove' GameObject because it's null."); return; }
		PhotonView v = targetGo.GetComponent<PhotonView>();
		if (v && room != null && !v.isMine && !isMasterClient) { Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient: " + targetGo.name); return; }
		instantiated.Remove(targetGo);
		UnityEngine.Object.Destroy(targetGo);
	}

	internal static int FreeId(int after)
	{
		do after++; while (views.ContainsKey(after));
		return after;
	}

	/// <summary>
	/// Operations finish locally a frame later here, with no server round trip; one queued before a
	/// Disconnect or Reset is dropped because the session number changed.
	/// </summary>
	static void Op(Action a)
	{
		int s = session;
		Engine.NextFrame(() => { if (s == session) a(); });
	}

	internal static void Later(string msg, object arg) { Engine.NextFrame(() => Send(msg, arg)); }

	static void Send(string msg, object arg = null)
	{
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.MonoBehaviour)).Select(o => ((Component)o).gameObject).Distinct().ToList())
			if (go) go.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
	}

	internal static void Reset()
	{
		PhotonServerSettings = new ServerSettings();
		player = new PhotonPlayer(true, -1, "");
		room = null;
		online = connecting = offline = lobby = false;
		region = null;
		serverMs = 0;
		session++;
		rooms.Clear();
		instantiated.Clear();
		views.Clear();
	}

	internal static void Update()
	{
		// Time here counts up from zero by fixedDeltaTime per engine tick, unlike PUN, whose time
		// follows the server's synced clock.
		serverMs += (int)(Time.fixedDeltaTime * 1000 + 0.5f);
	}
}
