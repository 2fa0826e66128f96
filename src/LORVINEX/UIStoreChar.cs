/*
 * Runs a store screen with up to five tab panels. Start collects the panels that are assigned into
 * tabSet and opens the character tab. ToggleTab sets the title for the chosen panel, activates
 * that panel and deactivates every other panel. The tab handlers are ignored until OnFinishedShow
 * sets `started`, so taps during the show animation change nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORVINEX
{
public class UIStoreChar : UIBase
{
	public UIPanel tabChar;
	public UIPanel tabWeapon;
	public UIPanel tabPower;
	public UIPanel tabVehicle;
	public UIPanel tabItem;
	public UILabel titleLabel;
	public UIToggle toggleDefault;

	public string titleChar;
	public string titleWeapon;
	public string titlePower;
	public string titleVehicle;
	public string titleItem;

	private bool started = false;
	/// <summary>
	/// Holds only the panels assigned in the inspector; ToggleTab iterates over this list.
	/// </summary>
	private List<UIPanel> tabSet = new List<UIPanel>();

	public UIStoreChar() { }

	public override void Start()
	{
		base.Start();
		if (tabChar) {
			tabSet.Add(tabChar);
		}
		if (tabWeapon) {
			tabSet.Add(tabWeapon);
		}
		if (tabPower) {
			tabSet.Add(tabPower);
		}
		if (tabVehicle) {
			tabSet.Add(tabVehicle);
		}
		if (tabItem) {
			tabSet.Add(tabItem);
		}
		// If tabChar is unassigned, no panel equals it, so every tab is hidden and the title is
		// left unchanged.
		ToggleTab(tabChar);
	}

	public override void OnFinishedShow()
	{
		base.OnFinishedShow();
		started = true;
	}

	private void SetTitleForTab(UIPanel active)
	{
		if (active == null) {
			return;
		}
		if (titleLabel == null) {
			return;
		}
		// A panel that matches none of the five fields keeps the previous title.
		if (active == tabChar) {
			titleLabel.text = titleChar;
		}
		else if (active == tabItem) {
			titleLabel.text = titleItem;
		}
		else if (active == tabVehicle) {
			titleLabel.text = titleVehicle;
		}
		else if (active == tabPower) {
			titleLabel.text = titlePower;
		}
		else if (active == tabWeapon) {
			titleLabel.text = titleWeapon;
		}
		Util.Log("set title " + active.gameObject.name);
	}

	private void ToggleTab(UIPanel active) 
	{
		SetTitleForTab(active);
		foreach (UIPanel p in tabSet) {
			if (p == null) {
				continue;
			}
			if (p.gameObject == null) {
				continue;
			}
			// A panel is shown only when it is the same panel as `active`, so exactly one panel
			// stays visible when `active` is in tabSet.
			bool show = (p == active);
			NGUITools.SetActive(p.gameObject, show);
		}
	}

	public void OnRestorePurchase()
	{
	}

	public void OnTabChar()
	{
		if (started) {
			ToggleTab(tabChar);
		}
	}

	public void OnTabWeapon()
	{
		if (started) {
			ToggleTab(tabWeapon);
		}
	}

	public void OnTabPower()
	{
		if (started) {
			ToggleTab(tabPower);
		}
	}

	public void OnTabVehicle()
	{
		if (started) {
			ToggleTab(tabVehicle);
		}
	}

	public void OnTabItem()
	{
		if (started) {
			ToggleTab(tabItem);
		}
	}
}
}
