/*
 * Drives the multiplayer lobby scene: it connects to the Photon cloud on entry, sets the player's
 * name and properties once the lobby is joined, and opens the room list for a chosen stage.
 * CreateMultiGameRoom stores the stage in User.ins.selectedStage and loads its scene, where the
 * game manager builds the room from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using FullInspector;
using UnityEngine;
using Wos;
using Random = UnityEngine.Random;

namespace Wos
{
	public class MultiLobbyManager : FullInspector.BaseBehavior
	{
		public PopupRoomList popup_roomList;
		public PopupCreateRoom popup_createRoom;
		public PopupOption popup_option;

		void Start ()
		{
			if (!PhotonNetwork.connected) {
				PhotonNetwork.ConnectToBestCloudServer (App.ins.serverVersion);
				JUi.instance.Show_msg (JLang.Get ("Now connecting to game lobby...", "게임로비에 연결하는 중입니다."));
			}
		}

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape closes the last listed active popup first and leaves for the title scene
                // only when none is open.
                if (JPopup.instance.activePopups.Count > 0)
                {
                    JPopup.instance.HideCustomPopup(JPopup.instance.activePopups.Last().GetComponent<UIPanel>());
                }
                else
                {
                    App.ins.LoadLevel("wos_1_title");
                }
            }
        }

		void OnJoinedLobby ()
		{
			JUi.instance.PopMessage (JUi.MsgType.Notice, JLang.Get ("Connected successfully.", "접속 완료"), 1);
			// In the lobby the player name is the user id, and id joins that id with the current
			// server time.
			PhotonNetwork.player.name = User.ins.s.userId;
			PhotonNetwork.player.SetCustomProperties (new Hashtable(){ { "lv", User.ins.s.lv } });
			PhotonNetwork.player.SetCustomProperties (new Hashtable(){ { "id", User.ins.s.userId + PhotonNetwork.time } });
		}

		public void OnClick_option ()
		{
            popup_option.Show ();
		}

		public void OnClick_multiplayGameTileStart (Stage stage)
		{
			List<RoomInfo> roomList = PhotonNetwork.GetRoomList ().ToList ();
			List<RoomInfo> filteredRoomList = roomList.FindAll (x => (String)x.customProperties ["sceneName"] == stage.s1.sceneName).ToList ();
            popup_roomList.Show (stage);
		}

		public void CreateMultiGameRoom (Stage stage)
		{
			User.ins.selectedStage = stage;
			App.ins.LoadLevel (stage.s1.sceneName);
		}
	}
}
