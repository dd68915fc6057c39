/*
 * Turns a list of windows in the asset into building menu buttons. AddMenuButtons adds one button
 * per windowList entry, taking item ids by index from WindowManager.proxyItemIdList.
 * SpecificFunction opens the window at index iParam.
 */
using System;
using System.Collections.Generic;

public class BuildingComponent_WindowProxy : BuildingComponent
{
	public BuildingComponent_WindowProxy ()
	{
	}

	public override void SpecificFunction(int iParam, Type componentType)
	{
		BuildingComponentAsset_WindowProxy compAsset = asset as BuildingComponentAsset_WindowProxy;
		// Negative or out-of-range indices are ignored.
		if (iParam < 0 || iParam >= compAsset.windowList.Count)
		{
			return;
		}

		WindowManager.Instance.OpenWindow(compAsset.windowList[iParam].windowId.Value, 0);
	}

	public override void AddMenuButtons(BuildingMenuAsset menuAsset, List<MenuButtonData> menu)
	{
		BuildingComponentAsset_WindowProxy compAsset = asset as BuildingComponentAsset_WindowProxy;
		for (int i=0; i<compAsset.windowList.Count; i++)
		{
			MenuButtonData data = new MenuButtonData();
			data.sprite = compAsset.windowList[i].icon;
			// proxyItemIdList needs at least as many entries as windowList, or indexing throws.
			data.itemId =  WindowManager.Instance.proxyItemIdList[i];
			data.tutorialId = new TutorialItemIdEnum();
			data.componentType = asset.GetType();
			data.delegateObject = compAsset.windowList[i].delegateObject;
			menu.Add(data);
		}
	}
}
