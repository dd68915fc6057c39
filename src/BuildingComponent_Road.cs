/*
 * Turns a building into a road painted into the town map's cell data. On move, load or placement
 * it finds its cell from the building position and snapshots that cell as JSON. It then rewrites
 * the cell with a road sprite chosen from its four road neighbours, re-sprites those neighbours
 * and adds a nav mesh tile. Removing or moving the road restores a snapshot and removes the tile.
 * Cells are flat indices into m_townMapCells, with rows of ColumnsEx entries that include the map
 * extension, while neighbour checks work in unextended row and column coordinates.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;


public class BuildingComponent_Road : BuildingComponent {
	/// <summary>
	/// Flat index of the cell this road last painted; -1 until OnChangePosition or AfterLoad sets
	/// it.
	/// </summary>
	public int ilastCell = -1;

	[HideInInspector] public bool updateMesh = true;

	/// <summary>
	/// Pre-road snapshot of the cell. UpdateSprites writes it on an add only when it is empty, and
	/// reads and clears it on a removal.
	/// </summary>
	[TextArea] public string backupString = string.Empty;

	/// <summary>
	/// Snapshot of the cell taken when a position is assigned, before painting; ClearLastCell
	/// writes it back into the old cell on the next move.
	/// </summary>
	private string emptyCellString = string.Empty;

	public override string GetComponentName() {
		return "move";
	}

	public override void OnCreate(BuildingComponentAsset _asset) {
		base.OnCreate(_asset);
	}

	public override string SaveToString() {
		string _ret = string.Empty;
		// Buildings are static, no need to udpate their position
		return _ret;
	}

	public override void LoadFromString(string strVal) {
	}

	public override void AddMenuButtons(BuildingMenuAsset menuAsset, List<MenuButtonData> menu) {
		menu.AddRange(asset.menuButtonList);
		SpecificFunction(0, null);
	}

	/// <summary>
	/// Order matters: the old cell is restored from emptyCellString before that string is
	/// overwritten with the new cell's snapshot. backupString is reset to the same snapshot so the
	/// add in UpdateSprites does not keep the previous cell's terrain.
	/// </summary>
	public override void OnChangePosition(TownMap townMap) {
		base.OnChangePosition(townMap);
		ClearLastCell(townMap, ilastCell);

		// The position is shifted back by one cell size on every axis before lookup, the same
		// expression AfterLoad and UpdateMapCell use, so all three resolve the same cell.
		ilastCell = LevelManager.Instance.townMap.GetCellFromLocalCoord(buildingInstance.transform.localPosition - Vector3.one * LevelManager.Instance.townMap.CellSize);
		emptyCellString = JsonUtility.ToJson(BuildingComponent_Road.Helper.FromMapCell(LevelManager.Instance.townMap.m_townMapCells[ilastCell]), true);
		backupString = emptyCellString;

		UpdateMapCell(townMap, true, true);
	}

	/// <summary>
	/// Undoes the painting at a cell. The parameter shadows the field of the same name.
	/// Neighbouring road cells are re-sprited only after the snapshot is written back, so their
	/// IsRoad check no longer counts this cell as road and their shape drops the link.
	/// </summary>
	private void ClearLastCell(TownMap townMap, Int32 ilastCell) {
		Int32 top = IsRoad(townMap, ilastCell, 0, 1);
		Int32 right = IsRoad(townMap, ilastCell, 1, 0);
		Int32 bottom = IsRoad(townMap, ilastCell, 0, -1);
		Int32 left = IsRoad(townMap, ilastCell, -1, 0);

		if (!string.IsNullOrEmpty(emptyCellString)) {
			BuildingComponent_Road.Helper bh = new BuildingComponent_Road.Helper();
			JsonUtility.FromJsonOverwrite(emptyCellString, bh);
			bh.ToCell(townMap.m_townMapCells[ilastCell]);
		}

		if (top == 1) {
			UpdateSprites(townMap, ilastCell + townMap.ColumnsEx, false, true);
		}

		if (right == 1) {
			UpdateSprites(townMap, ilastCell + 1, false, true);
		}

		if (bottom == 1) {
			UpdateSprites(townMap, ilastCell - townMap.ColumnsEx, false, true);
		}

		if (left == 1) {
			UpdateSprites(townMap, ilastCell - 1, false, true);
		}

		// Converts the flat index to unextended row and column, then adds the extension back for
		// RoadTopQuads. For example, ColumnsEx 20, south 2, west 3 and cell 65 give row 1, column
		// 2, and pass (3, 5).
		int rowCount = ilastCell / townMap.ColumnsEx - townMap.mapExtension.south;
		int columnCount = ilastCell % townMap.ColumnsEx - townMap.mapExtension.west;
		townMap.RestoreTopQuads(rowCount + townMap.mapExtension.south, columnCount + townMap.mapExtension.west);
		townMap.UpdateUVs(townMap.GetSectorByCell(ilastCell), false);
		townMap.RemoveNavMeshTile(ilastCell);
	}

	/// <summary>
	/// Returns 1 when the cell at (offsetX, offsetZ) from iCell lies inside the unextended Rows by
	/// Columns area and has the road cell type, else 0. For example, ColumnsEx 20, south 2, west 3
	/// and cell 65 (row 1, column 2) with offset (1, 0) checks index (1+2)*20+1+2+3 = 66.
	/// </summary>
	private Int32 IsRoad(TownMap townMap, Int32 iCell, Int32 offsetX, Int32 offsetZ) {
		Int32 iRow = iCell / townMap.ColumnsEx - townMap.mapExtension.south;
		Int32 iCol = iCell % townMap.ColumnsEx - townMap.mapExtension.west;

		if (iRow + offsetZ >= townMap.Rows || iRow + offsetZ < 0) {
			return 0;
		}

		if (iCol + offsetX >= townMap.Columns || iCol + offsetX < 0) {
			return 0;
		}

		Int32 iDestCell = (offsetZ + iRow + townMap.mapExtension.south) * townMap.ColumnsEx + offsetX + iCol + townMap.mapExtension.west;
		if (townMap.m_townMapCells[iDestCell].cellType.tag.Value == BuildingManager.Instance.roadCellType.Value) {
			return 1;
		}

		return 0;
	}

	/// <summary>
	/// Holds the cell fields that road painting changes and is round-tripped through JsonUtility.
	/// Cell types are stored as tags and resolved back through the level's townMapConfig on
	/// restore.
	/// </summary>
	[Serializable]
	public class Helper {
		public TerrainTypeEnum cellType;
		public TerrainTypeEnum cellTypeBlue;
		public Int32 iSprite;
		public Int32 iSpriteBlue;
		public Int32 iBlendSprite;
		public Int32 blendMode;
		public Boolean rotateMainSprite;

		public static BuildingComponent_Road.Helper FromMapCell(TownMapCell cell) {
			return new BuildingComponent_Road.Helper() {
				       cellType = cell.cellType.tag,
				       cellTypeBlue = cell.cellTypeBlue.tag,
				       iSprite = cell.iSprite,
				       iSpriteBlue = cell.iSpriteBlue,
				       iBlendSprite = cell.iBlendSprite,
				       blendMode = cell.blendMode,
				       rotateMainSprite = cell.rotateMainSprite
			       };
		}

		public void ToCell(TownMapCell cell) {
			TownMap townMap = LevelManager.Instance.townMap;
			cell.cellType = townMap.townMapConfig.GetCellType(cellType.Value);
			cell.cellTypeBlue = townMap.townMapConfig.GetCellType(cellTypeBlue.Value);
			cell.iSprite = iSprite;
			cell.iSpriteBlue = iSpriteBlue;
			cell.iBlendSprite = iBlendSprite;
			cell.blendMode = blendMode;
			cell.rotateMainSprite = rotateMainSprite;
		}
	}

	/// <summary>
	/// Repaints one cell. It returns without change unless the cell's object carries a
	/// BuildingInstance; a bridge road handles its own update, and other buildings without a road
	/// component are skipped. Neighbour flags come from IsRoad unless forceNeighbours supplies
	/// them, and GetRoadItems maps them to the sprite group, blend sprite and blend mode.
	/// </summary>
	public void UpdateSprites(TownMap townMap, Int32 iCell, Boolean updateConnections, Boolean bAdd, Boolean forceNeighbours = false, Int32 FNorth = 0,
	                          Int32 FSouth = 0, Int32 FWest = 0, Int32 FEast = 0, Boolean updateUV = true) {
		if (townMap.m_townMapCells[iCell].gameObject == null) {
			return;
		}

		BuildingInstance bi = townMap.m_townMapCells[iCell].gameObject.GetComponent<BuildingInstance>();
		if (bi == null) {
			return;
		}

		BuildingComponent_BridgeRoad bridgeComponent = bi.GetComponent<BuildingComponent_BridgeRoad>();
		if (bridgeComponent != null) {
			bridgeComponent.UpdateMapCell(townMap, bAdd);
			return;
		}

		BuildingComponent_Road bcm = bi.GetComponent<BuildingComponent_Road>();
		if (bcm == null) {
			return;
		}

		// bcm is the road on iCell and may not be this component. Its asset picks the sprites, but
		// the backup read and written below belongs to this component.
		BuildingComponentAsset_Road road = bcm.asset as BuildingComponentAsset_Road;

		int north;
		int east;
		int south;
		int west;
		if (forceNeighbours) {
			north = FNorth;
			east = FEast;
			south = FSouth;
			west = FWest;
		}
		else {
			north = IsRoad(townMap, iCell, 0, 1);
			east = IsRoad(townMap, iCell, 1, 0);
			south = IsRoad(townMap, iCell, 0, -1);
			west = IsRoad(townMap, iCell, -1, 0);
		}

		int gameMapSprite = 0;
		int blendMode = 0;
		int group = 0;
		road.GetRoadItems(townMap, north, east, south, west, out group, out gameMapSprite, out blendMode);

		if (bAdd) {
			// The backup is written once per cell (a move takes the new cell's), so repeated adds
			// keep the original terrain rather than the road state.
			if (string.IsNullOrEmpty(backupString)) {
				backupString = JsonUtility.ToJson(BuildingComponent_Road.Helper.FromMapCell(townMap.m_townMapCells[iCell]), true);
			}

			// The blue layer takes the previous type and sprite only when the cell is not already
			// road, so repainting a road cell keeps the stored underlay.
			if (townMap.m_townMapCells[iCell].cellType.tag != BuildingManager.Instance.roadCellType) {
				townMap.m_townMapCells[iCell].cellTypeBlue = townMap.m_townMapCells[iCell].cellType;
				townMap.m_townMapCells[iCell].iSpriteBlue = townMap.m_townMapCells[iCell].iSprite;
			}

			townMap.m_townMapCells[iCell].iBlendSprite = gameMapSprite;
			townMap.m_townMapCells[iCell].cellType = townMap.townMapConfig.GetCellType(BuildingManager.Instance.roadCellType.Value);
			townMap.m_townMapCells[iCell].iSprite = group;
			townMap.m_townMapCells[iCell].blendMode = blendMode;
			townMap.m_townMapCells[iCell].rotateMainSprite = true;
		}
		else {
			// A removal restores and clears the backup once; a later removal with an empty backup
			// leaves the cell unchanged.
			if (!string.IsNullOrEmpty(backupString)) {
				BuildingComponent_Road.Helper bh = new BuildingComponent_Road.Helper();
				JsonUtility.FromJsonOverwrite(backupString, bh);
				backupString = string.Empty;
				bh.ToCell(townMap.m_townMapCells[iCell]);
			}
		}

		int rowCount = iCell / townMap.ColumnsEx - townMap.mapExtension.south;
		int columnCount = iCell % townMap.ColumnsEx - townMap.mapExtension.west;
		townMap.RestoreTopQuads(rowCount + townMap.mapExtension.south, columnCount + townMap.mapExtension.west);

		// Callers can pass false to skip the sector UV refresh; the neighbour calls below keep the
		// default.
		if (updateUV) {
			townMap.UpdateUVs(townMap.GetSectorByCell(iCell), false);
		}

		// Each neighbouring road is re-sprited with bAdd true and no further recursion, so a
		// change reaches one ring of cells and the neighbours stay road.
		if (updateConnections) {
			if (north == 1) {
				UpdateSprites(townMap, iCell + townMap.ColumnsEx, false, true);
			}

			if (east == 1) {
				UpdateSprites(townMap, iCell + 1, false, true);
			}

			if (south == 1) {
				UpdateSprites(townMap, iCell - townMap.ColumnsEx, false, true);
			}

			if (west == 1) {
				UpdateSprites(townMap, iCell - 1, false, true);
			}
		}
	}

	/// <summary>
	/// Locates this building's cell and refreshes any rail model on the cell's expansion layer. It
	/// then repaints the cell and its road neighbours, and unless updateNavMesh is false, adds or
	/// removes the cell's nav mesh tile and rebuilds the nav mesh.
	/// </summary>
	public void UpdateMapCell(TownMap townMap, Boolean bAdd, Boolean updateNavMesh = true) {
		int iCell = townMap.GetCellFromLocalCoord(buildingInstance.transform.localPosition - Vector3.one * townMap.CellSize);
		GameObject go = townMap.m_townMapCells[iCell].GetObjectBylayer(BuildingLayer.expansion);
		if (go != null) {
			BuildingComponent_RailRoad bc = go.GetComponent<BuildingComponent_RailRoad>();
			if (bc != null) {
				bc.UpdateRailModelSelf();
			}
		}
		
		UpdateSprites(townMap, iCell, true, bAdd);
		
		if(!updateNavMesh) return;
		if (bAdd) {
			townMap.AddNavMeshTile(iCell);
		}
		else {
			townMap.RemoveNavMeshTile(iCell);
		}

		townMap.UpdateNavMesh(false);
		
	}

	/// <summary>
	/// Outside the map editor the model object is deactivated, leaving the painted cell sprites to
	/// show the road.
	/// </summary>
	public void HideModel() {
		if(MapEditor.Instance == null){
			buildingInstance.model.transformObject.gameObject.SetActive(false);	
		}
	}

	/// <summary>
	/// updateMesh, hidden from the inspector, lets acceptance skip the nav mesh step.
	/// </summary>
	public override void OnAccept(TownMap townMap) {
		base.OnAccept(townMap);
		HideModel();
		UpdateMapCell(townMap, true, updateMesh);
	}

	/// <summary>
	/// Recomputes ilastCell and snapshots the cell before painting it. Unlike OnChangePosition,
	/// backupString is left as it is here.
	/// </summary>
	public override void AfterLoad() {
		base.AfterLoad();
		HideModel();
		ilastCell = LevelManager.Instance.townMap.GetCellFromLocalCoord(buildingInstance.transform.localPosition - Vector3.one * LevelManager.Instance.townMap.CellSize);
		emptyCellString = JsonUtility.ToJson(BuildingComponent_Road.Helper.FromMapCell(LevelManager.Instance.townMap.m_townMapCells[ilastCell]), true);
		UpdateMapCell(LevelManager.Instance.townMap, true);
	}

	/// <summary>
	/// Restores the cell from backupString, re-sprites neighbouring roads and removes the cell's
	/// nav mesh tile.
	/// </summary>
	public override void OnRemove() {
		UpdateMapCell(LevelManager.Instance.townMap, false);
	}

	/// <summary>
	/// The tap is consumed without action while a BuildTool exists, or when it closes an open main
	/// HUD. Otherwise it spawns the asset's road tool as a suspended building at this position and
	/// registers it. It seeds the tool from this position and makes it the selected temporary
	/// building, with the normal-state menu open.
	/// </summary>
	public override bool ProcessTap() {
		if (BuildTool.Instance || CloseMainHud() == true) {
			return true;
		}
		
		BuildingInstance bi = BuildingInstance.CreateInstance((asset as BuildingComponentAsset_Road).roadTool, transform.position, 0,
		                                                      LevelManager.Instance.townMap.gameObject);
		// Post-increment: the tool takes the current id and the counter moves on for the next
		// building.
		bi.id = BuildingManager.Instance.m_crtBuildingId++;
		bi.SetName();
		bi.SetSuspended(true);
		BuildingManager.Instance.buildingList.Add(bi);
		
		BuildingComponent_RoadTool bct = bi.GetComponent<BuildingComponent_RoadTool>();
		bct.InitFromObject(transform.position);
		bct.selectedObject = bi;
		BuildingManager.Instance.m_tempBuilding = bi;
		BuildingManager.Instance.SelectBuilding(bi);
		BuildingMenu.Instance.Open(BuildingManager.Instance.GetMenuItems(BuildingManager.Instance.buildingStates.normalState, bi), true);
		return true;
	}
	
	/// <summary>
	/// Returns true only when it actually closed an open HUD, which ends the tap.
	/// </summary>
	private Boolean CloseMainHud() {
		if (MainGameObject.Instance.hudObject.IsOpen()) {
			MainGameObject.Instance.hudObject.Close();
			return true;
		}
		return false;
	}
}
