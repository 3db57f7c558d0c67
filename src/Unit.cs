/*
 * Sets up a networked unit and its team. Awake caches the PhotonView and Destroyable; Start runs
 * Init only for remote copies, taking the team from the owner's custom properties, while other
 * callers run Init themselves. Init picks between AI and player setup and then assigns team
 * layers. Each Init call must come after Awake, because it reads pView.
 */
using UnityEngine;
using FullInspector;
using System.Collections.Generic;
using J;

public class Unit : BaseBehavior<FullSerializerSerializer> {


	#region references
	/// <summary>
	/// Unit data: player units replace it from the owner's "unitData" property, and AI units keep
	/// the data already set.
	/// </summary>
	public S s;
	[System.Serializable]
	public class S {
		public int lv = 1;
		public string clan;
		public string name;

		public string path; //for spawn

		public Dictionary<string, int> stats;

		public Dictionary<string, Item.S> consumables;

		public List<Item.S> items;
	}



	public string team;

	public int prizeGold = 1;

	public int priceGold;
	public int priceCash;

	public bool isLocalPlayer = false;
	public bool isAi = false;
	public bool doRespawn = false;
	public bool canControl = false;


	public Detector detector;

	//For AI
	[HideInInspector]
	public Destroyable destoryable;

	public List<Weapon> weapons;
	[HideInInspector]
	public List<Weapon> ins_weapons = new List<Weapon>();

	[HideInInspector]
	public PhotonView pView;



	#endregion


	protected override void Awake() {
		base.Awake();
		pView = GetComponent<PhotonView>();
		destoryable = GetComponent<Destroyable>();
	}


	void Start() {
		// Only remote copies whose owner is known take this path, with no local control, AI or
		// respawn.
		if(pView.isMine == false && pView.owner != null) {
			Init((string)pView.owner.customProperties["team"], false, false, false);
		}
	}

	public virtual void Init(string _team, bool _isLocalPlayer, bool _isAi, bool _doRespawn) {
		team = _team;
		isLocalPlayer = _isLocalPlayer;
		isAi = _isAi;
		doRespawn = _doRespawn;

		// AI units scale with level: at lv 5, hp is multiplied by 1 + 0.05 * 4 = 1.2 and each
		// weapon's pow by 1 + 0.1 * 4 = 1.4; at lv 1 both stay unchanged.
		if(isAi) {
			var destoryable = GetComponentInChildren<Destroyable>();
			destoryable.hp *= 1f + 0.05f * (s.lv - 1f);

			var weapons = GetComponentsInChildren<Weapon>();
			foreach(var w in weapons) {
				w.pow *= (1f + 0.1f * (s.lv - 1f));
			}
			GetComponent<AI>().enabled = true;
			GetComponent<UserInputControl>().enabled = false;
			GetComponent<NetControl>().Init(true);
			s.name = "AI";
		} else {
			// This branch needs pView.owner, since the owner's custom properties provide the unit
			// data and clan name.
			var str = (string)pView.owner.customProperties["unitData"];
			s = SerializationHelpers.DeserializeFromContent<S, FullSerializerSerializer>(str);
			GetComponent<AI>().enabled = false;
			GetComponent<UserInputControl>().enabled = this.isLocalPlayer;
			GetComponent<NetControl>().Init(this.isLocalPlayer);
			s.name = pView.owner.name;
			s.clan = (string)pView.owner.customProperties["clanName"];

			if(this.isLocalPlayer){
				gameObject.name = team + "_localPlayer";
			}

		}

		// Objects on layers 10 and 11 keep their layer; all other child objects take layer 8 for
		// blue or 9 for red, and then weapons are set to 22 or 23. Teams other than "blue" and
		// "red" keep their layers and skip Detector.Init.
		if(team == "blue") {
			foreach(var t in GetComponentsInChildren<Transform>()) {
				if(t.gameObject.layer != 10 && t.gameObject.layer != 11) {
					t.gameObject.layer = 8;
				}
			}
			foreach(var w in GetComponentsInChildren<Weapon>()) {
				w.gameObject.layer = 22;
			}
			foreach(var d in GetComponentsInChildren<Detector>()) {
				d.Init(team);
			}


		} else if(team == "red") {
			foreach(var t in GetComponentsInChildren<Transform>()) {
				if(t.gameObject.layer != 10 && t.gameObject.layer != 11) {
					t.gameObject.layer = 9;
				}
			}
			foreach(var w in GetComponentsInChildren<Weapon>()) {
				w.gameObject.layer = 23;
			}
			foreach(var d in GetComponentsInChildren<Detector>()) {
				d.Init(team);
			}
		}


		// This second NetControl.Init call, with pView.isMine, is the last one, so its argument is
		// the one that holds.
		GetComponent<NetControl>().Init(pView.isMine);
		GetComponent<Destroyable>().Init(team);

		// The reward in gold equals the unit's level, for example 3 gold at lv 3.
		prizeGold = s.lv;


	}

	[InspectorButton("UpdateItemDataManually")]
	public void UpdateItemDataManually() {
		s.items = new List<Item.S>();
		for(int i = 0; i < weapons.Count; i++) {
			s.items.Add(weapons[i].s);
		}
	}
}
