/*
 * Represents one lobby map tile: its category, purchase and walkable state, and how it looks.
 * Start subscribes to the manager's tile selection, waits one frame and calls Init. Init works out
 * whether the tile can be bought from its cross-adjacent tiles, picks its material and cost icons,
 * and starts the trial countdown. Purchase and saved-data loading call Init again. The countdown
 * writes leftTimeForTrial, which the info panel reads. In the editor, OnDrawGizmosSelected
 * previews the same look.
 */
using UnityEngine;
using System.Collections;
using FullInspector;
using System.Collections.Generic;
using J;
using UnityEngine.Events;

namespace Wos {
	public class Tile : BaseBehavior<FullSerializerSerializer> {

		//object properties
		public enum Category {
			UnderConstruction,
			Default,
			Shop,
			MultiPlayGame
		}
		/// <summary>
		/// Tiles of category UnderConstruction always get canPurchase set to false in Init.
		/// </summary>
		public Category category = Category.UnderConstruction;
		public bool isWalkable = true;
		public bool canPurchase = true;

		#region References
		public Texture2D icon;
		public List<JLangData> tileNames;
		public List<JLangData> description;
		public UnityEvent<Stage> action_onClickStart;
		public Stage stage;

		//materials, gameObjects, textMeshes & others....
		[System.Serializable]
		public class R{

			//materials
			public Material mat_selected;
			public Material mat_deselected;
			public Material mat_forUnwalkable;
			public Material mat_forCanPurchased;
			public Material mat_forCanNotPurchsed;
			public Material mat_forEnemyTerritory;
			public Material mat_underConstruction;

			//gameObjects
			public GameObject icon_gold;
			public GameObject icon_cash;
			public GameObject icon_main;

			//textMeshs
			public TextMesh text_costGold;
			public TextMesh text_costCash;
			public TextMesh text_main;
			public TextMesh text_leftTime;

			//others...

			public Transform leftTimeSlideBar;
			public Color color_mainIcon;

		}
		public R r;
		#endregion

		#region vars
		[HideInInspector]
		public float leftTimeForTrial;
		[HideInInspector]
		public JNode node;
		private SingleLobbyManager manager;
		private Material tempMat_icon;
		#endregion

		private IEnumerator Start() {
			manager = FindObjectOfType<SingleLobbyManager>();
			node = GetComponent<JNode>();
			manager.onTileSelected += OnAnyTileSelected;

			r.leftTimeSlideBar.parent.gameObject.SetActive(false);
			r.text_leftTime.gameObject.SetActive(false);


			// Init waits one frame after Start, so that neighbouring tiles have their components
			// ready before canPurchase is read from them.
			yield return null;

			Init();


		}


		public string GetDataToBeSaved() {
			// Saved format is "<tileCordinate>/<stage save data>".
			return node.tileCordinate + "/" + stage.GetSaveData();
		}

		public void SetDataFromSaved(string data) {
			// The coroutine is started by name; it restores the stage, waits a frame, then calls
			// Init.
			StartCoroutine("IEnum_setDataFromSaved", data);
		}

		private IEnumerator IEnum_setDataFromSaved(string data) {

			stage.InitFromSavedData(data);

			yield return null;

			Init();
		}


		public void Purchase() {
			stage.s.isPurchased = true;

			Init();
			// Cross-adjacent tiles are re-initialised because whether they can be bought depends
			// on this tile being purchased.
			foreach(var item in node.adjacents_cross) {
				item.GetComponent<Tile>().Init();
			}



		}



		private IEnumerator IEnum_checkLeftTimeForNextTrial() {

			r.leftTimeSlideBar.parent.gameObject.SetActive(true);
			r.text_leftTime.gameObject.SetActive(true);

			while(true) {
				// For example, with trialInterval 600 and a last play 150 s ago, 450 s are left
				// and the bar's x scale becomes 0.75.
				leftTimeForTrial = Mathf.Max(0, (stage.s.lastPlayTime + stage.trialInterval - J.Methods.now));
				r.leftTimeSlideBar.localScale = new Vector3(leftTimeForTrial / stage.trialInterval, 1, 1);
				r.text_leftTime.text = J.Methods.GetMinuteAndSecond(leftTimeForTrial);
				// The loop updates once per second and hides the bar and label once the time
				// reaches 0.
				if(leftTimeForTrial <= 0) break;
				else {
					yield return new WaitForSeconds(1);
				}

			}

			r.leftTimeSlideBar.parent.gameObject.SetActive(false);
			r.text_leftTime.gameObject.SetActive(false);

		}

		#region Event Handling Methods.
		private void OnAnyTileSelected(Tile selectedTile) {
			// Only Default tiles change material on selection; tiles that can't be bought return
			// without changes.
			switch(category) {
				case Category.UnderConstruction: break;

				case Category.Default:
					if(!canPurchase) return;

					if(stage.s.isPurchased) {
						if(selectedTile == this) {
							renderer.material = r.mat_selected;
						} else {
							renderer.material = isWalkable ? r.mat_deselected : r.mat_forUnwalkable;
						}
					} else {

						if(selectedTile == this) {
							renderer.material = r.mat_selected;
						} else {
							renderer.material = (canPurchase) ? r.mat_forCanPurchased : r.mat_forCanNotPurchsed;
						}
					}



					break;

				default: break;
			}
		}


		#endregion


