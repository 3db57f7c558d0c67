using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Lists the rooms on a stage's map (room property "mapName"), one per row label. A row joins its
/// room, OnClick_newRoom a new one: the stage is selected and its scene loaded, and the game
/// scene joins s1.photonRoomName (null makes a new room).
/// </summary>
public class PopupRoomList : Popup {
	public UILabel lb_title;
	public UILabel[] lb_rooms;

	Stage stage;
	List<RoomInfo> rooms;

	public void Show(Stage stage) {
		this.stage = stage;
		rooms = PhotonNetwork.GetRoomList().Where(x => (string)x.customProperties["mapName"] == stage.mapName).ToList();
		lb_title.text = stage.mapName;
		for (int i = 0; i < lb_rooms.Length; ++i) {
			lb_rooms[i].gameObject.SetActive(i < rooms.Count);
			if (i >= rooms.Count) continue;
			lb_rooms[i].text = rooms[i].name + " (" + rooms[i].playerCount + "/" + rooms[i].maxPlayers + ")";
			UIEventListener.Get(lb_rooms[i].gameObject).onClick = OnClick_room;
		}
		Show();
	}

	public void OnClick_room(GameObject row) {
		Join(rooms[System.Array.FindIndex(lb_rooms, x => x.gameObject == row)].name);
	}

	public void OnClick_newRoom() {
		Join(null);
	}

	void Join(string roomName) {
		Hide();
		stage.s1.photonRoomName = roomName;
		User.ins.selectedStage = stage;
		App.ins.LoadLevel(stage.s1.sceneName);
	}
}
