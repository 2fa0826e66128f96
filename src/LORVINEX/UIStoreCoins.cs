/*
 * Converts gems to coins and counts up the coin total on screen. OnBuy finds the first entry in
 * the "Store" resource whose IAP id matches, and acts only on entries of type Convert. ConvertGems
 * spends the gems, then tweens a value from the old total to the new one. TweenCoinsCB writes each
 * new whole number to "TotalCoins" and plays a tick sound on every third change. OnDisable stops
 * the tween and writes the target total. OnEnable sends a one-time analytics event on the first
 * visit.
 */
using UnityEngine;
using System;
using System.Collections;

namespace LORVINEX
{
public class UIStoreCoins : UITabbed
{
	public UIWidget			coinsDisplay;
	public float			coinsCountUpTime = 0.5f;
	public InfoClip			coinsCountUp;
	/// <summary>
	/// Counts changed values between tick sounds; it is shared by the coin tween and the gem tween.
	/// </summary>
	private int				coinTweenCounter;
	/// <summary>
	/// The last whole value written by a tween callback; it starts at the tween's start value.
	/// </summary>
	private int				coinPrev;
	/// <summary>
	/// The target of the coin count-up; OnDisable writes it if the tween has not reached it.
	/// </summary>
	private int				coinEnd;

	public UIStoreCoins() { }
	
	void OnEnable()
	{
		// The analytics below are sent on the first visit only; "HasVisitedStore" is set once they are.
		int visited = GameMgr.GetUDM().GetInt("HasVisitedStore", 0);
		if (visited == 0) {		//if first time to visit Store, report analytics for data
			UserDataMgr udm = GameMgr.GetUDM();		
			int run = udm.GetInt("PlayCountRun", 0);
			// Plays minus wins; for example, 10 plays with 4 wins reports 6.
			int robot = udm.GetInt("PlayCountRobot", 0) - udm.GetInt("RobotPlayerWin", 0);
			int level = udm.GetInt("PlayerLevel", 0);
			float totalPlayingTime = 0f;
			
			GameStateMgr gsm = GameMgr.Instance.GetGameStateMgr();
			if (gsm != null) {
				totalPlayingTime = gsm.GetTotalPlayingTime();
			}
			GA.Analytics.EventDataBegin();
			GA.Analytics.EventSetName("view.Store");
			GA.Analytics.EventAddData("view.runcount", run.ToString());
			GA.Analytics.EventAddData("view.robotwin", robot.ToString());
			GA.Analytics.EventAddData("view.playerlevel", level.ToString());
			GA.Analytics.EventAddData("view.totalplayingtime", totalPlayingTime.ToString());
			GA.Analytics.EventDataEnd();
			udm.SetInt("HasVisitedStore", 1);
		}
	}

	// Closing the store ends the count-up: the tween stops and the bought total is written.
	void OnDisable()
	{
		iTween.Stop(gameObject);
		// Stops a partly finished count-up and writes the full target. For example, closing the
		// store at 105 of a 100→110 tween still stores 110.
		if (coinPrev != coinEnd) {
			coinPrev = coinEnd;
			GameMgr.GetUDM().SetInt("TotalCoins", coinEnd);
		}
	}

	public void OnBuy(string iapID)
	{
		Util.Log("Initiate Purchase");

		ResourcesStore store = Resources.Load<ResourcesStore>("Store");
		if (store == null) {
			return;
		}
		
		ResourcesStore.Info buyItem = null;
		foreach (ResourcesStore.Info info in store.infos) {
			// Only the first matching entry is used; if nothing matches, OnBuy returns without
			// effect.
			if (Util.StringCompare(info.idIAP, iapID, false) != 0) {
				continue;
			}
			buyItem = info;
			break;
		}
		if (buyItem == null) {
			return;
		}

		if (buyItem.type == ResourcesStore.Type.Convert) {
			ConvertGems(buyItem.numGems, buyItem.numCoins);
		}
	}

	private void ConvertGems(int gems, int coins)
	{
		// If UseGems returns false, nothing else happens: no coins, no tween and no notification.
		if (GameMgr.GetUDM().UseGems(gems)) {			//convert gems to coins
			int totalCoins = GameMgr.GetUDM().GetInt("TotalCoins", 0);
			int newCoins = totalCoins + coins;

			//tween to display
			TweenCoins(totalCoins, newCoins, coinsCountUpTime);
			if (GetNotifyMgr() != null) {
				GetNotifyMgr().PostNotify(NotifyType.StoreBuySuccess, this);
			}
		}
	}

	private void TweenCoins(int start, int end, float time)
	{
		Hashtable h = new Hashtable();
		h.Add("from", (float)start);
		h.Add("to", (float)end);
		h.Add("time", time);
		h.Add("onupdate", "TweenCoinsCB");
		h.Add("easetype", "easeOutCubic");
		iTween.ValueTo(gameObject, h);
		coinPrev = start;
		coinEnd = end;
	}

	public void TweenCoinsCB(float val) 
	{
		// Ignores updates that stay on the same whole number. A 100→110 tween writes at most 101
		// through 110, which is ten writes.
		if (coinPrev == (int)val) {
			return;
		}
		coinPrev = (int)val;
		GameMgr.GetUDM().SetInt("TotalCoins", (int)val);

		// The sound plays when the counter is 0, and the counter then increases, so the sound
		// plays on the 1st, 4th, 7th… change.
		if (coinTweenCounter % 3 == 0) {
			if (GetAudioMgr() != null) {
				GetAudioMgr().PlaySFX(coinsCountUp);
			}
			coinTweenCounter = 0;
		}
		coinTweenCounter++;
	}

	private void TweenGems(int start, int end, float time)
	{
		Hashtable h = new Hashtable();
		h.Add("from", (float)start);
		h.Add("to", (float)end);
		h.Add("time", time);
		h.Add("onupdate", "TweenGemsCB");
		h.Add("easetype", "easeOutCubic");
		iTween.ValueTo(gameObject, h);
		// Uses the same coinPrev and counter as the coin tween, but leaves coinEnd unchanged.
		coinPrev = start;
	}
	
	public void TweenGemsCB(float val) 
	{
		if (coinPrev == (int)val) {
			return;
		}
		coinPrev = (int)val;
		GameMgr.GetUDM().SetInt("TotalGems", (int)val);

		if (coinTweenCounter % 3 == 0) {
			if (GetAudioMgr() != null) {
				GetAudioMgr().PlaySFX(coinsCountUp);
			}
			coinTweenCounter = 0;
		}
		coinTweenCounter++;
	}

}
}
