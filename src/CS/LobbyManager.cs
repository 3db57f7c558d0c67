/*
 * Drives the lobby screen: a coroutine keeps the Photon connection up and shows the server player
 * count. Button handlers open a map-select popup through JPopup for offline or networked modes.
 * For networked play, pressing the multiplayer button before the lobby is joined sets a flag, and
 * the OnJoinedLobby callback later consumes it to open the popup. Every choice in the popup writes
 * the mode into the Stage, stores it on User.ins.selectedStage, and then either loads its scene or
 * hands the stage to the room-list popup.
 */
using FullInspector;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS
{
    public class LobbyManager : BaseBehavior<FullSerializerSerializer>
    {
        public UILabel lb_playersInServer;
        public string titleSceneName;
        /// <summary>
        /// Each entry becomes one popup item; for networked modes its mapName is matched against
        /// each room's "mapName" custom property.
        /// </summary>
        public List<Stage> stages;
        public PopupRoomList popup_roomList;
        public PopupCreateRoom popup_createRoom;

        /// <summary>
        /// Set when multiplayer is pressed while connected but not yet in the lobby; OnJoinedLobby
        /// clears it and opens the map popup.
        /// </summary>
        bool isOnClickMultiPlayGame;

        #region event
        /// <summary>
        /// Runs for the component's lifetime, checking once per second; while disconnected, the
        /// connect call is issued again on each pass that finds the internet reachable.
        /// </summary>
        IEnumerator Start()
        {
            while (true)
            {
                if (PhotonNetwork.connected == true)
                {
                    lb_playersInServer.text = PhotonNetwork.countOfPlayers + JLang.Get(" Players", " 플레이어");
                }
                else
                {
                    if (Application.internetReachability != NetworkReachability.NotReachable)
                    {
                        // The AppID must be chosen before connecting, because it selects which
                        // Photon application the client joins.
                        PhotonNetwork.PhotonServerSettings.AppID = App.ins.isTestMode ?
                            App.ins.testServerAppId
                            : App.ins.mainServerAppId;
                        // Forces the US region rather than a ping-chosen one.
                        PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.us);
                        // The argument is PUN's game version string, so only clients passing the
                        // same value meet in the same lobby.
                        PhotonNetwork.ConnectToBestCloudServer(App.ins.projectName);
                        JUi.instance.Show_msg(JLang.Get("Now Connecting Server", "서버에 연결하고 있습니다."));
                    }
                    // Shown even right after a connect call; the label changes only when a later
                    // pass finds the client connected.
                    lb_playersInServer.text = JLang.Get("Not Connected", "연결안됨");
                }
                yield return new WaitForSeconds(1);
            }
        }

        void Update()
        {
            // GetKey is true on every frame the key is held, so LoadLevel can be called on several
            // consecutive frames.
            if (Input.GetKey(KeyCode.Escape) == true)
            {
                App.ins.LoadLevel(titleSceneName);
            }
        }
        #endregion

        #region button
        public void OnClick_vsCom()
        {
            StartCoroutine(ShowMapSelectPopup(Stage.Mode.SingleWave));
        }

        public void OnClick_singleCoop()
        {
            StartCoroutine(ShowMapSelectPopup(Stage.Mode.SingleCoop));
        }

        IEnumerator ShowMapSelectPopup(Stage.Mode mode)
        {
            if (mode == Stage.Mode.DM || mode == Stage.Mode.TDM)
            {
                // Waits one frame before reading the room list.
                yield return null;
                
                // PUN fills this list from lobby updates, so the counts reflect the last list
                // received.
                List<RoomInfo> allRooms = PhotonNetwork.GetRoomList().ToList();

                string[] itemNames = new string[stages.Count];
                object[][] itemVals = new object[stages.Count][];
                System.Action<object[]>[] actions = new System.Action<object[]>[stages.Count];
                for (int i = 0; i < stages.Count; ++i)
                {
                    // FindAll runs immediately, so reading stages[i] here sees the current loop
                    // index.
                    List<RoomInfo> rooms = allRooms.FindAll(x => (string)x.customProperties["mapName"] == stages[i].mapName);

                    // Example: two rooms on this map holding 3 and 2 players give a label ending
                    // in "(5 players)".
                    int playerCount = rooms.Sum(x => x.playerCount);

                    itemNames[i] = stages[i].mapName + J.Methods.GetColorString(Color.grey, " (" + playerCount + JLang.Get(" players)", " 플레이어)"));
                    itemVals[i] = new object[1];
                    itemVals[i][0] = stages[i];
                    // The action takes its stage from objs, not from stages[i]: a C# for-loop
                    // variable is shared by every closure, so at click time i would equal
                    // stages.Count.
                    actions[i] = objs =>
                    {
                        Stage stage = (Stage)objs[0];

                        // The mode is written into the Stage object itself, so it travels with
                        // User.ins.selectedStage into the loaded scene.
                        stage.s1.mode = mode;
                        User.ins.selectedStage = stage;
                        
                        if (mode == Stage.Mode.DM || mode == Stage.Mode.TDM)
                        {
                            popup_roomList.Show(stage);
                        }
                        else
                        {
                            App.ins.LoadLevel(stage.s1.sceneName);
                        }
                    };
                }
                JPopup.instance.ShowPopupList(JLang.Get("Select Map", "맵을 선택하세요"), itemNames, itemVals, actions);
            }
            else
            {
                // Offline modes skip the room query and load the stage scene directly.
                string[] itemNames = new string[stages.Count];
                object[][] itemVals = new object[stages.Count][];
                System.Action<object[]>[] actions = new System.Action<object[]>[stages.Count];
                for (int i = 0; i < stages.Count; ++i)
                {
                    itemNames[i] = stages[i].mapName;
                    itemVals[i] = new object[1];
                    itemVals[i][0] = stages[i];
                    actions[i] = objs =>
                    {
                        Stage stage = (Stage)objs[0];

                        stage.s1.mode = mode;
                        User.ins.selectedStage = stage;

                        App.ins.LoadLevel(stage.s1.sceneName);
                    };
                }
                JPopup.instance.ShowPopupList(JLang.Get("Select Map", "맵을 선택하세요"), itemNames, itemVals, actions);
            }
        }

        public void OnClick_multiPlayGame()
        {
            // Does nothing while disconnected; Start keeps retrying the connection.
            if (PhotonNetwork.connected == false)
                return;

            if (PhotonNetwork.insideLobby == false)
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    string text = JLang.Get("Please connect internet for multiplay", "멀티플레이 게임을 하기위해 인터넷을 연결해주세요.^^");
                    JPopup.instance.ShowPopupOk(JLang.Get("No Internet Conneciton", "인터넷이 연결안됐군요."), text, () => { });
                    return;
                }

                // A build older than the version published online cannot enter multiplayer;
                // confirming the popup opens the store page.
                if (App.ins.version < OnlineAppDataManager.ins.uploadedAppVersion)
                {
                    string text = JLang.Get("Please update this App for multiplay", "멀티플레이 게임을 하기위해 최신버전으로 업데이트 해주세요.^^");
                    JPopup.instance.ShowPopupOk(JLang.Get("New Update available", "업데이트 가능"), text, () =>
                    {
                        Application.OpenURL(App.ins.url_market);
                    });
                    return;
                }

                // The popup is deferred until PUN reports that the lobby has been joined.
                isOnClickMultiPlayGame = true;
            }
            else
            {
                // Already in the lobby, so the room list is available and the popup opens at once.
                StartCoroutine(ShowMapSelectPopup(Stage.Mode.TDM));
            }
        }
        #endregion


        /// <summary>
        /// PUN calls this by name once the lobby is joined; the nickname is set before the user can
        /// create or join a room.
        /// </summary>
        void OnJoinedLobby()
        {
            PhotonNetwork.player.name = User.ins.s.userNick;
            JUi.instance.Hide_msg();

            if(isOnClickMultiPlayGame == true)
            {
                // Cleared before the popup opens, so a later lobby join does not reopen it
                // unasked.
                isOnClickMultiPlayGame = false;
                StartCoroutine(ShowMapSelectPopup(Stage.Mode.TDM));
            }
        }

        /// <summary>
        /// Only loads the scene; the stage's mode and selection are set earlier by the popup
        /// action.
        /// </summary>
        public void StartMultiGame(Stage stage)
        {
            App.ins.LoadLevel(stage.s1.sceneName);
        }
    }
}
