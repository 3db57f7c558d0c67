/*
 * Keeps a networked character's equipped weapon in step across clients. Local selections, and
 * master-client choices for AI, go out as a weapon change RPC, and every client runs the same
 * coroutine to unequip, fetch or load, and equip. The chosen name is also stored in the owner's
 * custom properties, so clients that build this character later can equip it in Init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JCharacter : Unit
{
	[HideInInspector]
	public TpsIkControl ikControl;
	[HideInInspector]
	public TpsAniControl aniControl;
	//
	public Transform equipmentRootR, equipmentRootL;
	//
	public bool isWeaponChanging;
	//
	PortableWeapon lastWeapon;
	public PortableWeapon currentWeapon;

	protected override void Awake ()
	{
		base.Awake ();

		ikControl = GetComponentInChildren<TpsIkControl>();
		aniControl = GetComponentInChildren<TpsAniControl>();
	}

	public override void Init (string _team, bool _isLocalPlayer, bool _isAi, bool _doRespawn)
	{
		if (_isLocalPlayer)
		{
			ItemSelector.onItemSelected += OnItemSelected;

			if (FindObjectOfType<TpsCam>())
				FindObjectOfType<TpsCam>().Init(this);
			if (FindObjectOfType<TpsCamRoot>())
				FindObjectOfType<TpsCamRoot>().Init( GetComponent<TpsInput>());

			// Equips the first configured weapon at spawn through the same path as a menu
			// selection, which also publishes it to the other clients.
			OnItemSelected(weapons[0].name);

			gameObject.name = "local";
		}
		else if (_isAi == false)
		{
			gameObject.name = "remote";

			// The key must match the one written at the end of OnItemSelected. An owner that has
			// stored none yet equips through its own weapon change RPC.
			if (pView.owner.customProperties["currentItem"] != null)
				Rpc_weaponChange((string)pView.owner.customProperties["currentItem"]); // 내 것은 착용했지만 상대방의 것은 착용 시켜주지 않았기 때문에 입장시 착용처리
		}
		
		if (_isAi)
		{
			isLocalPlayer = false;
			s.clan = string.Empty;
			s.name = "AI";
		}
		
		base.Init (_team, _isLocalPlayer, _isAi, _doRespawn);
		
		aniControl.Init (isLocalPlayer);
	}


	void OnDestroy ()
	{
		if (isLocalPlayer)
		{
			ItemSelector.onItemSelected -= OnItemSelected;
		}
	}
	/// <summary>
	/// 플레이어가 아이템 선택할 때, 선택 시, 혹은 
	/// AI 캐릭터인 경우 태어날 때마다 OnItemSelected 처리한다. 
	/// Ai 캐릭터는 아이템 선택이 없기 때문이다.
	/// </summary>
	/// <param name="itemName">Item name.</param>
	public void OnItemSelected (string itemName)
	{
		// Only the master client sends AI weapon changes. Init sets isLocalPlayer false for an AI,
		// so the AI then leaves at the isLocalPlayer check below.
		if (isAi && PhotonNetwork.isMasterClient)
		{
			if (itemName == "noItem")
			{
                print ("나중에 fist로 바꿔주자...");
				return;
			}
			else if (itemName == string.Empty)
			{
				return;
			}

			if (isWeaponChanging == false)
				pView.RPC ("Rpc_weaponChange", PhotonTargets.All, itemName);
		}


		if (isLocalPlayer == false)
			return;

		if (itemName == "noItem")
		{
			print ("나중에 fist로 바꿔주자...");
			return;
		}
		else if (itemName == string.Empty)
		{
			return;
		}

		// A selection arriving mid-change is dropped, neither queued nor stored.
		if (isWeaponChanging == false)
		{
			pView.RPC ("Rpc_weaponChange", PhotonTargets.All, itemName);
		}
		else return;

		Joystic.ins.SetZoomZero();

		if (!pView)
			pView = GetComponent<PhotonView>();
		
		// Stored only after the RPC has been sent. A remote copy of this character created later
		// reads this key in Init and equips the same item.
		PhotonPlayer player = pView.owner;
		ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable();
		h.Add("currentItem", itemName);
		player.SetCustomProperties(h);
	}

	[RPC]
	void Rpc_weaponChange (string weaponName)
	{
		StartCoroutine (OnRpc_IEnumWeaponChange (weaponName));
	}
	
	IEnumerator OnRpc_IEnumWeaponChange (string weaponPrefabName)
	{
		// Set on every client when the RPC arrives and cleared only after equipping finishes.
		// While it is true, OnItemSelected sends no new change.
		isWeaponChanging = true;
		lastWeapon = currentWeapon;
		
		if (lastWeapon)
		{
			yield return StartCoroutine (lastWeapon.IEnum_unEquip());
		}
		
		// Instances are cached per character by s.name, so switching back to a weapon reuses it
		// instead of loading the prefab again.
		Weapon weapon = ins_weapons.Find (x => x.s.name == weaponPrefabName);

		if (weapon)
		{
			currentWeapon = weapon as PortableWeapon;
		}
		else
		{
			GameObject go = Instantiate (Resources.Load ("CS/items/" + weaponPrefabName, typeof(GameObject))) as GameObject;
			currentWeapon = go.GetComponent<PortableWeapon>();
			currentWeapon.Init (currentWeapon.s, this);
			ins_weapons.Add (currentWeapon);
			
			go.SetActive(false);
		}
		
		yield return StartCoroutine (currentWeapon.IEnum_equip (gameObject));
		
		isWeaponChanging = false;
	}






	void OnCollideWithItem (Item.S itemS)
	{
		JUi.instance.PopMessage (JUi.MsgType.Notice, "You've got " + itemS.quantity + " " + itemS.name, 2f);

		s.consumables[itemS.name].quantity += itemS.quantity;
		
		if (currentWeapon.shotName == itemS.name)
		{
			currentWeapon.shotQuantity += itemS.quantity;
			// Ammo on the weapon is capped: 25 held plus a pickup of 10 with a maximum of 30
			// leaves 30. The total in s.consumables is not capped.
			currentWeapon.shotQuantity = Mathf.Min (currentWeapon.shotQuantity, currentWeapon.maxShotQuantity);
		}
	}
}
