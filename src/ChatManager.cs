using UnityEngine;

/// <summary>
/// Room chat: a line sent goes to everyone in the room by RPC and shows in JUi's text list.
/// </summary>
public class ChatManager : MonoBehaviour {
	public static ChatManager ins;

	void Awake() {
		ins = this;
	}

	public void SendMsg(string msg) {
		GetComponent<PhotonView>().RPC("Rpc_msg", PhotonTargets.All, msg);
	}

	[RPC]
	void Rpc_msg(string msg) {
		JUi.instance.ShowTextList(msg);
	}
}
