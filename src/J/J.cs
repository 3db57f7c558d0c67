/*
 * Handles networked combat and targeting. DamageInfo describes a hit. Destroyable sends it by
 * Photon RPC to the target's owner, or to the local player when the view is unowned, drains the
 * shield before the hull, and at zero hp broadcasts a destroy RPC that credits the killer and
 * removes the object. Detector trigger spheres track overlapping objects and message each
 * Detectable through InitDetectable. The Detectable then finds the local player's detector and
 * each physics step accrues lock-on time, places an on-screen marker or off-screen arrow, and adds
 * itself to the detector's lockedOnObjs once locked.
 */
namespace J {

using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using FullInspector;

/// <summary>
/// Constructors that omit Shooter or impactPoint leave them null and Vector3.zero. ApplyDmg and
/// ApplyExplosionDmg read Shooter.owner, so Shooter must be set for them.
/// </summary>
public class DamageInfo {
	public PhotonView Shooter; // player
	public Vector3 attackDir;
	public float dmg;
	public Vector3 impactPoint;
	public DamageInfo(Vector3 attackDir, float dmg)
	{
		this.attackDir = attackDir;
		this.dmg = dmg;
	}
	public DamageInfo(PhotonView Shooter, float dmg, Vector3 attackDir)
	{
		this.Shooter = Shooter;
		this.attackDir = attackDir;
		this.dmg = dmg;
	}
	public DamageInfo(PhotonView Shooter, float dmg, Vector3 attackDir, Vector3 impactPoint)
	{
		this.Shooter = Shooter;
		this.dmg = dmg;
		this.attackDir = attackDir;		
		this.impactPoint = impactPoint;
	}
}

[RequireComponent (typeof (AudioSource))]
[RequireComponent (typeof (PhotonView))]
[RequireComponent (typeof (Unit))]
[RequireComponent (typeof (Detectable))]
public class Destroyable : BaseBehavior<FullInspector.FullSerializerSerializer> {
	/// <summary>
	/// Only controls whether hp and shieldHp are shown in the FullInspector editor; it does not
	/// lock them at runtime.
	/// </summary>
	public bool canEditStat = true;
	[InspectorShowIf("canEditStat")]
	public float hp = 100f;
	[InspectorShowIf("canEditStat")]
	public float shieldHp = 100f;
	
	/// <summary>
	/// Cleared once in OnRpc_destroyThis; the checks there and in Rpc_destroyThis turn a repeated
	/// destroy RPC into a no-op.
	/// </summary>
	public bool isAlive = true;
	
	public AudioClip sound_onShieldHitted;	
	public AudioClip sound_onBodyHitted;
	public GameObject p_explosionMedium;
	public GameObject p_ptcFollow;
	
	public List<MonoBehaviour> disableBehaviors_onDie;
	
	/// <summary>
	/// Captured from hp in Init and used by Detectable as the denominator of its hp bar ratio.
	/// </summary>
	[HideInInspector]
	public float initHp;
	[HideInInspector]
	public float initShieldHp;
	private Wos.Shield shield;
	
	[HideInInspector]
	public Rigidbody rigid;
	[HideInInspector]
	public PhotonView pView;
		
	protected MultiGameManager mm;
	protected SingleGameManager sgm;
	protected GameUiManager um;
	private Cam cam;
	
	protected Detectable detectable;
	
	protected ScoreManager sm;
	protected Unit unit;
		
	/// <summary>
	/// Caches components and scene managers, so it must run before any damage arrives: the RPC path
	/// uses pView, rigid, unit, um and shield. initHp is copied from hp, so hp must hold its full
	/// value when this is called.
	/// </summary>
	public virtual void Init (string team) {
		rigid = transform.root.GetComponentInChildren<Rigidbody>();
		unit = GetComponent<Unit>();
		pView = GetComponent<PhotonView>();		
		shield = GetComponentInChildren<Wos.Shield>();
		detectable = GetComponent<Detectable>();
		mm = FindObjectOfType<MultiGameManager>();
		sgm = FindObjectOfType<SingleGameManager>();
		um = FindObjectOfType<GameUiManager>();
		sm = FindObjectOfType<ScoreManager>();
		cam = FindObjectOfType<Cam>();
		
		initHp = hp;
	}
	
