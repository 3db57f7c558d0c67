/*
 * Shows details for the selected lobby tile in a sliding panel. UpdatePanel restarts a coroutine
 * that slides the panel out, fills in the labels and buttons for the tile's category, slides it
 * back in, and then mirrors the tile's trial countdown. The button handlers start a stage, ask the
 * manager to move, or spend gold on upgrades, and each upgrade saves all tiles.
 */
using UnityEngine;
using System.Collections;
using FullInspector;
using System.Collections.Generic;
using J;

namespace Wos {
	public class TileInfoPanel : BaseBehavior<FullSerializerSerializer> {

		[System.Serializable]
		public class Panel {
			public Transform root;
			public UILabel lb_tileName;
			public UILabel lb_description;
			public UILabel lb_leftTimeForNextTrial;
			public UILabel lb_missionTimeLimit;
			public UILabel lb_trialInterval;
			public GameObject btn_upgradeMissionTimeLimit;
			public GameObject btn_upgradeTrialInteval;
			public GameObject btn_enter;
			public GameObject btn_move;
			public UILabel lb_actionPoint;
			public UILabel lb_upCostMissionTimeLimit;
			public UILabel lb_upCostTrialInterval;

			public GameObject root_missionTimeLimt;
			public GameObject root_trialInterval;

		}

		public Panel panel;

		#region vars
		SingleLobbyManager manager;
		PathFinder pathFinder;
		Tile selectedTile;
		#endregion

		void Start() {
			// The SingleLobbyManager must sit on the same GameObject. The upgrade buttons are
			// optional, and only those that are present get a handler.
			manager = GetComponent<SingleLobbyManager>();
			pathFinder = FindObjectOfType<PathFinder>();

			//event Handle
			UIEventListener.Get(panel.btn_enter).onClick += OnClick_enter;
			UIEventListener.Get(panel.btn_move).onClick += OnClick_move;
			if(panel.btn_upgradeTrialInteval)
				UIEventListener.Get(panel.btn_upgradeTrialInteval).onClick += OnClick_upgradeTrialInterval;
			if(panel.btn_upgradeMissionTimeLimit)
				UIEventListener.Get(panel.btn_upgradeMissionTimeLimit).onClick += OnClick_upgradeMissionTimeLimit;


		}

		public void UpdatePanel(Tile tile) {
			this.selectedTile = tile;
			// Restarting the coroutine stops the countdown loop of the tile selected before.
			StopCoroutine("IEnum_updatePanel");

			StartCoroutine("IEnum_updatePanel");
		}

		private IEnumerator IEnum_updatePanel() {
			// While the player moves or the tile is unbought, the panel only slides to local x 835
			// and its contents stay as they are.
			if(manager.isPlayerMoving || !selectedTile.stage.s.isPurchased) {
				LeanTween.moveLocalX(panel.root.gameObject, 835, 0.5f).setEase(LeanTweenType.easeOutQuint);

				yield break;
			} else {

				// Enter is offered only when the selected tile is the manager's start tile.
				bool isArrivedDestiny = (selectedTile == manager.startTile);

				LeanTween.moveLocalX(panel.root.gameObject, 835, 0.5f).setEase(LeanTweenType.easeOutQuint);
				// This waits for the 0.5 s slide-out before the labels change.
				yield return new WaitForSeconds(0.5f);


				panel.lb_tileName.text = JLang.Get(selectedTile.tileNames);
				panel.lb_description.text = JLang.Get(selectedTile.description);

				if(selectedTile.isWalkable) {
					panel.root_missionTimeLimt.SetActive(true);
					panel.root_trialInterval.SetActive(true);

					// UnderConstruction matches no case here, so both sections stay visible as set
					// above.
					switch(selectedTile.category) {
						case Tile.Category.Default: {
							panel.root_missionTimeLimt.SetActive(true);
							panel.root_trialInterval.SetActive(true);
						}
						break;

						case Tile.Category.MultiPlayGame: {
							panel.root_missionTimeLimt.SetActive(false);
							panel.root_trialInterval.SetActive(true);
						}
						break;

						case Tile.Category.Shop: {
							panel.root_missionTimeLimt.SetActive(false);
							panel.root_trialInterval.SetActive(false);
						}
						break;
					}


					LeanTween.moveLocalX(panel.root.gameObject, 443, 0.5f).setEase(LeanTweenType.easeOutQuint);
					panel.btn_enter.SetActive(isArrivedDestiny);
					panel.btn_move.SetActive(!isArrivedDestiny && pathFinder.finalPath.Count > 0);
					// The path includes its starting node, so 4 nodes give 3 action points; an
					// empty path shows -1.
					panel.lb_actionPoint.text = (pathFinder.finalPath.Count - 1).ToString();


					if(panel.lb_missionTimeLimit) {
						panel.lb_missionTimeLimit.text = Methods.GetMinuteAndSecond(selectedTile.stage.timeLimit);
					}
					if(panel.lb_upCostMissionTimeLimit) {
						panel.lb_upCostMissionTimeLimit.text = selectedTile.stage.upCost_missionTimeLimt.ToString();
					}
					if(panel.lb_upCostTrialInterval) {
						panel.lb_upCostTrialInterval.text = selectedTile.stage.upCost_trialInterval.ToString();
					}

					if(panel.lb_trialInterval) {
						panel.lb_trialInterval.text = Methods.GetMinuteAndSecond(selectedTile.stage.trialInterval);
					}

					yield return null;
					// The label refreshes every 0.3 s from the value the tile updates once a
					// second, and ends with a zero display.
					while(panel.lb_leftTimeForNextTrial && selectedTile.leftTimeForTrial > 0) {
						panel.lb_leftTimeForNextTrial.text = Methods.GetMinuteAndSecond(selectedTile.leftTimeForTrial);
						yield return new WaitForSeconds(0.3f);
					}
					if(panel.lb_leftTimeForNextTrial) {
						panel.lb_leftTimeForNextTrial.text = "00 : 00";
					}



				} else {
					panel.root_missionTimeLimt.SetActive(false);
					panel.root_trialInterval.SetActive(false);

					panel.btn_enter.SetActive(false);
					panel.btn_move.SetActive(false);

				}

			}

		}


		#region Event Handling Methods.
		private void OnClick_move(GameObject go) {
			manager.OnClick_btnMove(null);
		}
		private void OnClick_enter(GameObject go) {
			// Stamping lastPlayTime and calling Init restarts the tile's countdown before saving
			// and invoking the start event with the stage.
			selectedTile.stage.s.lastPlayTime = Methods.now;
			selectedTile.Init();
			manager.SaveAllTiles();
			selectedTile.action_onClickStart.Invoke(selectedTile.stage);
		}

		private void OnClick_upgradeMissionTimeLimit(GameObject go) {
			// The cost is passed as a negative amount, and the label update and save run only
			// inside the callback given to ChangeGold.
			User.ins.ChangeGold(-selectedTile.stage.upCost_missionTimeLimt, () => {

				panel.lb_missionTimeLimit.text = Methods.GetMinuteAndSecond(selectedTile.stage.Invest_missionTimeLimit());

				manager.SaveAllTiles();

			});


		}
		private void OnClick_upgradeTrialInterval(GameObject go) {

			User.ins.ChangeGold(-selectedTile.stage.upCost_trialInterval, () => {

				panel.lb_trialInterval.text = Methods.GetMinuteAndSecond(selectedTile.stage.Invest_trialInterval());
				manager.SaveAllTiles();
			});
		}
		#endregion




	}
}
