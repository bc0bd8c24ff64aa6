/*
 * Shows and hides main screen UI elements named in the comma-separated Show and Hide lists. Hide
 * "All" hides the whole main screen, and Show "All" makes every main screen token visible.
 * Otherwise only the listed items are toggled. A "!" in the other list makes the toggle exclusive,
 * so every unlisted main screen token gets the opposite state.
 */
namespace com.raldaRex.dv8.game {
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using com.raldaRex.dv8.core;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class ScenarioToggleUI : ScenarioLogic {
	public string showItems;
	public string hideItems;
	public bool noShowItems;
	public bool noHideItems;

	public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData){
		base.LoadData(data, mapData);

		if(data.ContainsKey("Show")){
			showItems = data["Show"].ToString();
		}else{
			showItems = string.Empty;
		}

		if(data.ContainsKey("Hide")){
			hideItems = data["Hide"].ToString();
		}else{
			hideItems = string.Empty;
		}
		// An absent list becomes empty. Both an empty list and "!" mean there is nothing of that
		// kind to toggle.
		this.noShowItems = string.IsNullOrEmpty(showItems) || showItems == "!";
		this.noHideItems = string.IsNullOrEmpty(hideItems) || hideItems == "!";
	}

	public override void OnInput(object data, bool passOutput){
		if(hideItems == "All"){
			GameManager.UI.HideMainScreen();
		}else{
			GameManager.UI.ShowMainScreen();
			if(showItems == "All"){
				ToggleExcludedTokens(GameManager.UI.GetMainScreenTokens(), true);
				GameManager.UI.RefreshMainScreen();
			}else{
				if(!noHideItems){
					string[] itemArray = hideItems.Split(',');
					// Example: with Hide="A,B" and Show="!", A and B are hidden and every other
					// main screen token is shown.
					if(showItems == "!"){
						ToggleExcludedTokens(itemArray, false);
					}else{
						ToggleGroup(itemArray, false);
					}
				}

				if(!noShowItems){
					string[] itemArray = showItems.Split(',');
					if(hideItems == "!"){
						ToggleExcludedTokens(itemArray, true);
					}else{
						ToggleGroup(itemArray, true);
					}
				}
			}
		}
		if(passOutput){
			OnOutput(data);
		}else{
			OnOutput(null);
		}
	}

	/// <summary>
	/// Changes only the listed objects and skips names that match no object.
	/// </summary>
	private void ToggleGroup(string[] items, bool visible){
		foreach(string obj in items){
			GameObject target = UIManager.GetByUnityToken(obj);
			if(target != null){
				target.SetActive(visible);
			}
		}
	}

	private void ToggleExcludedTokens(string[] data, bool listIsVisible){
		List<string> data_list = new List<string>();
		foreach(string s in data){
			data_list.Add(s);
		}
		ToggleExcludedTokens(data_list, listIsVisible);
	}

	/// <summary>
	/// Walks every main screen token, so tokens missing from the list get the opposite visibility.
	/// </summary>
	private void ToggleExcludedTokens(List<string> list, bool listIsVisible){
		List<string> tokens = GameManager.UI.GetMainScreenTokens();
		foreach(string token in tokens){
			GameObject obj = UIManager.GetByUnityToken(token);
			if(obj != null){
				if(list.Contains(token)){
					obj.SetActive(listIsVisible);
				}else{
					obj.SetActive(!listIsVisible);
				}
			}
		}
	}
}
}
