/*
 * Keeps the team scores and the local player's kills, deaths and gold earned, and mirrors each
 * change into its label and into Photon room or player properties so that other clients can read
 * it.
 */
using System;
using ExitGames.Client.Photon;
using FullInspector;
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
	public int blueScore;
	public int redScore;
	public UILabel lb_blueScore;
	public UILabel lb_redScore;
	public int goldEarning;
	public int kills;
	public int deaths;
	private SingleGameManager sgm;
	private MultiGameManager mgm;

	void OnJoinedRoom ()
	{
		// Scores load only when the room already carries them, and both keys are read once
		// blueScore exists.
		if (PhotonNetwork.room.customProperties ["blueScore"] != null) {
			blueScore = (int)PhotonNetwork.room.customProperties ["blueScore"];
			redScore = (int)PhotonNetwork.room.customProperties ["redScore"];
		}
		if (lb_blueScore)
			lb_blueScore.text = blueScore.ToString ();
		if (lb_redScore)
			lb_redScore.text = redScore.ToString ();
	}

	public void ChangeGoldEarning (int delta)
	{
		goldEarning += delta;
		User.ins.ChangeGold (delta, () => { });
	}

	public void AddTeamScore(String deathTeam){
		// The team that lost a unit gives the point to the other side: blue deaths score for red,
		// and any other value scores for blue.
		if (deathTeam == "blue") {
			redScore++;
			if (lb_redScore)
				lb_redScore.text = redScore.ToString ();
			PhotonNetwork.room.SetCustomProperties (new Hashtable () { {"redScore", redScore} });
		} else {
			blueScore++;
			if (lb_blueScore)
				lb_blueScore.text = blueScore.ToString ();
			PhotonNetwork.room.SetCustomProperties (new Hashtable () { {"blueScore", blueScore} });
		}
	}

	public void AddKills ()
	{
		kills++;
		User.ins.AddKills ();
		PhotonNetwork.player.SetCustomProperties (new Hashtable () { { "kills", kills } });
	}

	public void AddDeaths ()
	{
		print ("add death...");
		deaths++;
		User.ins.AddDeaths ();
		PhotonNetwork.player.SetCustomProperties (new Hashtable () { { "deaths", deaths } });
	}
}
