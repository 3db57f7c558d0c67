// Stand-in for Photon PUN's PhotonView, Photon.MonoBehaviour, PhotonStream and PhotonMessageInfo: not Photon PUN's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return PhotonView.Get(this); } }
	}
}

public static class Extensions
{
	public static PhotonView GetPhotonView(this GameObject go) { return go.GetComponent<PhotonView>(); }
}

public class PhotonMessageInfo { }

public class PhotonStream
{
	bool write;
	List<object> data;
	int current;

	public PhotonStream(bool write, object[] incomingData)
	{
		this.write = write;
		data = incomingData == null ? new List<object>() : new List<object>(incomingData);
	}

	public bool isWriting { get { return write; } }
	public object[] ToArray() { return data.ToArray(); }

	public void Serialize<T>(ref T obj)
	{
		if (write) data.Add(obj);
		else if (current < data.Count) obj = (T)data[current++];
	}
}

public class PhotonView : Photon.MonoBehaviour
{
	public int ownerId;
	[SerializeField] internal int viewIdField;

	public int viewID
	{
		get { return viewIdField; }
		set
		{
			if (Find(viewIdField) == this) PhotonNetwork.views.Remove(viewIdField);
			viewIdField = value;
			if (value != 0) PhotonNetwork.views[value] = this;
		}
	}

	public PhotonPlayer owner { get { return PhotonPlayer.Find(ownerId); } }
	public bool isMine { get { return ownerId == PhotonNetwork.player.ID || owner == null && PhotonNetwork.isMasterClient; } }

	void Awake() { viewID = viewIdField != 0 ? viewIdField : PhotonNetwork.FreeId(0); }
	void OnDestroy() { if (Find(viewIdField) == this) PhotonNetwork.views.Remove(viewIdField); }

	public static PhotonView Find(int viewID)
	{
		PhotonView v;
		PhotonNetwork.views.TryGetValue(viewID, out v);
		return v;
	}

	public static PhotonView Get(Component component) { return component.GetComponent<PhotonView>(); }

	/// <summary>
	/// The target is ignored: the named method runs at once and only on this client, whereas Photon
	/// PUN sends the call through the server to the players the target picks, so that
	/// PhotonTargets.Others never runs it locally there.
	/// </summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		ExecuteRpc(methodName, parameters);
	}

	/// <summary>
	/// Runs the method only when the target is the local player and otherwise does nothing, while
	/// PUN sends it to that player's client.
	/// </summary>
	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (targetPlayer == PhotonNetwork.player) ExecuteRpc(methodName, parameters);
	}

	void ExecuteRpc(string methodName, object[] args)
	{
		if (!PhotonNetwork.inRoom) { Debug.LogWarning("Cannot send RPCs in Lobby! RPC dropped."); return; }
		bool found = false;
		foreach (UnityEngine.MonoBehaviour mb in GetComponents<UnityEngine.MonoBehaviour>())
		{
			object[] call = null;
			MethodInfo m = null;
			for (Type t = mb.GetType(); t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == methodName && x.IsDefined(typeof(RPC), true) && (call = Fit(x.GetParameters(), args)) != null);
			if (m == null) continue;
			found = true;
			object r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, call, null);
			if (r is IEnumerator) mb.StartCoroutine((IEnumerator)r);
		}
		if (!found) Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [RPC] property that takes " + args.Length + " argument(s)");
	}

	object[] Fit(ParameterInfo[] ps, object[] args)
	{
		bool info = ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(PhotonMessageInfo);
		if (!Engine.Fits(info ? ps.Take(args.Length).ToArray() : ps, args)) return null;
		return info ? args.Concat(new object[] { new PhotonMessageInfo() }).ToArray() : args;
	}
}