		#region Methods
		public void Init() {
			// All icons are hidden first, so only the ones the current state needs are shown
			// again.
			if(r.icon_main) r.icon_main.SetActive(false);
			if(r.icon_gold) r.icon_gold.SetActive(false);
			if(r.icon_cash) r.icon_cash.SetActive(false);


			switch(category) {
				case Category.UnderConstruction:
					canPurchase = false;
					renderer.material = r.mat_underConstruction;
					break;
				default:

					if(stage.s.isPurchased) {
						if(isWalkable) {
							GetComponent<JNode>().isWalkable = true;
							renderer.material = r.mat_deselected;
						} else {
							GetComponent<JNode>().isWalkable = false;
							renderer.material = r.mat_forUnwalkable;
						}

						if(icon) {
							if(r.icon_main) r.icon_main.SetActive(true);
							r.icon_main.GetComponent<Renderer>().material.mainTexture = this.icon;
							r.icon_main.GetComponent<Renderer>().material.color = r.color_mainIcon;
						}
						r.text_main.text = JLang.Get(tileNames);
						// The size moves from 0.4 toward 1 as names get shorter: a name of 10
						// characters gives t 0.5 and a size of 0.7; names of 5 or fewer characters
						// get 1.
						r.text_main.characterSize = Mathf.Lerp(0.4f, 1, 5f / JLang.Get(tileNames).Length);
					} else {
						// An unbought tile can be bought only if at least one cross-adjacent tile
						// is both purchased and walkable.
						canPurchase = (node.adjacents_cross.Find(x => x.GetComponent<Tile>().stage.s.isPurchased && x.GetComponent<Tile>().isWalkable) == null) ? false : true;


						if(canPurchase) {
							renderer.material = r.mat_forCanPurchased;
							if(r.icon_gold && stage.openPrice_gold > 0) {
								r.text_costGold.text = stage.openPrice_gold.ToString("0");
								// The icon shifts left as the cost gets longer: "150" places it at
								// x = -0.035 - 3 * 0.022 = -0.101.
								r.icon_gold.transform.localPosition = new Vector3(-0.035f + r.text_costGold.text.Length * -0.022f, 0);
								r.icon_gold.SetActive(true);
							}
							if(r.icon_cash && stage.openPrice_cash > 0) {
								r.text_costCash.text = stage.openPrice_cash.ToString("0");
								r.icon_cash.transform.localPosition = new Vector3(-0.035f + r.text_costCash.text.Length * -0.022f, 0);
								r.icon_cash.SetActive(true);
							}
						} else {
							renderer.material = r.mat_forCanNotPurchsed;
						}

					}

					if(this.stage.s.isPurchased && this.isWalkable && this.stage.timeLimit > 0) {
						// The countdown is stopped before starting so that repeated Init calls
						// keep a single countdown running.
						StopCoroutine("IEnum_checkLeftTimeForNextTrial");
						StartCoroutine("IEnum_checkLeftTimeForNextTrial");

					}
					break;
			}
		}

		private void OnDrawGizmosSelected() {

			// In the editor only: it renames the object and previews materials while the tile is
			// selected.
			if(Application.isPlaying) return;

			if(tileNames.Count > 0) {
				this.gameObject.name = GetComponent<JNode>().tileCordinate + "_" + tileNames[0].text;
			}

			GetComponent<JNode>().isWalkable = stage.s.isPurchased;

			switch(category) {
				case Category.UnderConstruction:
					renderer.material = r.mat_underConstruction;
					if(r.icon_main) r.icon_main.SetActive(false);
					if(r.icon_gold) r.icon_gold.SetActive(false);
					break;

				default:

					if(icon) {
						if(!r.icon_main.activeSelf) r.icon_main.SetActive(true);

						// The first pass copies the icon material so edits don't change the shared
						// asset, and later passes apply the texture and color to it.
						if(!tempMat_icon) {
							tempMat_icon = new Material(r.icon_main.renderer.sharedMaterial);
							r.icon_main.renderer.sharedMaterial = tempMat_icon;
						} else {
							tempMat_icon.mainTexture = this.icon;
							tempMat_icon.color = r.color_mainIcon;
						}
					} else {
						if(r.icon_main.activeSelf) r.icon_main.SetActive(false);
					}

					if(stage.s.isPurchased) {
						if(isWalkable) {
							GetComponent<JNode>().isWalkable = true;
							renderer.material = r.mat_deselected;
						} else {
							GetComponent<JNode>().isWalkable = false;
							renderer.material = r.mat_forUnwalkable;
						}

						if(r.icon_main) r.icon_main.SetActive(true);
						if(r.icon_gold) r.icon_gold.SetActive(false);
					} else {
						if(canPurchase) {

							if(isWalkable) {
								renderer.material = r.mat_forCanPurchased;
							} else {
								renderer.material = r.mat_forUnwalkable;
							}


							if(r.icon_main) {
								r.icon_main.SetActive(true);
							}
							if(r.icon_gold) {
								r.icon_gold.transform.localPosition = new Vector3(-0.035f + r.text_costGold.text.Length * -0.022f, 0);
								r.icon_gold.SetActive(true);
							}

						} else {
							renderer.material = r.mat_forCanNotPurchsed;
							if(r.icon_main) r.icon_main.SetActive(false);
							if(r.icon_gold) r.icon_gold.SetActive(false);
						}
					}



					r.text_main.text = JLang.Get(tileNames);
					// The editor preview uses a range of 0.3 to 1 with 4 / length, unlike Init.
					r.text_main.characterSize = Mathf.Lerp(0.3f, 1, 4f / JLang.Get(tileNames).Length);
					break;
			}
		}
		#endregion


	}
}
