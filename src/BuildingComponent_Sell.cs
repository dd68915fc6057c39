/*
 * Builds a sell building's menu. The menu asset's default buttons for this component come first
 * when the asset lists none of its own or asks for defaults.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingComponent_Sell : BuildingComponent {
	public override string GetComponentName() {
		return "sell";
	}

	public override void OnCreate(BuildingComponentAsset _asset) {
		base.OnCreate(_asset);
	}

	public override void AddMenuButtons(BuildingMenuAsset menuAsset, List<MenuButtonData> menu) {
		if (asset.menuButtonList.Count == 0 || asset.includeDefaultMenuButtons) {
			menu.AddRange(menuAsset.GetMenuForComponent(asset.GetType()));
		}
		menu.AddRange(asset.menuButtonList);
	}
}