	/// <summary>
	/// Routes the hit to the client that owns the target's PhotonView, or to the local player when
	/// the view has no owner, so damage is resolved on one client. The shooter's hit feedback is
	/// shown locally at once, before the RPC lands. A target already at zero hp on this client
	/// ignores the hit.
	/// </summary>
	public void ApplyDmg (DamageInfo info) {
		if (hp <= 0) return;
		
		if (pView.owner != null) {
			pView.RPC ("Rpc_applyDmg", pView.owner, info.Shooter.owner, info.dmg, info.attackDir, info.impactPoint, false);
			if (info.Shooter.owner == PhotonNetwork.player) {
				um.ShowHitSuccessEffect();
			}	
		}
		else {
			pView.RPC("Rpc_applyDmg", PhotonNetwork.player, info.Shooter.owner, info.dmg, info.attackDir, info.impactPoint, false);
			if (info.Shooter.owner == PhotonNetwork.player) {
				um.ShowHitSuccessEffect();
			}	
		}
	}
	
	/// <summary>
	/// Same routing as ApplyDmg, but passes doAddForce true so the target is pushed, and skips the
	/// local hp check and the shooter's hit feedback.
	/// </summary>
	public void ApplyExplosionDmg (DamageInfo info)
	{
		if (pView.owner != null) {
			pView.RPC ("Rpc_applyDmg", pView.owner, info.Shooter.owner, info.dmg, info.attackDir, info.impactPoint, true);
		}
		else {
			pView.RPC("Rpc_applyDmg", PhotonNetwork.player, info.Shooter.owner, info.dmg, info.attackDir, info.impactPoint, true);
		}
	}
	
	/// <summary>
	/// Receiving end of both damage calls; drops hits on an already dead object and hands the rest
	/// to OnRpc_applyDmg.
	/// </summary>
	[RPC]
	protected virtual void Rpc_applyDmg(PhotonPlayer attacker, float dmg, Vector3 attackDir, Vector3 impactPoint, bool doAddForce) {
		if (hp <= 0) return;
		
		OnRpc_applyDmg (attacker, dmg, attackDir, impactPoint, doAddForce);
	}
	
	/// <summary>
	/// Force is added before the hp check, so a direct call on a dead object still pushes it; the
	/// impulse is attackDir scaled by dmg.
	/// </summary>
	public void OnRpc_applyDmg (PhotonPlayer attacker, float dmg, Vector3 attackDir, Vector3 impactPoint, bool doAddForce)
	{
		if (doAddForce) {
			rigid.AddForce (attackDir * dmg);
		}
		
		if (hp <= 0) return;
		
		float leftDmg = dmg;
		bool doShowDamage = true;
		
		// apply damage to shield first
		if (shieldHp > 0 && shield) {
			// Example: shieldHp 30 and dmg 50 give leftDmg 20 for the hull and leave shieldHp at
			// 0. With shieldHp 80, leftDmg is -30 and the hull is untouched. Without a shield
			// component, the whole dmg goes to hp.
			leftDmg = dmg-shieldHp;
			
			shieldHp -= dmg;
			shieldHp = Mathf.Max(0, shieldHp);	
			
			audio.pitch = Random.Range (0.8f, 1f);
			audio.volume = Random.Range (0.8f, 1f);
			audio.PlayOneShot (sound_onShieldHitted);
								
			// Stopping and restarting the shield's IEnum_recharge makes that coroutine begin again
			// from its start on every shield hit.
			shield.StopCoroutine("IEnum_recharge");
			// Turns the shield to face back toward where the shot came from.
			shield.transform.forward = -attackDir;
			
			// Fades the tint alpha from 1 to 0 over half a second. Cancelling first keeps
			// overlapping hits from running two tweens on the same material. Accessing
			// renderer.material gives the shield its own material instance.
			Material mat = shield.renderer.material;
			Color color = mat.GetColor("_TintColor");
			LeanTween.cancel(shield.gameObject);
			LeanTween.value(shield.gameObject, (t) => {
				mat.SetColor("_TintColor", 
					new Color(color.r, color.g, color.b, t));
			}, 1, 0, 0.5f).setEase(LeanTweenType.easeInOutSine);
			
			shield.StartCoroutine("IEnum_recharge");
		}
		
		// apply damage to actual body
		if (leftDmg > 0) {
			// doShowDamage ends false when the hull takes damage and stays true for a shield-only
			// hit; it is what the local player's ShowDamageEffect receives.
			doShowDamage = false;
			// The spawned particle is parented to this object so it moves with it.
			if (p_ptcFollow) {
				GameObject obj = Instantiate (p_ptcFollow, impactPoint, Quaternion.identity) as GameObject;
				obj.transform.parent = transform;
				
			}
			hp -= leftDmg;
			audio.pitch = Random.Range (0.8f, 1f);
			audio.volume = Random.Range (0.8f, 1f);
			audio.PlayOneShot (sound_onBodyHitted);
		}
		
		// Only the client whose unit is the local player shows the screen damage effect.
		if (unit.isLocalPlayer) {
			um.ShowDamageEffect (doShowDamage);
		}
	
		// destory this gameobject. notice: there is remaining shield effect
		if (hp <= 0) {
			// This runs only where hp first drops to zero or below, since later hits return early.
			// The broadcast reaches every client, this one included, and isAlive stops duplicates.
			pView.RPC ("Rpc_destroyThis", PhotonTargets.All, attacker, attackDir, dmg);
		}
	}
	
