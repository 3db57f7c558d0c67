using UnityEngine;
using System.Collections;

namespace Wos {
	/// <summary>
	/// Single-player lobby map, on the same object as the TileInfoPanel. A tile click selects it;
	/// the player walks the path tile by tile. Tiles are saved as one PlayerPrefs line each.
	/// </summary>
	public class SingleLobbyManager : MonoBehaviour {
		public event System.Action<Tile> onTileSelected;
		public Tile startTile;
		public Transform player;
		public float moveSpeed = 2;
		[HideInInspector]
		public bool isPlayerMoving;

		const string saveKey = "tiles";
		Tile selectedTile;
		Tile[] tiles;
		TileInfoPanel panel;
		PathFinder pathFinder;

		/// <summary>
		/// Saved lines are handed back a frame later, once every tile's Start has found its node.
		/// </summary>
		IEnumerator Start() {
			panel = GetComponent<TileInfoPanel>();
			pathFinder = FindObjectOfType<PathFinder>();
			tiles = FindObjectsOfType<Tile>();
			foreach(var tile in tiles) UIEventListener.Get(tile.gameObject).onClick += OnClick_tile;

			yield return null;

			foreach(string line in PlayerPrefs.GetString(saveKey).Split('\n')) {
				foreach(var tile in tiles) {
					if(line.StartsWith(tile.node.tileCordinate + "/")) tile.SetDataFromSaved(line.Substring(line.IndexOf('/') + 1));
				}
			}
		}

		public void SaveAllTiles() {
			PlayerPrefs.SetString(saveKey, string.Join("\n", System.Array.ConvertAll(tiles, x => x.GetDataToBeSaved())));
		}

		public void OnClick_btnMove(GameObject go) {
			StopCoroutine("IEnum_move");
			StartCoroutine("IEnum_move");
		}

		void OnClick_tile(GameObject go) {
			Select(go.GetComponent<Tile>());
		}

		/// <summary>
		/// A purchasable tile offers itself for its gold price; a purchase is saved at once.
		/// </summary>
		void Select(Tile tile) {
			selectedTile = tile;
			if(onTileSelected != null) onTileSelected(tile);
			pathFinder.FindPath(startTile.node, tile.node);
			panel.UpdatePanel(tile);

			if(!tile.stage.s.isPurchased && tile.canPurchase) {
				int price = tile.stage.openPrice_gold;
				JPopup.instance.ShowPopupYesNo(JLang.Get("Purchase", "구매"),
					JLang.Get("Open this tile for " + price + " gold?", price + " 골드로 이 타일을 여시겠습니까?"),
					() => User.ins.ChangeGold(-price, () => {
						tile.Purchase();
						SaveAllTiles();
						Select(tile);
					}),
					() => { });
			}
		}

		/// <summary>
		/// Each tile reached becomes the start; the arrival tile is selected again so the panel
		/// offers Enter.
		/// </summary>
		IEnumerator IEnum_move() {
			isPlayerMoving = true;
			panel.UpdatePanel(selectedTile);
			foreach(var node in pathFinder.finalPath.ToArray()) {
				Vector3 target = new Vector3(node.transform.position.x, player.position.y, node.transform.position.z);
				while(player.position != target) {
					player.position = Vector3.MoveTowards(player.position, target, moveSpeed * Time.deltaTime);
					yield return null;
				}
				startTile = node.GetComponent<Tile>();
			}
			isPlayerMoving = false;
			Select(selectedTile);
		}
	}
}
