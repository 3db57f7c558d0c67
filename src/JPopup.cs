using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The common popups (yes/no, ok, list, game result) with their labels. Their buttons call the
/// OnClick_ handlers, which hide the popup and then run the action given on show.
/// </summary>
public class JPopup : MonoBehaviour {
	public enum GameResultType { TimeOver }
	public static JPopup instance;

	[Serializable]
	public class R {
		public Popup popup_yesNo;
		public UILabel lb_yesNoTitle;
		public UILabel lb_yesNoMsg;
		public Popup popup_ok;
		public UILabel lb_okTitle;
		public UILabel lb_okMsg;
		public Popup popup_list;
		public UILabel lb_listTitle;
		public UILabel[] lb_listItems;
		public Popup popup_result;
		public UILabel lb_resultTitle;
		public UILabel lb_resultGold;
		public UILabel lb_resultCash;
		public GameObject[] resultStars;
	}
	public R r;

	[HideInInspector]
	public List<Popup> activePopups = new List<Popup>();

	Action yes, no, ok;
	object[][] listVals;
	Action<object[]>[] listActions;
	string resultSceneName;

	void Awake() {
		instance = this;
	}

	public void ShowPopupYesNo(string title, string msg, Action yes, Action no) {
		r.lb_yesNoTitle.text = title;
		r.lb_yesNoMsg.text = msg;
		this.yes = yes;
		this.no = no;
		r.popup_yesNo.Show();
	}

	public void HidePopupYesNo() {
		r.popup_yesNo.Hide();
	}

	public void OnClick_yes() {
		HidePopupYesNo();
		yes();
	}

	public void OnClick_no() {
		HidePopupYesNo();
		no();
	}

	public void ShowPopupOk(string title, string msg, Action ok) {
		r.lb_okTitle.text = title;
		r.lb_okMsg.text = msg;
		this.ok = ok;
		r.popup_ok.Show();
	}

	public void OnClick_ok() {
		r.popup_ok.Hide();
		ok();
	}

	/// <summary>Row i shows names[i]; clicking it runs actions[i](vals[i]).</summary>
	public void ShowPopupList(string title, string[] names, object[][] vals, Action<object[]>[] actions) {
		r.lb_listTitle.text = title;
		listVals = vals;
		listActions = actions;
		for (int i = 0; i < r.lb_listItems.Length; ++i) {
			r.lb_listItems[i].gameObject.SetActive(i < names.Length);
			if (i >= names.Length) continue;
			r.lb_listItems[i].text = names[i];
			UIEventListener.Get(r.lb_listItems[i].gameObject).onClick = OnClick_listItem;
		}
		r.popup_list.Show();
	}

	public void OnClick_listItem(GameObject item) {
		int i = Array.FindIndex(r.lb_listItems, x => x.gameObject == item);
		r.popup_list.Hide();
		listActions[i](listVals[i]);
	}

	/// <summary>Shows the stars, the gold and cash earned; its button loads sceneName.</summary>
	public void ShowGameResult(int stars, GameResultType type, int gold, int cash, string sceneName) {
		r.lb_resultTitle.text = JLang.Get("Time Over", "시간 종료");
		r.lb_resultGold.text = gold.ToString();
		r.lb_resultCash.text = cash.ToString();
		for (int i = 0; i < r.resultStars.Length; ++i) r.resultStars[i].SetActive(i < stars);
		resultSceneName = sceneName;
		r.popup_result.Show();
	}

	public void OnClick_result() {
		r.popup_result.Hide();
		// As the pause popup's "yes" does: offline mode ends before the lobby loads, so the
		// lobby's Start will connect.
		PhotonNetwork.offlineMode = false;
		App.ins.LoadLevel(resultSceneName);
	}

	public void HideCustomPopup(UIPanel panel) {
		panel.GetComponent<Popup>().Hide();
	}
}