	/// <summary>
	/// Runs on every client. It spawns the pooled explosion, credits the kill on the attacker's own
	/// client and counts team score everywhere. Only the PhotonView owner runs the game-manager
	/// callbacks and PhotonNetwork.Destroy. An object without a view is destroyed locally.
	/// </summary>
	public virtual void OnRpc_destroyThis (PhotonPlayer attacker, Vector3 attackDir, float dmg) {
		if (!isAlive) return;
		isAlive = false;
		
		GameObject explosion = PoolManager.ins.GetObjectFromPool(p_explosionMedium, transform.position, transform.rotation);
		
		// explosion inherit rigid velocity
		if (explosion.rigidbody) {
			// The explosion inherits the wreck's velocity.
			explosion.rigidbody.velocity = rigid.velocity;
		}	

		
		if (attacker != null) {
			// Gold, the kill count and the kill message happen only on the attacker's own client.
			if (attacker == PhotonNetwork.player) {
				sm.ChangeGoldEarning(unit.prizeGold);		
				sm.AddKills();
			
				if (pView != null) {
					// The attacker's level is read from its Photon custom property lv, which must
					// be present for the int cast to succeed.
					string attackerColorName = Methods.GetColorName("blue", (int)attacker.customProperties["lv"], attacker.name);
					string deadColorName = Methods.GetColorName("red", unit.s.lv, unit.s.name);	
					JUi.instance.ShowTextList(attackerColorName + " destroyed " + deadColorName + ".");
				}
			}	
		
			// Every client receives the death, so each counts the multi match's team score.
			if (mm != null) sm.AddTeamScore(unit.team);
		}
		
		if (pView != null) {
			if (pView.isMine) {
				// On the owner only, the ship movement's IEnum_follow coroutine is started with
				// the explosion's transform.
				Wos.JSpaceshipMovement sp = GetComponentInParent<Wos.JSpaceshipMovement>();
				MultiGameManager mm = FindObjectOfType<MultiGameManager>();
				
				if (sp) sp.StartCoroutine("IEnum_follow", explosion.transform);
				
				
				if (sgm != null && unit.isLocalPlayer) {
					sgm.ActionOnPlayerDestroyed();
				}				
				
				// Deaths are counted only when an attacker is known; a null attacker still
				// notifies the multi game manager, with null.
				if (mm != null) {
					if (attacker != null) {
						mm.ActionOnPlayerDestroyed(attacker);
						sm.AddDeaths();
						
					}
					else {
						mm.ActionOnPlayerDestroyed(null);
					}
				}
				
				// Kept under isMine so only the owning client issues the networked destroy.
				PhotonNetwork.Destroy(gameObject);	
			}
		}
		else {
			Destroy(gameObject);
		}	
	}
	
