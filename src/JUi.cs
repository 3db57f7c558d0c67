using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On-screen messages: a message that stays until hidden, a pop message that hides after its
/// time, and a text list that keeps the last lines.
/// </summary>
public class JUi : MonoBehaviour {
	public enum MsgType { Notice }
	public static JUi instance;

	public UILabel lb_msg;
	public UILabel lb_popMsg;
	public UILabel lb_textList;
	public int maxTextListLines = 5;

	List<string> textLines = new List<string>();

	void Awake() {
		instance = this;
	}

	public void Show_msg(string msg) {
		lb_msg.text = msg;
		lb_msg.gameObject.SetActive(true);
	}

	public void Hide_msg() {
		lb_msg.gameObject.SetActive(false);
	}

	/// <summary>A newer pop message replaces the shown one and its timer.</summary>
	public void PopMessage(MsgType type, string msg, float seconds) {
		lb_popMsg.text = msg;
		lb_popMsg.gameObject.SetActive(true);
		StopCoroutine("IEnum_hidePopMessage");
		StartCoroutine("IEnum_hidePopMessage", seconds);
	}

	IEnumerator IEnum_hidePopMessage(float seconds) {
		yield return new WaitForSeconds(seconds);
		lb_popMsg.gameObject.SetActive(false);
	}

	/// <summary>Adds a line at the bottom; the oldest goes once there are more than maxTextListLines.</summary>
	public void ShowTextList(string text) {
		textLines.Add(text);
		if (textLines.Count > maxTextListLines) textLines.RemoveAt(0);
		lb_textList.text = string.Join("\n", textLines.ToArray());
	}
}
