/*
 * Pickup that reacts when a collider on layer 8 or 9 whose root object is tagged Player enters its
 * trigger: it plays the collect sound, adds one gold through User and the ScoreManager tally,
 * shows a localized "collected" message and destroys itself. Start caches the UI and score
 * managers that OnTriggerEnter relies on.
 */
using UnityEngine;
using System.Collections.Generic;
using FullInspector;

public class Collectable : BaseBehavior {	
	public Collider collectTrigger;
	public List<JLangData> itemNames;
	
	
	private GameUiManager um;
	private ScoreManager sc;
	
	// Use this for initialization
	void Start () {		
		um = FindObjectOfType<GameUiManager>();
		sc = FindObjectOfType<ScoreManager>();		
		collectTrigger.gameObject.layer = 0;
	}
	
	void OnTriggerEnter (Collider col) {
		if (col.gameObject.layer == 8 || col.gameObject.layer == 9) {
			print (col.tag);
			if (col.transform.root.tag == "Player") {
				um.PlayAudio_collectItem();
				
				User.ins.ChangeGold (1, () => {});
				sc.goldEarning++;
				
				JUi.instance.ShowTextList (JLang.Get (itemNames) + JLang.Get(new List<JLangData>(){
					new JLangData(App.Locale.Eng, " collected"),
					new JLangData(App.Locale.Kor, " 획득")
				}));
				Destroy (gameObject);
			}
		}		
	}
}
