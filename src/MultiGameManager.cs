/*
 * Runs an online Photon match for the TDM and DM modes: it reaches a room, spawns the local unit
 * for a chosen team, counts down each round and respawns the player after a death. Start either
 * connects to the cloud itself in random-room mode, after which OnJoinedLobby starts the room
 * search, or goes straight to IEnum_creatOrJoinRoom when already in the lobby. OnJoinedRoom
 * publishes the player's properties and shows the pause popup, and Spawn then runs team setup, the
 * countdown, the IEnum_fsm round timer and network instantiation. Only the master client
 * decrements leftTime, and OnPhotonSerializeView carries it to the other clients. isPause gates
 * the death, ad and respawn path so it does not start during round breaks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using FullInspector;
using UnityEngine;
using UnityEngine.Advertisements;
using Wos;
using Random = UnityEngine.Random;

public class MultiGameManager : FullInspector.BaseBehavior<FullSerializerSerializer>
{
    /// <summary>
    /// Selects which pause popup Escape, the round end and OnJoinedRoom use: popup_tdmPause for
    /// TDM, popup_dmPause for DM.
    /// </summary>
    public enum Mode
    {
        TDM,
        DM
    }
    public Mode mode;

    /// <summary>
    /// When true, the manager connects to the US region itself and joins any open room; when false
    /// it uses the room name stored on the selected stage.
    /// </summary>
    public bool isToConnectRandomRoom;
    public bool isShowCountDown;
    public GameObject localPlayer;

    public String lobbySceneName = "CS_2_lobby";

    /// <summary>
    /// Starts paused; OnJoinedRoom clears it, IEnum_actionOnPlayerDestroyed sets it while an ad and
    /// respawn are pending, and IEnum_fsm sets it across the break between rounds.
    /// </summary>
    public bool isPause = true;
    /// <summary>
    /// Seconds left in the round. Only the master client writes it; other clients receive it
    /// through OnPhotonSerializeView.
    /// </summary>
    private float leftTime = 100f;
    public List<Transform> spawnPoints_forDM;

    private GameUiManager um;
    private float roundDuration;
    private Vector3 localPlayerInitPos;
    private Quaternion localPlayerInitRot;
    private PhotonView pView;
    /// <summary>
    /// Set on the first OnJoinedRoom so room setup and Start's connection logic run once per scene.
    /// </summary>
    private bool isStarted;
    private SpawnManager spm;
    /// <summary>
    /// Set once Spawn has published the team properties and join message for this round; IEnum_fsm
    /// clears it so the next round's Spawn publishes them again.
    /// </summary>
    private bool isLocalPlayerChooseTeam;

    protected override void Awake()
    {
        base.Awake();
        um = FindObjectOfType<GameUiManager>();
        pView = GetComponent<PhotonView>();
        spm = GetComponent<SpawnManager>();
    }

    void Start()
    {
        // Start returns once a room has been joined, so a later call does not reconnect.
        if (isStarted) return;
        Resources.UnloadUnusedAssets();

        JUi.instance.Show_msg(JLang.Get("Now connecting to the game room and Loading Ads.\nPlease understand Ads to maintain server and inprove the game.",
            "게임룸에 접속중입니다. 곧 광고가 로딩됩니다. 광고는 서버유지와 게임개선을 위해 필요하니 모쪼록 이해부탁드립니다."));
        
        if (isToConnectRandomRoom)
        {
            // Forcing one region puts every random-room player on the same regional server, since
            // Photon room lists are per region.
            PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.us);
            PhotonNetwork.ConnectToBestCloudServer(App.ins.projectName);
        }
        else
        {
            if (PhotonNetwork.insideLobby)
                StartCoroutine("IEnum_creatOrJoinRoom");
            else App.ins.LoadLevel(lobbySceneName);   //로비에 접속해 있지 않으면 로비로 가서 한번 다시 하도록 함
        }
    }

    System.Collections.IEnumerator IEnum_creatOrJoinRoom()
    {
        yield return null;

        localPlayer = GameObject.FindWithTag("Player");
        // The scene's Player-tagged object, if any, is remembered with its starting pose; Spawn
        // later slides it to the spawn point before the reference is replaced by the networked
        // unit.
        if (localPlayer)
        {
            localPlayerInitPos = localPlayer.transform.position;
            localPlayerInitRot = localPlayer.transform.rotation;
        }
        String roomName = String.Empty;

        if (isToConnectRandomRoom)
        {
            List<RoomInfo> rooms = PhotonNetwork.GetRoomList().ToList();
            print(rooms.Count + " / " + PhotonNetwork.ServerAddress);

            if (rooms.Count > 0)
            {
                // Keeps rooms with a free slot and prefers the largest capacity. Example: rooms
                // with 8/8, 3/10 and 2/6 players leave 3/10 and 2/6, and the 10-slot room is
                // joined.
                List<RoomInfo> availableRooms = rooms.FindAll(x => x.playerCount < x.maxPlayers).ToList();
                availableRooms = availableRooms.OrderByDescending(x => x.maxPlayers).ToList();
                if (availableRooms.Count > 0)
                {
                    roomName = availableRooms[0].name;
                    PhotonNetwork.JoinRoom(roomName);
                }
                else
                {
                    // With every listed room full, a new room is created and named after the
                    // current Photon server time as text.
                    roomName = PhotonNetwork.time.ToString();
                    CreateOrJoinRoom(roomName);
                }
            }
            else
            {
                roomName = PhotonNetwork.time.ToString();
                CreateOrJoinRoom(roomName);
            }
        }
        else
        {
            // The first attempt for a stage stores a time-based room name on the stage, so later
            // attempts for the same stage join that room instead of creating another.
            if (User.ins.selectedStage.s1.photonRoomName == null)
            {
                roomName = PhotonNetwork.time.ToString();
                User.ins.selectedStage.s1.photonRoomName = roomName;
            }
            else
            {
                roomName = User.ins.selectedStage.s1.photonRoomName;
            }
            CreateOrJoinRoom(roomName);
        }
        JUi.instance.PopMessage(JUi.MsgType.Notice, JLang.Get("Now connecting the game room", "게임룸에 접속중입니다."), 10);
    }

    void CreateOrJoinRoom(String roomName)
    {
        // Room properties hold the map name, the serialized stage settings, both team scores
        // starting at 0 and the round duration under the key roundDuratoin; ScoreManager reads and
        // updates the score keys.
        Hashtable ht = new Hashtable();
        ht.Add("mapName", User.ins.selectedStage.mapName);
        ht.Add("content", SerializationHelpers.SerializeToContent<Stage.S1, FullSerializerSerializer>(User.ins.selectedStage.s1));
        ht.Add("redScore", 0);
        ht.Add("blueScore", 0);
        ht.Add("roundDuratoin", User.ins.selectedStage.s1.roundDuration);

        RoomOptions roomOption = new RoomOptions();
        roomOption.customRoomProperties = ht;
        roomOption.maxPlayers = (byte)User.ins.selectedStage.s1.maxPlayers;
        roomOption.isOpen = true;
        roomOption.isVisible = true;
        // Only these four keys appear in the lobby room list; roundDuratoin is readable only
        // inside the room.
        roomOption.customRoomPropertiesForLobby = new String[] { "mapName", "content", "redScore", "blueScore" };
        TypedLobby typedLobby = new TypedLobby();

        PhotonNetwork.JoinOrCreateRoom(roomName, roomOption, typedLobby);
    }

    public void Spawn(String teamName)
    {
        // Stopping all coroutines first cancels any running spawn, movement, round timer or
        // pending respawn from this manager before the new spawn begins.
        StopAllCoroutines();
        StartCoroutine("IEnum_spawn", teamName);
    }

    System.Collections.IEnumerator IEnum_spawn(String teamName)
    {
        // Team, level and zeroed kills and deaths are published, and the join chat message sent,
        // only once per round.
        if (!isLocalPlayerChooseTeam)
        {
            isLocalPlayerChooseTeam = true;
            Hashtable hash = new Hashtable();
            hash.Add("team", teamName);
            hash.Add("lv", User.ins.s.lv);
            hash.Add("kills", 0);
            hash.Add("deaths", 0);
            PhotonNetwork.player.SetCustomProperties(hash);
            ChatManager.ins.SendMsg(J.Methods.GetColorString(teamName, "<Lv." + User.ins.s.lv + "> " + User.ins.s.userNick) + " joined " + J.Methods.GetColorString(teamName, teamName + " team."));
        }

        // Any team name other than blue uses the red spawn points. The chosen list needs at least
        // one entry, because the integer Random.Range excludes its upper bound and picks an index
        // from 0 to Count-1.
        List<Transform> spawns = teamName == "blue" ? spm.blueSpawns : spm.redSpawns;
        Transform spawnRoot = spawns[Random.Range(0, spawns.Count)];
        if (localPlayer)
        {
            // The scene player object glides toward the spawn pose while the countdown runs.
            StartCoroutine(IEnum_movePosAndRot(localPlayer.transform, spawnRoot.position, spawnRoot.rotation, 0.5f));
        }
        if (isShowCountDown)
        {
            // The countdown runs on the UI manager, and this coroutine waits for it to finish
            // before showing the controls.
            yield return um.StartCoroutine("IEnum_countDown");
        }
        um.ShowControlUi();
        um.ShowAttackUi();
        // IEnum_fsm is restarted on every spawn because Spawn stopped it above; leftTime is not
        // reset here, so the round continues from its current value.
        StartCoroutine("IEnum_fsm");
        // The networked unit replaces the scene object in localPlayer, so later Destroy calls act
        // on the networked unit.
        localPlayer = PhotonNetwork.Instantiate(User.ins.s.units[0].path, spawnRoot.position, spawnRoot.rotation, 0);
        localPlayer.GetComponent<Unit>().Init(teamName, true, false, false);
        StartCoroutine(um.IEnum_update(localPlayer.GetComponent<Unit>()));
    }

    void Update()
    {
        // Escape toggles the pause popup for the current mode; unused assets are released and a
        // garbage collection is forced only when the popup opens.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
			switch (mode) {
			case Mode.TDM:
				if (um.r.popup_tdmPause.isShown)
					um.r.popup_tdmPause.Hide ();
				else {
					Resources.UnloadUnusedAssets ();
					GC.Collect ();
					um.r.popup_tdmPause.Show ();
				}
				break;
			case Mode.DM:
				if (um.r.popup_dmPause.isShown)
					um.r.popup_dmPause.Hide ();
				else {
					Resources.UnloadUnusedAssets ();
					GC.Collect ();
					um.r.popup_dmPause.Show ();
				}
				break;
			default:
				break;
			}
        }
    }

    System.Collections.IEnumerator IEnum_fsm()
    {
        // Ticks every half second until leftTime drops below zero; starting from 100 the master
        // subtracts 0.5 per tick and leaves after 201 ticks. Non-master clients never decrement
        // and leave only once the synced value goes negative.
        while (leftTime >= 0)
        {
            if (PhotonNetwork.isMasterClient)
            {
                leftTime -= 0.5f;
            }
            um.r.lb_leftTime.text = J.Methods.GetMinuteAndSecond(leftTime);
            yield return new WaitForSeconds(0.5f);
        }
        // Pausing first blocks new death handling and stops a pending one, so no ad or respawn
        // overlaps the break.
        isPause = true;
        StopCoroutine("IEnum_actionOnPlayerDestroyed");
        JUi.instance.PopMessage(JUi.MsgType.Notice, JLang.Get("Round End", "라운드 종료"), 2);
        if (localPlayer) PhotonNetwork.Destroy(localPlayer);
        (mode == Mode.DM ? um.r.popup_dmPause : um.r.popup_tdmPause).Show();
        yield return new WaitForSeconds(2);
        JUi.instance.PopMessage(JUi.MsgType.Notice, JLang.Get("Next round will be started soon.", "곧 다음 라운드가 시작됩니다."), 2);
        yield return new WaitForSeconds(5);
        JUi.instance.PopMessage(JUi.MsgType.Notice, JLang.Get("New round started.", "새로운 라운드 시작"), 2);
        
        if (PhotonNetwork.isMasterClient)
        {
            // Only the master resets the round length; the others get it through serialization.
            leftTime = User.ins.selectedStage.s1.roundDuration;
        }
        isPause = false;
        // Clearing the flag and the team makes the next Spawn republish team and stats, so the
        // player picks a team again.
        isLocalPlayerChooseTeam = false;
        PhotonNetwork.player.SetCustomProperties(new Hashtable() { { "team", null } });
    }

    System.Collections.IEnumerator IEnum_movePosAndRot(Transform obj, Vector3 targetPos, Quaternion targetRot, float speedFactor)
    {
        float t = 0;
        while (t < 1)
        {
            // t grows by fixedDeltaTime times speedFactor each physics step; with a 0.02 s step
            // and factor 0.5, t reaches 1 after 100 steps, about 2 seconds. Because each Lerp
            // starts from the current pose, most of the gap closes well before then.
            t += Time.fixedDeltaTime * speedFactor;
            obj.position = Vector3.Lerp(obj.position, targetPos, t);
            obj.rotation = Quaternion.Lerp(obj.rotation, targetRot, t);
            yield return new WaitForFixedUpdate();
        }
    }

    public void ActionOnPlayerDestroyed(PhotonPlayer attacker)
    {
        StartCoroutine("IEnum_actionOnPlayerDestroyed", attacker);
    }

    System.Collections.IEnumerator IEnum_actionOnPlayerDestroyed(PhotonPlayer attacker)
    {
        // Deaths while paused are ignored, so a death during the round break or while an earlier
        // respawn is pending does not start another ad.
        if (!isPause)
        {
            yield return new WaitForSeconds(5);
            isPause = true;
            // After the 5-second wait an ad plays without pausing the game, and its callback,
            // whatever the result, destroys the dead unit and starts the respawn sequence.
            ShowOptions so = new ShowOptions();
            so.pause = false;
            so.resultCallback = new Action<ShowResult>((result) =>
                {
                    PhotonNetwork.Destroy(localPlayer);
                    StartCoroutine("IEnum_spawnLocalPlayer");
                });
            Advertisement.Show(null, so);
        }
    }

    /// <summary>
    /// Respawn reuses the team stored in the player's custom properties and reopens the TDM pause
    /// popup for the 5-second wait.
    /// </summary>
    System.Collections.IEnumerator IEnum_spawnLocalPlayer()
    {
        um.r.popup_tdmPause.Show();
        JUi.instance.PopMessage(JUi.MsgType.Notice, JLang.Get("Prepare Respawn", "잠시후 리스폰 됩니다."), 2);
        yield return new WaitForSeconds(5);
        JUi.instance.PopMessage(JUi.MsgType.Notice, JLang.Get("Respawn", "리스폰"), 2);
        um.r.popup_tdmPause.Hide();
        Spawn((String)PhotonNetwork.player.customProperties["team"]);
        isPause = false;
    }

    void OnJoinedLobby()
    {
        // Only in random-room mode does this manager open the connection itself, so only then does
        // joining the lobby start the room search.
        if (isToConnectRandomRoom)
        {
            print(PlayerPrefs.GetString("PUNCloudBestRegion"));
            StartCoroutine("IEnum_creatOrJoinRoom");
        }
    }

    void OnJoinedRoom()
    {
        // Disabled managers ignore the callback, and isStarted turns any join after the first into
        // a no-op.
        if (!enabled) return;

        if (isStarted) return;
        isStarted = true;
        isPause = false;
        JUi.instance.Hide_msg();
        // The master client seeds leftTime from the stage's round duration; the others wait for
        // the synced value.
        if (PhotonNetwork.isMasterClient)
        {
            leftTime = User.ins.selectedStage.s1.roundDuration;
        }
        ChatManager.ins.SendMsg(J.Methods.GetColorString(Color.green, "<Lv." + User.ins.s.lv + "> " + PhotonNetwork.player.name) + " entered this room.");

        switch (mode) {
		case Mode.TDM:
			um.r.popup_tdmPause.Show ();
			break;
		case Mode.DM :
			um.r.popup_dmPause.Show ();
			break;
		default:

			break;
		}

        String content = SerializationHelpers.SerializeToContent<Unit.S, FullSerializerSerializer>(User.ins.s.units[0]);
        PhotonNetwork.player.SetCustomProperties(new Hashtable() { { "unitData", content } });
        PhotonNetwork.player.SetCustomProperties(new Hashtable() { { "clanName", User.ins.s.clanName } });
        // id joins the user id with the current server time as text, so it differs on each room
        // entry.
        PhotonNetwork.player.SetCustomProperties(new Hashtable() { { "id", User.ins.s.userId + PhotonNetwork.time } });
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer remotePlayer)
    {
        // A player who never picked a team has no team property, so the leave message is shown in
        // green instead of a team color.
        String teamName = (String)remotePlayer.customProperties["team"];
        // A player who left before publishing lv (it goes with the team) shows as Lv.0.
        int lv = remotePlayer.customProperties["lv"] as int? ?? 0;
        if (teamName == null || teamName == String.Empty)
        {
            JUi.instance.ShowTextList(J.Methods.GetColorString(Color.green, "<Lv." + lv + "> " + remotePlayer.name) + " left this room.");
        }
        else
        {
            JUi.instance.ShowTextList(J.Methods.GetColorString(teamName, "<Lv." + lv + "> " + remotePlayer.name) + " left this room.");
        }
    }

    void OnLeftRoom()
    {
        if (!enabled) return;
        // Team, kills and deaths are reset so the player's properties start fresh in the next
        // room.
        PhotonNetwork.player.SetCustomProperties(new Hashtable() { { "team", null }, { "kills", 0 }, { "deaths", 0 } });
        if (localPlayer)
        {
            PhotonNetwork.Destroy(localPlayer);
        }
    }

    void OnDisconnectedFromPhoton()
    {
        if (!enabled) return;
        // A disconnect while an interstitial ad is open or after a banner click is ignored, so
        // leaving the app for an ad does not send the player back to the lobby.
        if (JSceneManager.instance.isInterstisialAdsOpen) return;
        if (JSceneManager.instance.isBannerClicked) return;
        if (localPlayer) PhotonNetwork.Destroy(localPlayer);
        JUi.instance.Show_msg(JLang.Get("Server disconnected.", "서버와의 연결이 종료되었습니다."));
        App.ins.LoadLevel(lobbySceneName);
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // When PUN serializes this component's view, the sending side writes leftTime and
        // receiving clients replace their copy, which keeps non-master timers in step.
        stream.Serialize(ref leftTime);
    }
}
