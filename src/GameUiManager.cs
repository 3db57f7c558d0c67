using UnityEngine;
using System.Collections;
using J;

/// <summary>
/// The match HUD: countdown, round time, the local unit's hp and shield, control and attack UI,
/// hit and damage effects and their sounds.
/// </summary>
[RequireComponent (typeof (AudioSource))]
public class GameUiManager : MonoBehaviour {
	[System.Serializable]
	public class R {
		public Popup popup_tdmPause;
		public Popup popup_dmPause;
		public UILabel lb_leftTime;
		public UILabel lb_countDown;
		public UILabel lb_hp;
		public UILabel lb_shield;
		public UISlider slider_hp;
		public UISlider slider_shield;
		public GameObject ui_control;
		public GameObject ui_attack;
		public GameObject fx_hitSuccess;
		public GameObject fx_shieldHit;
		public GameObject fx_bodyHit;
	}
	public R r = new R();

	public AudioClip aClip_lockOn;
	public AudioClip aClip_detection;
	public AudioClip aClip_collectItem;
	public float fxTime = 0.3f;

	// 3, 2, 1 a second each; started by name and waited on by the game managers.
	IEnumerator IEnum_countDown () {
		r.lb_countDown.gameObject.SetActive(true);
		for (int i = 3; i > 0; i--) {
			r.lb_countDown.text = i.ToString();
			yield return new WaitForSeconds(1);
		}
		r.lb_countDown.gameObject.SetActive(false);
	}

	// The unit's hp and shield while it lives; the shield is shown against its value at the start.
	public IEnumerator IEnum_update (Unit unit) {
		Destroyable d = unit.destoryable;
		float shield0 = Mathf.Max(d.shieldHp, 1);
		while (unit && d.isAlive) {
			r.slider_hp.value = d.hp / d.initHp;
			r.slider_shield.value = d.shieldHp / shield0;
			r.lb_hp.text = d.hp.ToString("0");
			r.lb_shield.text = d.shieldHp.ToString("0");
			yield return null;
		}
	}

	public void ShowControlUi () {
		r.ui_control.SetActive(true);
	}

	public void ShowAttackUi () {
		r.ui_attack.SetActive(true);
	}

	public void ShowHitSuccessEffect () {
		StartCoroutine(IEnum_showFx(r.fx_hitSuccess));
	}

	// Destroyable passes true when the shield took all the damage, false when the body was hit.
	public void ShowDamageEffect (bool isShieldOnly) {
		StartCoroutine(IEnum_showFx(isShieldOnly ? r.fx_shieldHit : r.fx_bodyHit));
	}

	IEnumerator IEnum_showFx (GameObject fx) {
		fx.SetActive(true);
		yield return new WaitForSeconds(fxTime);
		fx.SetActive(false);
	}

	public void PlayAudio_lockOn () {
		audio.PlayOneShot(aClip_lockOn);
	}

	public void PlayAudio_detection () {
		audio.PlayOneShot(aClip_detection);
	}

	public void PlayAudio_collectItem () {
		audio.PlayOneShot(aClip_collectItem);
	}
}