	/// <summary>
	/// RPC target for the broadcast in OnRpc_applyDmg; ignored once this object is already dead.
	/// </summary>
	[RPC]
	protected virtual void Rpc_destroyThis (PhotonPlayer attacker, Vector3 attackDir, float dmg) {
		if (!isAlive) return;
		
		OnRpc_destroyThis (attacker, attackDir, dmg);
	}
}

/// <summary>
/// Payload that Detector sends through SendMessage to InitDetectable: whether the object is now
/// inside the detector and which detector saw it.
/// </summary>
public class DetectionInfo {
	public bool isDetected;
	public Detector detector; // detector가 나타내는 정보
	public DetectionInfo(bool isDetected, Detector detector)
	{
		this.isDetected = isDetected;		
		this.detector = detector;
	}	
}

/// <summary>
/// Client-side marker for an object that can be seen and locked on; it draws UI and keeps the local
/// detector's lockedOnObjs in step with its own lock state.
/// </summary>
public class Detectable : FullInspector.BaseBehavior {
	public List<EventCaster_onDestroyed> eventCasters;
	
	public GameObject p_indicator; // ui 프리팹
	
	public bool doShowIndicatorOfSameTeam = true; // same layer tag
	public bool isAlwaysDetected; // 처음 시작부터 표시됨(보스 스테이지에서 적용 / spawnmanager에서)
	public bool canLockOn = true;
	public bool isMarkWhenOffScreen = true;
	public bool isShowHpBarAlways = true;
	public bool isShowDistance;
	public float maxDistanceToShow = 3000f;
		
	public Texture2D tex_enemy;
	public Texture2D tex_neutral;
	public Texture2D tex_lockedOn;
	public Texture2D tex_arrow;
	public Color texColor;
	public AnimationCurve curve_forLockedOnIndicatorAni;

	public bool isDetected;
	public bool isLockedOn;
	
	public float detectedTime; // 감지된 시간

	
	/// <summary>
	/// Overwritten when initialization finishes, with the detector's value minus 0.1 seconds.
	/// </summary>
	private float detectTime_forLockOn = 3.0f;
	public Transform indicatorTargetRoot; // indicator이 추적하는 물체
	
	
	[HideInInspector]
	public GameObject ins_indicator;
	/// <summary>
	/// Set when the lock-on animation starts, before the object joins lockedOnObjs, so the
	/// animation is not restarted on each step.
	/// </summary>
	[HideInInspector]
	public bool isOnLockOn; // 타겟팅 된 Detectable 중에서 즉시 선택되는 것을 지양하기위해 사용
	private Transform root_indicators;
	private UITexture uiTex_indicator;
	private UILabel lb_dist;
	private UILabel lb_name;
	private UILabel lb_clan;
	public Detector detector;
	/// <summary>
	/// Screen size divided by App's target resolution; indicator pixel positions are divided by it
	/// to get the UI panel's units.
	/// </summary>
	private Vector2 resolutionRatio;
	
	[HideInInspector]
	public PhotonView pView;
	private AudioClip sound_lockedOn;
	
	private GameUiManager ui;
	private UISlider slider_hp;
	
	private Unit unit;
	public Destroyable destroyable;
		
