// Stand-in for Photon PUN's per-frame service (PhotonHandler), hooked into the engine loop: not Photon PUN's code.
namespace UnityEngine
{
	public static partial class Engine
	{
		static partial void ResetPhoton() { PhotonNetwork.Reset(); }
		static partial void UpdatePhoton() { PhotonNetwork.Update(); }
	}
}
