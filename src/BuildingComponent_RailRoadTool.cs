/*
 * Wraps a child RailRoadTool as a placeable building. Creating it starts the tool and places a
 * first tile, accepting builds the drawn rails, and a menu reject or the specific menu action
 * resets and closes the tool. Nothing is saved, and a loaded instance closes its tool one frame
 * after loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BuildingComponent_RailRoadTool : BuildingComponent
{
	public BuildingComponent_RailRoadTool()
	{

	}

	public override string GetComponentName()
	{
		return "RailRoadTool";
	}

	public override void OnCreate(BuildingComponentAsset _asset)
	{
		base.OnCreate( _asset );

		RailRoadTool railRoadTool = GetComponentInChildren<RailRoadTool>();
		railRoadTool.Init( _asset as BuildingComponentAsset_RailRoadTool );
		railRoadTool.PlaceFirtsTile();
	}

	public override string SaveToString()
	{
		string csv = string.Empty;
		return csv;
	}

	public override void LoadFromString(string strVal)
	{

	}

	public override void AddMenuButtons(BuildingMenuAsset menuAsset, List<MenuButtonData> menu)
	{
		menu.AddRange(asset.menuButtonList);
	}

	public override void SpecificFunction(int iParam, Type componentType)
	{
		base.SpecificFunction(iParam, componentType);

		RailRoadTool tool = GetComponentInChildren<RailRoadTool>();

		tool.ResetRailRoad(true);
		tool.Close();

	}

	public override void OnAccept(TownMap townMap)
	{
		base.OnAccept(townMap);

		RailRoadTool tool = GetComponentInChildren<RailRoadTool>();
		tool.CreateRailRoad();
	}

	public override void AfterLoad()
	{
		base.AfterLoad();

		StartCoroutine(I_Remove());
	}

	/// <summary>
	/// The yield moves the close to the next frame instead of running it inside AfterLoad.
	/// </summary>
	IEnumerator I_Remove()
	{
		yield return 0;
		RailRoadTool tool = GetComponentInChildren<RailRoadTool>();
		tool.Close();

	}


	public void InitFromObject(Vector3 startPos)
	{
		buildingInstance.Select(false, true);

		RailRoadTool tool = GetComponentInChildren<RailRoadTool>();

		if (tool == null)
		{
			return;
		}

		tool.Init(asset as BuildingComponentAsset_RailRoadTool);

		// The start cell is frozen before the tool places its first piece at startPos, which
		// ProcessTap on a rail passes as that rail's position.
		tool.freezFirstPosition = true;
		tool.PlaceRailRoadAt(startPos, true);

	}

	public override void OnMenuReject()
	{
		base.OnMenuReject();

		RailRoadTool tool = GetComponentInChildren<RailRoadTool>();
		tool.ResetRailRoad(false);
		tool.Close();
	}
}