	/// <summary>
	/// Objects flagged isAlwaysDetected start their indicator without waiting for a detector
	/// trigger, except when the unit is the local player.
	/// </summary>
	void Start () {
		pView = GetComponent<PhotonView>();		
		ui = FindObjectOfType<GameUiManager>();		
		
		unit = GetComponent<Unit>();
		destroyable = GetComponent<Destroyable>();
		if (!indicatorTargetRoot) {
			indicatorTargetRoot = transform;
		}
		
		if (!unit.isLocalPlayer && isAlwaysDetected) {
			InitByEventCaster();
		}
	}
	

/// <summary>
/// Stopping before starting keeps only one copy of the init coroutine running.
/// </summary>
public void InitByEventCaster () {
	StopCoroutine("IEnum_initByEventCaster");
	StartCoroutine("IEnum_initByEventCaster");
}

/// <summary>
/// Polls every 0.1 seconds until a detector is known, taking it from the local player's Unit in
/// single or multi play, since the local player may appear later than this object. If
/// InitDetectable already supplied a detector, the loop is skipped. When both managers exist, the
/// multi one is assigned last in the same pass.
/// </summary>
IEnumerator IEnum_initByEventCaster() {
	// For using client in multi play
	SingleGameManager sgm = FindObjectOfType<SingleGameManager>();
	MultiGameManager mgm = FindObjectOfType<MultiGameManager>();
	
	while (detector == null) {
		if (sgm && sgm.localPlayer) {
			detector = sgm.localPlayer.GetComponentInChildren<Unit>().detector;
		}
		
		if (mgm && mgm.localPlayer) {
			detector = mgm.localPlayer.GetComponentInChildren<Unit>().detector;
		}
		yield return new WaitForSeconds(0.1f);
	}
	
	// With doShowIndicatorOfSameTeam set, the indicator starts only when the detector's unit is on
	// this unit's team; otherwise it always starts.
	if (doShowIndicatorOfSameTeam) {
		if (detector.GetComponentInParent<Unit>().team == unit.team) {
			// Example: a detector threshold of 3.0 seconds becomes 2.9 here.
			detectTime_forLockOn = detector.detectTime_forLockOn - 0.1f;
			StopCoroutine("IEnum_updateIndicator");
			StartCoroutine("IEnum_updateIndicator");
		}
	}
	else {
		detectTime_forLockOn = detector.detectTime_forLockOn - 0.1f;
		StopCoroutine("IEnum_updateIndicator");
		StartCoroutine("IEnum_updateIndicator");
	}
}
	/// <summary>
	/// Called by Detector on enter and on exit. Every call drops any lock. Only a detected call
	/// restarts the indicator; an undetected call leaves the running indicator in place.
	/// </summary>
	public void InitDetectable (DetectionInfo info) {
		ClearLock();
		isDetected = info.isDetected;
		detector = info.detector;
		if (isDetected) InitByEventCaster();
	}
	
	public void Disable() {
		ClearLock();
		isDetected = false;
		StopCoroutine("IEnum_updateIndicator");
		if (ins_indicator) ins_indicator.SetActive(false);
	}
	
	/// <summary>
	/// Removes this object from the detector's locked list and zeroes the timers, so lock-on has to
	/// be earned again from zero.
	/// </summary>
	void ClearLock () {
		StopCoroutine("IEnum_aniForLockedOn");
		if (detector) detector.lockedOnObjs.Remove(this);
		isLockedOn = isOnLockOn = false;
		detectedTime = 0;
	}
	
	/// <summary>
	/// Does nothing until the indicator has been built. When the bar is not always shown, each call
	/// sets it to full alpha and then fades it out over 1.5 seconds.
	/// </summary>
	public void ShowHpSlider (float hpRatio) {
		if (slider_hp == null) return;
		
		if (!isShowHpBarAlways) {
			LeanTween.cancel(slider_hp.gameObject);
			LeanTween.value(slider_hp.gameObject, (t) => {
				slider_hp.alpha = t;				
			}, 1f, 0.0f, 1.5f);
		}
		slider_hp.value = hpRatio;
	}
	
	// mark 	
	IEnumerator IEnum_aniForLockedOn () {
		// Shrinks the marker from scale 2.5 along the curve over about a quarter second, because t
		// grows by 4 per second of fixed time. Only then does it add itself to lockedOnObjs.
		ui.PlayAudio_lockOn();
		isOnLockOn = true;
		detectedTime = 0;
		float t = 0;
		uiTex_indicator.transform.localScale = Vector3.one * 2.5f;
		
		while (t < 1) {
			yield return new WaitForFixedUpdate();
			t += Time.fixedDeltaTime*4;
			uiTex_indicator.transform.localScale = 
				Vector3.one * curve_forLockedOnIndicatorAni.Evaluate(t);
		}
		detector.lockedOnObjs.Add(this);
	}
	
	/// <summary>
	/// Every 0.2 seconds, updates the distance label and scales the whole indicator down linearly
	/// with distance. At 1500 of a 3000 maximum the scale is 0.5; at or beyond the maximum it is 0
	/// and the label is hidden. Stops once the indicator or the detector is gone.
	/// </summary>
	IEnumerator IEnum_lbDist () {
		WaitForSeconds wait = new WaitForSeconds(0.2f);
		while (ins_indicator && detector) {
			
			float dist = Vector3.Distance(transform.position, detector.transform.position);
			float alpha = (maxDistanceToShow - dist)/maxDistanceToShow;
			if (dist < maxDistanceToShow) {
				if (!lb_dist.enabled) {
					lb_dist.enabled = true;
				}
				lb_dist.text = dist.ToString("0");
			}
			else {
				lb_dist.enabled = false;
			}
			ins_indicator.transform.localScale = Vector3.one * Mathf.Max(0, alpha);
			
			yield return wait;
		}
	}
	
