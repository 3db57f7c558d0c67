/*
 * Runs a single-player stage through Photon offline mode, so the same room, property and
 * PhotonNetwork.Instantiate calls used online also work without a server. Start disconnects any
 * live session and then creates an offline room. OnJoinedRoom puts the player on team blue and
 * starts IEnum_start, which spawns the unit, records the gold baseline, shows the controls and
 * starts the timer, spawn and wave coroutines. When the time limit runs out, the result popup
 * reports the gold earned since the start. Escape freezes time and audio and offers to quit, which
 * shows an ad and returns to the lobby.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FullInspector;
using UnityEngine;
using Wos;
using Random = UnityEngine.Random;
using ExitGames.Client.Photon;
using UnityEngine.Advertisements;

public class SingleGameManager : FullInspector.BaseBehavior
{
	public bool isTestMode;
    public GameObject localPlayer;
    
    public String lobbySceneName = "CS_2_lobby";

    private GameUiManager um;
    private J.EventManager em;
    private int userGoldAtGameStart;
    /// <summary>
    /// Only Escape toggles this; it tracks whether time and audio are frozen.
    /// </summary>
    private bool isPause;
    private bool isStarted;
    private SpawnManager spm;

    protected override void Awake()
    {
        base.Awake();
        um = FindObjectOfType<GameUiManager>();
        em = FindObjectOfType<J.EventManager>();
        spm = GetComponent<SpawnManager>();
    }

    void Start()
    {
        if (!enabled)
        {
            Destroy(this);
        }

		// Start can run again from OnDisconnectedFromPhoton; once a room has been joined it does
		// nothing.
		if (isStarted)return;

        Resources.UnloadUnusedAssets ();

        // A live connection is closed first. OnDisconnectedFromPhoton then runs Start again, which
        // switches to offline mode and creates the room.
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }
        else
        {
            PhotonNetwork.offlineMode = true;
            // Room properties match the multiplayer room, so code that reads mapName, content or
            // the score keys works the same offline.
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
            roomOption.customRoomPropertiesForLobby = new String[] { "mapName", "content", "redScore", "blueScore" };
            TypedLobby typedLobby = new TypedLobby();

            // Every offline session uses this same fixed room name.
            PhotonNetwork.JoinOrCreateRoom ("offLineRoom", roomOption, typedLobby);
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // A second Escape restores time and audio and hides the popup; the first one freezes
            // both and asks whether to quit.
            if (isPause)
            {
                isPause = false;
                AudioListener.pause = false;
                Time.timeScale = 1;
                JPopup.instance.HidePopupYesNo();
            }
            else
            {
                isPause = true;
                AudioListener.pause = true;   //즉 sfx를 끔
                Resources.UnloadUnusedAssets();
                GC.Collect();
                Time.timeScale = 0;
                JPopup.instance.ShowPopupYesNo(JLang.Get("Quit","종료"), JLang.Get("Are you sure to quit?","정말로 종료하시겠습니까?"), new System.Action(() =>
                    {
                        // Quitting restores time and audio, leaves offline mode and clears the
                        // team before the ad; the lobby then loads from the ad callback whatever
                        // its result.
                        Time.timeScale = 1;
                        AudioListener.pause = false;
                        PhotonNetwork.offlineMode = false;
                        PhotonNetwork.player.SetCustomProperties(new Hashtable() { { "team", null } });
                        ShowOptions so = new ShowOptions();
                        so.pause = true;
                        so.resultCallback = new Action<ShowResult>((result) =>
                            {
                                App.ins.LoadLevel(lobbySceneName);
                            });
                        Advertisement.Show(null, so);
                    }), new System.Action(() =>
                    {
                        isPause = false;
                        AudioListener.pause = false;
                        Time.timeScale = 1;
                    }));
            }
        }
    }

    void OnDisconnectedFromPhoton()
    {
        if (!enabled) return;
        Start();
    }

    void OnJoinedRoom()
    {
		if (isStarted)return;
		isStarted = true;

        // Offline, the player's nickname is used as its name, and the team is fixed to blue.
        PhotonNetwork.player.name = User.ins.s.userNick;
        PhotonNetwork.player.SetCustomProperties(new Hashtable() { { "team", "blue" } });
        PhotonNetwork.player.SetCustomProperties(new Hashtable() { { "lv", User.ins.s.lv } });
        String content = SerializationHelpers.SerializeToContent<Unit.S, FullSerializerSerializer>(User.ins.s.units[0]);
        PhotonNetwork.player.SetCustomProperties(new Hashtable() { { "unitData", content } });
        StartCoroutine("IEnum_start");
    }

    System.Collections.IEnumerator IEnum_spawnLocalPlayer()
    {
        // Spawning happens only inside the offline room, and test mode skips the countdown.
        if (PhotonNetwork.inRoom)
        {
			if (!isTestMode) {
				yield return um.StartCoroutine ("IEnum_countDown");
			}
			Transform startingPoint = spm.blueSpawns[Random.Range(0, spm.blueSpawns.Count)];
            localPlayer = PhotonNetwork.Instantiate(User.ins.s.units[0].path, startingPoint.position, startingPoint.rotation, 0);
			localPlayer.transform.position = startingPoint.position;
			localPlayer.transform.rotation = startingPoint.rotation;
            localPlayer.GetComponent<Unit>().Init("blue", true, false, false);
			StartCoroutine (um.IEnum_update (localPlayer.GetComponent<Unit> ()));
        }
    }

    System.Collections.IEnumerator IEnum_start()
    {
        // Waiting for the spawn to finish means the gold baseline, UI and spawners start only once
        // the unit exists.
        yield return StartCoroutine("IEnum_spawnLocalPlayer");
        yield return null;
        // The baseline lets the result popup report gold earned this session, e.g. 1500 now minus
        // 1200 at start gives 300.
        userGoldAtGameStart = User.ins.s.gold;
		um.ShowControlUi ();
		um.ShowAttackUi ();
        if(em) em.StartMonitorEvent();
        StartCoroutine("IEnum_checkLeftTime");
        WaveManager wm = GetComponent<WaveManager>();
        // SpawnManager and WaveManager are optional; each coroutine starts only when its component
        // is on this object.
        if (spm)
        {
            StartCoroutine(spm.IEnum_doSpawn());
        }
        if (wm)
        {
            StartCoroutine(wm.IEnum_startWave());
        }
    }

    System.Collections.IEnumerator IEnum_checkLeftTime()
    {
        yield return null;
        // The timer lives only in this coroutine; a 60-second limit counts 120 half-second ticks
        // and ends when leftTime reaches 0.
        float leftTime = User.ins.selectedStage.timeLimit;
        while (leftTime > 0)
        {
            um.r.lb_leftTime.text = J.Methods.GetMinuteAndSecond(leftTime);
            yield return new WaitForSeconds(0.5f);
            leftTime -= 0.5f;
        }
        JPopup.instance.ShowGameResult(3, JPopup.GameResultType.TimeOver, User.ins.s.gold - userGoldAtGameStart, 0, lobbySceneName);
    }

    public void ActionOnPlayerDestroyed()
    {
        StartCoroutine("IEnum_actionOnPlayerDestroyed");
    }

    System.Collections.IEnumerator IEnum_actionOnPlayerDestroyed()
    {
        // After a 5-second delay an ad plays without pausing the game, and its callback, whatever
        // the result, destroys the dead unit and spawns a new one on the blue side.
        yield return new WaitForSeconds(5);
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
