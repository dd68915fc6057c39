/*
 * Wraps a child RoadTool for drawing roads. Creation places the first tile, and InitFromObject
 * starts a road at a tapped road's position. Acceptance builds the road, while the specific
 * function or a menu rejection resets and closes the tool. It saves nothing, and after a load it
 * closes the tool one frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class BuildingComponent_RoadTool : BuildingComponent {
	[HideInInspector] public BuildingInstance selectedObject;

	public override string GetComponentName() {
		return "RoadTool";
	}

	public override void OnCreate(BuildingComponentAsset _asset) {
		base.OnCreate(_asset);
		RoadTool tool = GetComponentInChildren<RoadTool>();
		tool.Init(_asset as BuildingComponentAsset_RoadTool);
		tool.PlaceFirtsTile();
	}

	public override string SaveToString() {
		string _ret = string.Empty;

		return _ret;
	}

	public override void LoadFromString(string strVal) {
	}

	public override void AddMenuButtons(BuildingMenuAsset menuAsset, List<MenuButtonData> menu) {
		menu.AddRange(asset.menuButtonList);
	}

	public override void SpecificFunction(int iParam, Type componentType) {
		base.SpecificFunction(iParam, componentType);
		RoadTool tool = GetComponentInChildren<RoadTool>();
		tool.ResetRoad();
		tool.Close();
	}


	public override void OnAccept(TownMap townMap) {
		base.OnAccept(townMap);
		RoadTool tool = GetComponentInChildren<RoadTool>();
		tool.CreateRoad();
	}

	public override void AfterLoad() {
		base.AfterLoad();
		StartCoroutine(I_Remove());
	}

	/// <summary>
	/// Yields once, so the close runs on the next frame rather than inside AfterLoad.
	/// </summary>
	private IEnumerator I_Remove() {
		yield return 0;
		RoadTool tool = GetComponentInChildren<RoadTool>();
		tool.Close();
	}

	/// <summary>
	/// Returns quietly when there is no child RoadTool; freezFirstPosition is set before the first
	/// placement at startPos.
	/// </summary>
	public void InitFromObject(Vector3 startPos) {
		buildingInstance.Select(false, true);

		RoadTool tool = GetComponentInChildren<RoadTool>();
		if (tool == null) {
			return;
		}

		tool.Init(asset as BuildingComponentAsset_RoadTool);
		tool.freezFirstPosition = true;
		tool.PlaceRoadAt(startPos);
	}

	public override void OnMenuReject() {
		base.OnMenuReject();
		RoadTool tool = GetComponentInChildren<RoadTool>();
		// Rejection passes false to ResetRoad, unlike the default call in SpecificFunction.
		tool.ResetRoad(false);
		tool.Close();
	}
}