	/// <summary>
	/// Layer 8 gives blue and layer 9 red. isEnemy is true only for a layer 24 detector seeing a
	/// layer 9 unit, or a layer 25 detector seeing a layer 8 unit.
	/// </summary>
	IEnumerator IEnum_updateIndicator () {
		if (gameObject.layer == 8) {
			texColor = Color.blue;
		}
		
		if (gameObject.layer == 9) {
			texColor = Color.red;
		}		
		
		bool isEnemy = (detector.gameObject.layer == 24 && gameObject.layer == 9)
		// detector on 24(혼자하기), blue
		// unit on 9(혼자하기), red
		|| (detector.gameObject.layer == 25 && gameObject.layer == 8) ? true : false;
		// detector on 25(혼자하기), red
		// unit ob 8(혼자하기), blue
		
		detectedTime = 0;
		// The indicator is built once, under the scene object Panel_indicators, and its children
		// lb_dist, lb_name, lb_clan and slide_hp are found by name. Later runs only reactivate it.
		if (ins_indicator == null && p_indicator) {
			resolutionRatio = new Vector2(Screen.width/App.ins.targetResolution.x, Screen.height/App.ins.targetResolution.y);
			root_indicators = GameObject.Find("Panel_indicators").transform;		
			ins_indicator = Instantiate(p_indicator) as GameObject;
			ins_indicator.name = gameObject.name;
			ins_indicator.transform.parent = root_indicators;
			ins_indicator.transform.localScale = Vector3.one;
			
			uiTex_indicator = ins_indicator.GetComponentInChildren<UITexture>();		
			uiTex_indicator.color = texColor;
			lb_dist = ins_indicator.transform.FindChild("lb_dist").GetComponent<UILabel>();
			lb_name = ins_indicator.transform.FindChild("lb_name").GetComponent<UILabel>();
			lb_clan = ins_indicator.transform.FindChild("lb_clan").GetComponent<UILabel>();
			
			lb_dist.color = texColor;
			slider_hp = ins_indicator.transform.FindChild("slide_hp").GetComponent<UISlider>();			
			if (isShowHpBarAlways) {
				slider_hp.alpha = 1;
			}
			
			lb_name.color = texColor;
			lb_clan.color = texColor;
			lb_name.text = "<Lv."+unit.s.lv +"> " + unit.s.name;
			lb_clan.text = unit.s.clan;
										
			if (!isShowDistance) {
				lb_dist.gameObject.SetActive(false);
			}
		}
		else if (ins_indicator != null && !ins_indicator.activeSelf) {
			ins_indicator.SetActive (true);
		}
		
		if (isShowDistance) {
			StopCoroutine("IEnum_lbDist");
			StartCoroutine("IEnum_lbDist");
		}
		
		
		// This loop has no exit; Disable or a restart stops it.
		WaitForFixedUpdate wait = new WaitForFixedUpdate();
		float floatT = 0f;
		while (true) {
			yield return wait;
			
			// Lock-on time accrues only while detected, lockable, enemy and the detector is for
			// attack. For example, a 2.9 second threshold at a 0.02 second fixed step takes 145
			// steps.
			if (isDetected && canLockOn && !isLockedOn && isEnemy) {
				if (detector.isForAttack) {
					if (detectedTime < detectTime_forLockOn) {
						detectedTime += Time.fixedDeltaTime;
					}
					else {
						isLockedOn = true;
					}
				}				
			}


			floatT += Time.fixedDeltaTime;
			// On-screen means in front of the camera and strictly inside the screen rectangle; the
			// position is then measured from screen centre and divided by resolutionRatio.
			Vector3 screenPos = Camera.main.WorldToScreenPoint(indicatorTargetRoot.position);
			if (screenPos.z > 0 &&
				screenPos.x > 0 && screenPos.x < Screen.width && 
				screenPos.y > 0 && screenPos.y < Screen.height) {
				
				if (!ins_indicator.activeSelf) {
					ins_indicator.SetActive(true);
				}
				if (screenPos.z >= 0f) {
					ins_indicator.transform.localPosition = 
						new Vector3((screenPos.x - Screen.width*0.5f) / resolutionRatio.x
							, (screenPos.y - Screen.height*0.5f) / resolutionRatio.y, 0);
				
					// locked on은 enemy, neutral 
					if (canLockOn && isEnemy) {
						// A locked target starts the lock animation only once, guarded by
						// isOnLockOn, and shows the unrotated lock texture.
						if (isLockedOn) {	
							if (!isOnLockOn) {
								StopCoroutine("IEnum_aniForLockedOn");
								StartCoroutine("IEnum_aniForLockedOn");
							}
							uiTex_indicator.mainTexture = tex_lockedOn;
							uiTex_indicator.transform.localRotation = Quaternion.Euler(0,0, 0);
						}
						else {
							if (!isDetected && Quaternion.Angle(ins_indicator.transform.localRotation, Quaternion.identity) <= 5f) {
								floatT = 0;
							}
							
							// For attack detectors, the unlocked marker spins at 400 degrees per
							// second of fixed time.
							if (detector.isForAttack)
							uiTex_indicator.transform.localRotation = Quaternion.Euler(0,0, floatT*400f);
							uiTex_indicator.mainTexture = tex_enemy;
						}
					}
					else {
						uiTex_indicator.transform.localRotation = Quaternion.Euler(0,0, 0);
						if (isEnemy) {		
							uiTex_indicator.mainTexture = tex_enemy;	
						}
						else {
							uiTex_indicator.mainTexture = tex_neutral;	
						}
					}
					// The bar shows hp over the value captured in Destroyable.Init.
					slider_hp.value = destroyable.hp/destroyable.initHp;
				}
			}
			else if (isMarkWhenOffScreen) {
				// Off screen, an arrow points from the centre toward the target. A point behind
				// the camera is negated before its direction is taken.
				uiTex_indicator.mainTexture = tex_arrow;
				if (screenPos.z < 0) {
					screenPos *= -1;
				}
				
				// image rotating
				Vector3 screenCenter = new Vector3(Screen.width, Screen.height, 0) / 2;
				screenPos -= screenCenter;
				
				float angle = Mathf.Atan2(screenPos.y, screenPos.x);
				angle -= 90 * Mathf.Deg2Rad;
				
				float cos = Mathf.Cos(angle);
				float sin = -Mathf.Sin(angle);
				
				screenPos = screenCenter + new Vector3(sin*150, cos*150, 0);
				
				// cos and sin here equal the direction's y and x, so m is its slope dy/dx. cos > 0
				// means the target is above centre: the arrow goes to the top edge of a box at 0.6
				// of the half-screen, with x = y/m. If that x passes a side bound, the arrow moves
				// to the side edge instead.
				float m = cos/sin;
				
				Vector3 screenBounds = screenCenter*0.6f;
				
				if (cos > 0) {
					screenPos = new Vector3(screenBounds.y/m, screenBounds.y, 0);
				}
				else {
					screenPos = new Vector3(-screenBounds.y/m, -screenBounds.y, 0);
				}
				
				if (screenPos.x > screenBounds.x) {
					screenPos = new Vector3(screenBounds.x, screenBounds.x*m, 0);
				}
				else if (screenPos.x < -screenBounds.x) {
					screenPos = new Vector3(-screenBounds.x, -screenBounds.x*m, 0);
				}
				screenPos += screenCenter;
					
				// Subtracting half of a 1280 by 720 layout moves the origin from the corner to the
				// panel centre.
				ins_indicator.transform.localPosition = new Vector3(screenPos.x/resolutionRatio.x, screenPos.y/resolutionRatio.y, 0) 
					- new Vector3(1280*0.5f, 720*0.5f, 0);
					
				// The arrow is rotated by the same angle, so it points toward the target.
				uiTex_indicator.transform.localRotation = Quaternion.Euler(0,0, Mathf.Rad2Deg * angle);
			}
			else {
				if(ins_indicator.activeSelf)
				ins_indicator.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Destroys the UI indicator, which lives under Panel_indicators rather than under this object,
	/// and notifies each event caster.
	/// </summary>
	void OnDestroy () {
		if (ins_indicator) {
			Destroy(ins_indicator);
		}
		if (eventCasters != null) {
			foreach (EventCaster_onDestroyed d in eventCasters) {
				d.OnDestroyDetectabe(this);		
			}		
		}
	}
}

/// <summary>
/// Trigger sphere around a unit. Init must be called with the team before use, so that its layer
/// and enemyLayer are set.
/// </summary>
public class Detector : FullInspector.BaseBehavior<FullInspector.FullSerializerSerializer> {
	public bool isForAttack = true;
	public bool isForMarkDetected;

	public float detectingRadius;
	public float detectingAngle;
	
	[InspectorShowIf("isForAttack")]
	public float detectTime_forLockOn = 3.0f;
	
	[InspectorShowIf("isForAttack")]
	public List<Detectable> lockedOnObjs = new List<Detectable>();
	
	public List<GameObject> detectedObjs;
	
	[InspectorShowIf("isForAttack")]
	public UnityEngine.Events.UnityEvent actions_enemyDetected;
	[InspectorShowIf("isForAttack")]
	public UnityEngine.Events.UnityEvent acitons_enemyNotDetected;
	
	private GameUiManager um;
	
	protected override void Awake() {
		base.Awake();
		um = FindObjectOfType<GameUiManager>();
	}
	private int enemyLayer;
	
	/// <summary>
	/// A blue detector goes on layer 24 and treats layer 9 as enemy. Any other team name goes on
	/// layer 25 against layer 8. These are the layers Detectable checks for isEnemy.
	/// </summary>
	public void Init (string myTeamName) {
		// maintain layer for detectable object 
		GetComponent<SphereCollider>().radius = detectingRadius;
		if (myTeamName == "blue") {
			gameObject.layer = 24;
			enemyLayer = 9;
		}
		else {
			gameObject.layer = 25;
			enemyLayer = 8;
		}
	}	
	
	/// <summary>
	/// A marking detector records any collider once and tells it it is detected. An attack detector
	/// ignores layer 14 and fires actions_enemyDetected once per newly seen enemy object. Both
	/// branches share detectedObjs, so with both flags set, an object already added by marking does
	/// not fire the enemy event.
	/// </summary>
	void OnTriggerEnter (Collider col) {
		if (isForMarkDetected && !detectedObjs.Contains(col.gameObject)) {
			detectedObjs.Add(col.gameObject);
			
				col.SendMessage("InitDetectable", new DetectionInfo(true, this), SendMessageOptions.DontRequireReceiver);
				um.PlayAudio_detection();
		}
		
		if (isForAttack) {
			if (col.gameObject.layer == 14) { // return when collider is part of detector
				return;
			}
			
			if (col.gameObject.layer == enemyLayer && !detectedObjs.Contains(col.gameObject)) {
				detectedObjs.Add(col.gameObject);
				actions_enemyDetected.Invoke();
			}
		}
	}
	// detector가 포함 안됨 
	void OnTriggerExit (Collider col) {	
		// Marking detectors never drop what they saw. Otherwise, objects that leave are told they
		// are undetected, and the not-detected event fires after any exit that leaves the list
		// empty.
		if (isForMarkDetected) {return;}		
		
		Detectable d = col.GetComponent<Detectable>();
		
		if (detectedObjs.Contains(col.gameObject)) {
			detectedObjs.Remove(col.gameObject);
			col.SendMessage("InitDetectable", new DetectionInfo(false, this), SendMessageOptions.DontRequireReceiver);
		}
		
		if (detectedObjs.Count <= 0) { 
			acitons_enemyNotDetected.Invoke();
		}
	}
	
	/// <summary>
	/// Stops the indicator and lock state on each object still in detectedObjs.
	/// </summary>
	void OnDestroy () {
		foreach (GameObject obj in detectedObjs) {
			if (obj && obj.GetComponentInChildren<Detectable>()) {
				obj.GetComponentInChildren<Detectable>().Disable();
			}
		}
	}
}

}
