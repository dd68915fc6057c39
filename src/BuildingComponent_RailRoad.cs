/*
 * Keeps one rail tile on the town map. It claims a grid cell, works out which of its four
 * neighbouring cells hold linkable rails, picks a track prefab and terrain texture from a
 * four-digit neighbour key, and instantiates that prefab under the building model. Placing, moving
 * and removing each free or claim the cell, ask the adjacent rails to rebuild their own models,
 * and then rebuild train paths and trains through the static UpdateRailRoadLinks. The neighbour
 * flags are saved as that same four-digit string, and AfterLoad rebuilds the model from them
 * without rescanning the map. Geometry that carries an AnimationCoordinator gets raise and lower
 * barrier states, which shrink or grow a carving NavMeshObstacle across the track.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.AI;

public class BuildingComponent_RailRoad : BuildingComponent
{
	[HideInInspector]
	public GameObject cellOldObject;

	/// <summary>
	/// Link flags in the order north, south, west, east, each 0 or 1 as IsNeighbour returns them.
	/// The four digits joined together form the key for the tile and terrain lookups and the save
	/// string, e.g. north and south linked gives "1100".
	/// </summary>
	public int[] neighbours = new int[4];

	[HideInInspector]
	public bool isHorizontalRail;

	/// <summary>
	/// Cell usage saved when this rail claimed its cell, and written back when the cell is freed.
	/// </summary>
	TownMapCellUsage lastCellUsage;
	/// <summary>
	/// Prefab chosen by GetModelByNeighbours or by the no-neighbour fallback; currentGeometry is
	/// its live instance and is destroyed before each rebuild.
	/// </summary>
	GameObject railGeometry;
	GameObject currentGeometry;

	Animator animator;

	/// <summary>
	/// Local coordinate of the cell this rail currently claims, so OnChangePosition can free the
	/// old cell after the transform has already moved.
	/// </summary>
	Vector3 lastPosition;

	bool dragStarted;

	public BuildingComponent_RailRoad()
	{

	}

	public override string GetComponentName()
	{
		return "RailRoad";
	}

	public override void OnCreate(BuildingComponentAsset _asset)
	{
		base.OnCreate(_asset);
	}

	/// <summary>
	/// Claims the cell and rebuilds geometry from the loaded neighbour flags instead of recomputing
	/// them, then regenerates the train links and records the claimed cell in lastPosition.
	/// </summary>
	public override void AfterLoad()
	{
		base.AfterLoad();

		TownMap townMap = GetTownMap();
		int iCell = GetCurrentCell();

		UpdateCell( townMap, iCell, true );

		animator = GetComponent<Animator>();

		UpdateRailModelSelf();

		UpdateRailRoadLinks();

		lastPosition = townMap.WorldToLocal(transform.position - Vector3.one * townMap.CellSize);
	}
		
	/// <summary>
	/// Paints the terrain sprite for a neighbour key on this rail's cell. It does nothing when the
	/// cell's regular object slot is filled, when the asset is not a rail asset, or when no terrain
	/// tile matches the key. The parameter is the four-digit key and hides the neighbours field.
	/// </summary>
	void SetTerrainTexture(string neighbours)
	{
		int iXCell, iZCell;
		TownMap townMap = GetTownMap();
		townMap.GetCellFromLocalCoord(townMap.WorldToLocal(transform.position - Vector3.one * townMap.CellSize), out iXCell, out iZCell);

		int iCell = GetCurrentCell();
		if( townMap.m_townMapCells[iCell].gameObject )
		{
			return;
		}

		BuildingComponentAsset_RailRoad asset = this.asset as BuildingComponentAsset_RailRoad;
		if( asset == null )
		{
			return;
		}

		BuildingComponentAsset_RailRoad.RailroadTerrainTiles railroadTerrainTiles = asset.terrainTiles.Find(x => x.neighbours == neighbours);
		if( railroadTerrainTiles == null )
		{
			return;
		}

		// The cell's top quad is reset before the new sprite goes on, and UVs are refreshed only
		// for the sector that holds the cell.
		townMap.RestoreTopQuads( iXCell, iZCell, 1, 1 );
		townMap.SetSprite(iXCell, iZCell, 1, 1, railroadTerrainTiles.terrain, railroadTerrainTiles.mask, (int)railroadTerrainTiles.Rotation);

		townMap.UpdateUVs(townMap.GetSectorByCell(iCell), false);
	}

	public override void OnMenuReject()
	{
		base.OnMenuReject();
		dragStarted = false;
		UpdateRailRoadLinks();
	}

	/// <summary>
	/// Expects at least four characters, each a single decimal digit, as SaveToString writes them;
	/// shorter input throws from Substring and a non-digit throws from Parse.
	/// </summary>
	public override void LoadFromString(string strVal)
	{
		neighbours[0] = System.Int32.Parse(strVal.Substring(0, 1));
		neighbours[1] = System.Int32.Parse(strVal.Substring(1, 1));
		neighbours[2] = System.Int32.Parse(strVal.Substring(2, 1));
		neighbours[3] = System.Int32.Parse(strVal.Substring(3, 1));
	}

	public override string SaveToString()
	{
		string csv = neighbours[0].ToString() + neighbours[1].ToString() + neighbours[2].ToString() + neighbours[3].ToString();
		return csv;
	}

	/// <summary>
	/// The first call of a drag only sets dragStarted. Each later call tells the train on this
	/// rail's waypoint that the track changed. A suspended instance does neither.
	/// </summary>
	public override void OnDrag()
	{
		base.OnDrag();
		if (IsSuspended)
		{
			return;
		}

		if (dragStarted == false)
		{
			dragStarted = true;
		}
		else
		{
			if (BuildingComponent_TrainStation.trainStations == null)
			{
				return;
			}

			TrainActor trainActor = null;
			if (currentGeometry)
			{
				trainActor = BuildingComponent_TrainStation.GetTrainOnRail(currentGeometry.transform.parent.GetComponent<VehicleWaypoint>());
			}
			
			if( trainActor )
			{
				trainActor.RailRoadChanged();
			}
		}

	}

	/// <summary>
	/// Moves the rail in two halves. First the old cell, read from lastPosition, is freed, its old
	/// neighbours rebuild against the emptied cell, links are regenerated and the old terrain quad
	/// is restored. Then lastPosition is refreshed, the model and flags are recomputed at the new
	/// spot, the new cell is claimed, the new neighbours rebuild and links are regenerated again.
	/// The old-side UpdateNeighbours must run before UpdateRailModel, because UpdateRailModel
	/// overwrites the neighbours array it reads.
	/// </summary>
	public override void OnChangePosition(TownMap townMap)
	{
		base.OnChangePosition(townMap);

		TrainActor trainActor = BuildingComponent_TrainStation.GetTrainOnRail(currentGeometry.transform.parent.GetComponent<VehicleWaypoint>());

		if( trainActor )
		{
			trainActor.RailRoadChanged();
		}

		int iCell = townMap.GetCellFromLocalCoord(lastPosition);
		UpdateCell(townMap, iCell, false);
		UpdateNeighbours(townMap, iCell, neighbours[0], neighbours[1], neighbours[2], neighbours[3]);

		UpdateRailRoadLinks();

		RestoreQuad( townMap, lastPosition );

		lastPosition = townMap.WorldToLocal(transform.position - Vector3.one * townMap.CellSize);
		UpdateRailModel();

		iCell = townMap.GetCellFromLocalCoord(lastPosition);
		UpdateCell(townMap, iCell, true);
		UpdateNeighbours(townMap, iCell, neighbours[0], neighbours[1], neighbours[2], neighbours[3]);

		UpdateRailRoadLinks();
	}

	/// <summary>
	/// Init claims the cell and recomputes the flags, so the UpdateNeighbours call after it uses
	/// the freshly computed links.
	/// </summary>
	public override void OnAccept(TownMap townMap)
	{
		base.OnAccept(townMap);

		dragStarted = false;

		Init();

		UpdateNeighbours(townMap, GetCurrentCell(), neighbours[0], neighbours[1], neighbours[2], neighbours[3]);

		lastPosition = townMap.WorldToLocal(transform.position - Vector3.one * townMap.CellSize);
	}

	/// <summary>
	/// Frees the cell before notifying the neighbours, so their IsNeighbour checks no longer find
	/// this rail and they rebuild without a link to it.
	/// </summary>
	public override void OnRemove()
	{
		base.OnRemove();

		TownMap townMap = GetTownMap();
		int iCell = GetCurrentCell();

		UpdateCell( townMap, iCell, false );

		TrainActor trainActor = BuildingComponent_TrainStation.GetTrainOnRail(currentGeometry.transform.parent.GetComponent<VehicleWaypoint>());
		if( trainActor )
		{
			trainActor.RailRoadChanged();
		}

		UpdateNeighbours(townMap, iCell, neighbours[0], neighbours[1], neighbours[2], neighbours[3]);
	}

	/// <summary>
	/// Resets the terrain quad under the removed rail, warns the train on its waypoint again and
	/// regenerates all rail links.
	/// </summary>
	public override void AfterRemove()
	{
		TownMap townMap = GetTownMap();
		RestoreQuad(townMap, townMap.WorldToLocal(transform.position - Vector3.one * townMap.CellSize));
		TrainActor trainActor = BuildingComponent_TrainStation.GetTrainOnRail(currentGeometry.transform.parent.GetComponent<VehicleWaypoint>());
		if( trainActor )
		{
			trainActor.RailRoadChanged();
		}

		UpdateRailRoadLinks();
	}

	/// <summary>
	/// Unlike SetTerrainTexture, refreshes UVs for the whole map rather than for one sector.
	/// </summary>
	void RestoreQuad( TownMap townMap, Vector3 localPosition )
	{
		int iXCell, iZCell;
		townMap.GetCellFromLocalCoord(localPosition, out iXCell, out iZCell);

		townMap.RestoreTopQuads(iXCell, iZCell, 1, 1);
		townMap.UpdateUVs(false);
	}

	public override void OnSuspend()
	{
		base.OnSuspend();
	}

	/// <summary>
	/// Drives the crossing animator with the barrier time and the lower trigger named by the asset.
	/// The NavMesh obstacle always starts growing, even when there is no geometry or animator.
	/// </summary>
	public void DoRoadBarrier(float time)
	{
		if (currentGeometry)
		{
			Animator anim = currentGeometry.GetComponent<Animator>();

			if (anim !=null)
			{
				BuildingComponentAsset_RailRoad asset = this.asset as BuildingComponentAsset_RailRoad;
				anim.SetFloat(asset.barrierTimeProperty, time);
				anim.SetTrigger(asset.lowerBarrierTrigger);
			}

		

		}
		LowerBarrierCollision();

	}

	public void RaiseBarrierCollision()
	{
		StartCoroutine(I_RaiseBarrierCollision());
	}

	public void LowerBarrierCollision()
	{
		StartCoroutine(I_LowerBarrierCollision());
	}

	/// <summary>
	/// Grows a carving box obstacle across the track over about one second: along z for a
	/// horizontal rail, along x otherwise. Each frame the remaining time drops by deltaTime and the
	/// size becomes one minus that time, so after 0.25 s the box is 0.25 deep. The obstacle is
	/// created on first use with its centre at (0.5, 1, 0.5).
	/// </summary>
	IEnumerator I_LowerBarrierCollision()
	{
		NavMeshObstacle obstacle = GetComponent<NavMeshObstacle>();

		float collisionSetupTime = 1.0f;

		if (obstacle == null)
		{
			obstacle = gameObject.AddComponent<NavMeshObstacle>();
			obstacle.shape = NavMeshObstacleShape.Box;
			obstacle.center = new Vector3(0.5f, 1.0f, 0.5f);
			obstacle.carving = true;
		}

		obstacle.enabled = true;

		while(collisionSetupTime >= 0.0f)
		{
			collisionSetupTime -= Time.deltaTime;

			if (isHorizontalRail == true)
			{
				obstacle.size = new Vector3(1.0f, 1.0f, 1.0f - collisionSetupTime);
			}
			else
			{
				obstacle.size = new Vector3(1.0f - collisionSetupTime, 1.0f, 1.0f);
			}

			yield return 0;
		}

	}


	/// <summary>
	/// Reverses the lowering: the same axis shrinks from 1 to 0 over about one second, and then the
	/// obstacle is disabled. It reads the obstacle that I_LowerBarrierCollision added and never
	/// creates one.
	/// </summary>
	IEnumerator I_RaiseBarrierCollision()
	{
		NavMeshObstacle obstacle = GetComponent<NavMeshObstacle>();

		float collisionSetupTime = 1.0f;

		collisionSetupTime = 1.0f;

		while(collisionSetupTime >= 0.0f)
		{
			collisionSetupTime -= Time.deltaTime;

			if (isHorizontalRail == true)
			{
				obstacle.size = new Vector3(1.0f, 1.0f, collisionSetupTime);
			}
			else
			{
				obstacle.size = new Vector3(collisionSetupTime, 1.0f, 1.0f);
			}

			yield return 0;
		}

		obstacle.enabled = false;
	}


	/// <summary>
	/// Claims the current cell for this rail. Each claim needs a release before the next one,
	/// because a second claim would store the unusable usage as the one to restore.
	/// </summary>
	public void UpdateCell()
	{
		UpdateCell(GetTownMap(), GetCurrentCell(), true);
	}

	/// <summary>
	/// Checks all four sides with no two-link cap and no ignore flags, unlike the overload below;
	/// west and est get the -1 and +1 x offsets.
	/// </summary>
	public void Neighbours(int hasMaxNeighbours, out int north, out int south, out int west, out int est)
	{
		TownMap townMap = LevelManager.Instance.townMap;
		int iCell = townMap.GetCellFromLocalCoord(townMap.WorldToLocal(transform.position - Vector3.one * townMap.CellSize));

		north = IsNeighbour(townMap, iCell, 0, 1, hasMaxNeighbours);
		south = IsNeighbour(townMap, iCell, 0, -1, hasMaxNeighbours);
		west = IsNeighbour(townMap, iCell, -1, 0, hasMaxNeighbours);
		est = IsNeighbour(townMap, iCell, 1, 0, hasMaxNeighbours);
	}

	/// <summary>
	/// Fills the link flags in a fixed priority: north, then south, then west only if there are
	/// fewer than two links so far, then east on the same test, so no cell reports more than two
	/// links. Example: rails to the north and south give 1, 1, and the sides are skipped even if a
	/// rail sits west. With ignoreSelf, each neighbour is checked with its side facing this cell
	/// ignored, so that side does not count against hasMaxNeighbours.
	/// </summary>
	public void Neighbours(TownMap townMap, int iCell, int hasMaxNeighbours, out int north, out int south, out int west, out int est, bool ignoreSelf = false)
	{
		int count = 0;

		west = 0;
		est = 0;

		if (ignoreSelf == true)
		{
			north = IsNeighbour(townMap, iCell, 0, 1, hasMaxNeighbours, 0, 1);
			count += north;

			south = IsNeighbour(townMap, iCell, 0, -1, hasMaxNeighbours, 1, 0);
			count += south;

			if (count < 2)
			{
				west = IsNeighbour(townMap, iCell, -1, 0, hasMaxNeighbours, 0, 0, 0, 1);
				count += west;
			}

			if (count < 2)
			{
				est = IsNeighbour(townMap, iCell, 1, 0, hasMaxNeighbours, 0, 0, 1, 0);
			}
		}
		else
		{
			north = IsNeighbour(townMap, iCell, 0, 1, hasMaxNeighbours);
			count += north;

			south = IsNeighbour(townMap, iCell, 0, -1, hasMaxNeighbours);
			count += south;

			if (count < 2)
			{
				west = IsNeighbour(townMap, iCell, -1, 0, hasMaxNeighbours);
				count += west;
			}

			if (count < 2)
			{
				est = IsNeighbour(townMap, iCell, 1, 0, hasMaxNeighbours);
			}
		}
	}

	/// <summary>
	/// Rebuilds geometry from the stored flags without rescanning the map. forceRoad picks the
	/// rail-with-road tile set and skips the terrain texture; without it, the texture for the
	/// stored key is painted.
	/// </summary>
	public void UpdateRailModelSelf(bool forceRoad = false)
	{
		TownMap townMap = GetTownMap();
		int iCell = GetCurrentCell();

		GetModelByNeighbours(townMap, iCell, neighbours[0], neighbours[1], neighbours[2], neighbours[3], forceRoad);
		string csv = neighbours[0].ToString() + neighbours[1].ToString() + neighbours[2].ToString() + neighbours[3].ToString();
		if (forceRoad == false)
		{
			SetTerrainTexture(csv);
		}

		if (railGeometry != null)
		{
			if (currentGeometry != null)
			{
				Destroy(currentGeometry);
			}

			BuildingComponentAsset_RailRoad asset = this.asset as BuildingComponentAsset_RailRoad;

			BuildingModel model = GetComponentInChildren<BuildingModel>();
			// The prefab's own position works as an offset from the model's first child, and the
			// instance is parented there so it moves with the building.
			currentGeometry = GameObject.Instantiate(railGeometry, model.transformObject.GetChild(0).position + railGeometry.transform.position, railGeometry.transform.rotation);
			currentGeometry.transform.SetParent(model.transformObject.GetChild(0));

			AnimationCoordinator animCoordinator = currentGeometry.GetComponent<AnimationCoordinator>();

			// Geometry without an AnimationCoordinator gets no barrier states.
			if (animCoordinator == null)
			{
				return;
			}

			// Each state is keyed by the asset's trigger name: entering raise starts the obstacle
			// shrinking and entering lower starts it growing. Replacing stateDataList discards any
			// states the instance already had.
			AnimationCoordinator.StateData raiseBarrierAnimationState = new AnimationCoordinator.StateData();
			AnimationCoordinator.StateData lowerBarrierAnimationState = new AnimationCoordinator.StateData();

			UnityEvent onRaiseState = new UnityEvent();
			UnityEvent onLowerState = new UnityEvent();

			onRaiseState.AddListener(RaiseBarrierCollision);
			onLowerState.AddListener(LowerBarrierCollision);

			raiseBarrierAnimationState.data = asset.raiseBarrierTrigger;
			raiseBarrierAnimationState.enterStateEvent = onRaiseState; 
			raiseBarrierAnimationState.exitStateEvent = new UnityEvent(); 

			lowerBarrierAnimationState.data = asset.lowerBarrierTrigger;
			lowerBarrierAnimationState.enterStateEvent = onLowerState; 
			lowerBarrierAnimationState.exitStateEvent = new UnityEvent(); 

			animCoordinator.stateDataList = new List<AnimationCoordinator.StateData>();
			animCoordinator.stateDataList.Add(raiseBarrierAnimationState);
			animCoordinator.stateDataList.Add(lowerBarrierAnimationState);
		}
	}

	/// <summary>
	/// Rescans the map, stores the result in neighbours and rebuilds geometry. A neighbour already
	/// joined to more than one rail is not linked; when ignoreSelf is set, its side facing this
	/// cell is left out of that count. With no links at all, the first entry of railRoadTiles and
	/// the key "0000" are used and the rail counts as not horizontal. UpdateNeighbours calls this
	/// on adjacent rails with ignoreSelf.
	/// </summary>
	public void UpdateRailModel( bool ignoreSelf = false )
	{
		if( LevelManager.Instance == null )
		{
			return;
		}

		TownMap townMap = LevelManager.Instance.townMap;
		if (townMap == null)
		{
			return;
		}

		BuildingComponentAsset_RailRoad asset = this.asset as BuildingComponentAsset_RailRoad;
		if( asset == null )
		{
			return;
		}

		int iCell = townMap.GetCellFromLocalCoord(townMap.WorldToLocal(transform.position - Vector3.one * townMap.CellSize));

		int north, south, est, west;
		Neighbours(townMap, iCell, 1, out north, out south, out est, out west, ignoreSelf );

		int iCount = (north + south + est + west);
		if( iCount > 0 )
		{
			GetModelByNeighbours(townMap, iCell, north, south, est, west );
			string csv = north.ToString() + south.ToString() + est.ToString() + west.ToString();
			SetTerrainTexture(csv);
		}
		else
		{
			railGeometry = asset.railRoadTiles[0].prefab;
			SetTerrainTexture("0000");

			isHorizontalRail = false;
		}

		neighbours[0] = north;
		neighbours[1] = south;
		neighbours[2] = est;
		neighbours[3] = west;

		if( railGeometry != null )
		{
			if( currentGeometry != null )
			{
				Destroy(currentGeometry);
			}

			BuildingModel model = GetComponentInChildren<BuildingModel>();
			// Same instantiation and barrier wiring as in UpdateRailModelSelf.
			currentGeometry = GameObject.Instantiate(railGeometry, model.transformObject.GetChild(0).position + railGeometry.transform.position, railGeometry.transform.rotation);
			currentGeometry.transform.SetParent(model.transformObject.GetChild(0));

			AnimationCoordinator animCoordinator = currentGeometry.GetComponent<AnimationCoordinator>();

			if (animCoordinator == null)
			{
				return;
			}

			AnimationCoordinator.StateData raiseBarrierAnimationState = new AnimationCoordinator.StateData();
			AnimationCoordinator.StateData lowerBarrierAnimationState = new AnimationCoordinator.StateData();

			UnityEvent onRaiseState = new UnityEvent();
			UnityEvent onLowerState = new UnityEvent();

			onRaiseState.AddListener(RaiseBarrierCollision);
			onLowerState.AddListener(LowerBarrierCollision);

			raiseBarrierAnimationState.data = asset.raiseBarrierTrigger;
			raiseBarrierAnimationState.enterStateEvent = onRaiseState; 
			raiseBarrierAnimationState.exitStateEvent = new UnityEvent(); 

			lowerBarrierAnimationState.data = asset.lowerBarrierTrigger;
			lowerBarrierAnimationState.enterStateEvent = onLowerState; 
			lowerBarrierAnimationState.exitStateEvent = new UnityEvent(); 

			animCoordinator.stateDataList = new List<AnimationCoordinator.StateData>();
			animCoordinator.stateDataList.Add(raiseBarrierAnimationState);
			animCoordinator.stateDataList.Add(lowerBarrierAnimationState);
		}

	}

	/// <summary>
	/// When a regular-layer object shares the cell, any corner shape is refused: a north or south
	/// link together with a west or east link. Example: flags "1010" give 1 + 1 &gt; 1 at the first
	/// test and return false, while "1100" passes all four tests.
	/// </summary>
	bool CanBeOnRoad()
	{
		int iCell = GetCurrentCell();

		GameObject obj = GetTownMap().m_townMapCells[iCell].GetObjectBylayer(BuildingLayer.regular);
		if( obj )
		{
			if( neighbours[0] + neighbours[2] > 1 )
			{
				return false;
			}
			if( neighbours[0] + neighbours[3] > 1 )
			{
				return false;
			}
			if( neighbours[1] + neighbours[2] > 1 )
			{
				return false;
			}
			if( neighbours[1] + neighbours[3] > 1 )
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Returns -1 when there is no level or map. Otherwise it returns the cell under the transform,
	/// offset back by one cell size on every axis, the same mapping used across this class.
	/// </summary>
	public int GetCurrentCell()
	{
		TownMap townMap = GetTownMap();
		if (townMap == null)
		{
			return -1;
		}

		return townMap.GetCellFromLocalCoord(townMap.WorldToLocal(transform.position - Vector3.one * townMap.CellSize));
	}

	TownMap GetTownMap() 
	{
		if( LevelManager.Instance == null )
		{
			return null;
		}

		TownMap townMap = LevelManager.Instance.townMap;
		if( townMap == null )
		{
			return null;
		}

		return townMap;
	}

	void Init()
	{
		TownMap townMap = GetTownMap();
		if (townMap == null)
		{
			return;
		}

		int iCell = GetCurrentCell();
		UpdateCell(townMap, iCell, true);

		UpdateRailModel();

		animator = GetComponent<Animator>();
	}

	/// <summary>
	/// Returns the number of links, from 0 to 4; e.g. "1100" gives 2.
	/// </summary>
	public int GetNeighbours( out int north, out int south, out int west, out int est )
	{
		north = neighbours[0];
		south = neighbours[1];
		west = neighbours[2];
		est = neighbours[3];

		return north + south + west + est;
	}

	/// <summary>
	/// Each nonzero flag drops that side from the sum, so IsNeighbour can skip the side of a
	/// neighbour that points back at the cell asking.
	/// </summary>
	public int GetNeighbours(int ignoreNorth = 0, int ingnoreSouth = 0, int ignoreWest = 0, int ignoreEst = 0)
	{
		int count = 0;

		if (ignoreNorth == 0)
		{
			count += neighbours[0];
		}

		if (ingnoreSouth == 0)
		{
			count += neighbours[1];
		}

		if (ignoreWest == 0)
		{
			count += neighbours[2];
		}

		if (ignoreEst == 0)
		{
			count += neighbours[3];
		}

		return count;
	}

	/// <summary>
	/// Picks railGeometry for the north-south-west-east key; isHorizontalRail is set even before
	/// the asset check. The rail-with-road list is used when forceRoad is set or the cell's regular
	/// object has a road component, and a key missing from that list leaves railGeometry as it was.
	/// Every other case uses the plain railRoadTiles list.
	/// </summary>
	void GetModelByNeighbours(TownMap townMap, int iCell, int northNeighbour, int southNeighbour, int westNeighbour, int eastNeighbour, bool forceRoad = false)
	{
		string neighbours = northNeighbour.ToString() + southNeighbour.ToString() + westNeighbour.ToString() + eastNeighbour.ToString();

		BuildingComponentAsset_RailRoad asset = this.asset as BuildingComponentAsset_RailRoad;
		isHorizontalRail = (westNeighbour + eastNeighbour > 0) ? true : false; 

		if ( asset == null )
		{
			return;
		}

		if( townMap.m_townMapCells[iCell].gameObject || forceRoad == true)
		{
			BuildingComponent_Road road = null;
			if( forceRoad == false )
			{
				road = townMap.m_townMapCells[iCell].gameObject.GetComponent<BuildingComponent_Road>();
			}
			if( road || forceRoad == true)
			{
				BuildingComponentAsset_RailRoad.RailroadTiles obj = asset.railTileWithRoad.Find(x => x.neighbours == neighbours);
				if( obj == null )
				{
					return;
				}
				
				railGeometry = obj.prefab;
				return;
			}
		}

		BuildingComponentAsset_RailRoad.RailroadTiles railroadTilesInfo = asset.railRoadTiles.Find(x => x.neighbours == neighbours);
		railGeometry = railroadTilesInfo.prefab;
	}

	/// <summary>
	/// For each flagged side, rebuilds the rail in the adjacent cell with ignoreSelf. North and
	/// south are one map row (ColumnsEx cells) up or down, and east and west are one cell along the
	/// row. Cells whose layer object has no rail component are left alone.
	/// </summary>
	void UpdateNeighbours(TownMap townMap, int iCell, int northNeighbour, int southNeighbour, int westNeighbour, int eastNeighbour)
	{
		int iCellZ = iCell / townMap.ColumnsEx - townMap.mapExtension.south;
		int iCellX = iCell % townMap.ColumnsEx - townMap.mapExtension.west;

		if ( northNeighbour == 1)
		{
			if (townMap.m_townMapCells[iCell + townMap.ColumnsEx].GetObjectBylayer(asset.buildingAsset.buildingLayer) != null)
			{
				BuildingComponent_RailRoad go = townMap.m_townMapCells[iCell + townMap.ColumnsEx].GetObjectBylayer(asset.buildingAsset.buildingLayer).GetComponent<BuildingComponent_RailRoad>();
				if (go != null)
				{
					go.UpdateRailModel( true );
				}
			}
		}

		if ( eastNeighbour == 1)
		{
			if (townMap.m_townMapCells[iCell + 1].GetObjectBylayer(asset.buildingAsset.buildingLayer) != null)
			{
				BuildingComponent_RailRoad go = townMap.m_townMapCells[iCell + 1].GetObjectBylayer(asset.buildingAsset.buildingLayer).GetComponent<BuildingComponent_RailRoad>();
				if (go != null)
				{
					go.UpdateRailModel( true );
				}
			}
		}

		if ( southNeighbour == 1)
		{
			if (townMap.m_townMapCells[iCell - townMap.ColumnsEx].GetObjectBylayer(asset.buildingAsset.buildingLayer) != null)
			{
				BuildingComponent_RailRoad go = townMap.m_townMapCells[iCell - townMap.ColumnsEx].GetObjectBylayer(asset.buildingAsset.buildingLayer).GetComponent<BuildingComponent_RailRoad>();
				if (go != null)
				{
					go.UpdateRailModel( true );
				}
			}
		}

		if ( westNeighbour == 1)
		{
			if (townMap.m_townMapCells[iCell - 1].GetObjectBylayer(asset.buildingAsset.buildingLayer) != null)
			{
				BuildingComponent_RailRoad go = townMap.m_townMapCells[iCell - 1].GetObjectBylayer(asset.buildingAsset.buildingLayer).GetComponent<BuildingComponent_RailRoad>();
				if (go != null)
				{
					go.UpdateRailModel( true );
				}
			}
		}
	}

	/// <summary>
	/// Adding stores the cell's previous layer object and usage, puts this rail in the layer slot
	/// and marks the cell unusable. Removing clears the slot and puts the stored usage back.
	/// </summary>
	void UpdateCell(TownMap townMap, int iCell, bool bAdd)
	{
		if (bAdd)
		{
			cellOldObject = townMap.m_townMapCells[iCell].GetObjectBylayer(asset.buildingAsset.buildingLayer);
			lastCellUsage = townMap.m_townMapCells[iCell].cellUsage;

			UpdateMapCell( townMap, iCell, this.gameObject, asset.buildingAsset.buildingLayer );

			townMap.m_townMapCells[iCell].cellUsage = townMap.townMapConfig.GetCellUsage("unusable");
		}
		else
		{
			UpdateMapCell( townMap, iCell, null, asset.buildingAsset.buildingLayer );
			townMap.m_townMapCells[iCell].cellUsage = lastCellUsage;
		}
	}

	/// <summary>
	/// Static. Regenerates the shared train path, destroys the lead object of every train list
	/// whose first entry has a TrainActor, and asks the first station to update all trains. Nothing
	/// happens when no station list exists, and the last step is skipped when the list is empty.
	/// </summary>
	public static void UpdateRailRoadLinks()
	{
		if (BuildingComponent_TrainStation.trainStations == null)
		{
			return;
		}

		BuildingComponent_TrainStation.RegeneratePath();

		foreach( List<GameObject> gameObjectList in BuildingComponent_TrainStation.trainActors )
		{
			if( gameObjectList.Count > 0 && gameObjectList[0].GetComponent<TrainActor>() )
			{
				gameObjectList[0].GetComponent<TrainActor>().DestroyTrain();
			}
		}

		if( BuildingComponent_TrainStation.trainStations.Count > 0 )
		{
			BuildingComponent_TrainStation.trainStations[0].station.UpdateAllTrains();
		}
	}

	/// <summary>
	/// Only the regular and expansion layers have a cell slot; any other layer leaves the cell
	/// untouched.
	/// </summary>
	void UpdateMapCell( TownMap townMap, int iCell, GameObject refObject, BuildingLayer layer )
	{
		switch( layer )
		{
		case BuildingLayer.regular:
			townMap.m_townMapCells[iCell].gameObject = refObject;
			break;
		case BuildingLayer.expansion:
			townMap.m_townMapCells[iCell].expansionObject = refObject;
			break;
		}
	}

	/// <summary>
	/// Returns 1 when the cell at the offset can link to iCell, else 0. Cell indices cover the
	/// extended grid, so the row and column are first shifted into map coordinates and checked
	/// against Rows and Columns. Example: ColumnsEx 20, south extension 2 and west extension 3 turn
	/// iCell 65 into row 1, column 2; offset (0, 1) gives index (1 + 1 + 2) * 20 + (2 + 3) = 85,
	/// one row above.
	/// </summary>
	int IsNeighbour(TownMap townMap, int iCell, int offsetX, int offsetZ, int hasMaxNeighbours, int ignoreNorth = 0, int ingnoreSouth = 0, int ignoreWest = 0, int ignoreEst = 0)
	{
		int iCellZ = iCell / townMap.ColumnsEx - townMap.mapExtension.south;
		int iCellX = iCell % townMap.ColumnsEx - townMap.mapExtension.west;

		if (iCellZ + offsetZ >= townMap.Rows || iCellZ + offsetZ < 0 || iCellX + offsetX >= townMap.Columns || iCellX + offsetX < 0)
		{
			return 0;
		}

		int index = (offsetZ + iCellZ + townMap.mapExtension.south) * ((townMap.ColumnsEx)) + (offsetX + iCellX + townMap.mapExtension.west);
		BuildingComponent_RailRoad obj = null;

		RailRoadTool tool = null;
		if (BuildTool.Instance)
		{
			tool = BuildTool.Instance as RailRoadTool;
		}

		// An empty layer slot ends the check unless a RailRoadTool is active, because a cell the
		// tool is still planning can also count as a link.
		if (townMap.m_townMapCells[index].GetObjectBylayer(asset.buildingAsset.buildingLayer) == null && !tool)
		{
			return 0;
		}

		if (townMap.m_townMapCells[index].GetObjectBylayer(asset.buildingAsset.buildingLayer) != null)
		{
			obj = townMap.m_townMapCells[index].GetObjectBylayer(asset.buildingAsset.buildingLayer).GetComponent<BuildingComponent_RailRoad>();
		}

		// A hasMaxNeighbours of -1 turns the limit off. Otherwise a built rail, or a planned tool
		// cell, with more links than the limit is not linked.
		if (hasMaxNeighbours != -1)
		{
			if ((obj && hasMaxNeighbours < obj.GetNeighbours(ignoreNorth, ingnoreSouth, ignoreWest, ignoreEst))
				|| (tool && tool.IsCell(index) && hasMaxNeighbours < tool.CellNeighboursCount(index, ignoreNorth, ingnoreSouth, ignoreWest, ignoreEst)))
			{
				obj = null;
			}
		}

		if (obj != null || (tool && tool.IsCell(index) && tool.CellHasObject(index) && hasMaxNeighbours >= tool.CellNeighboursCount(index, ignoreNorth, ingnoreSouth, ignoreWest, ignoreEst)))
		{
			return 1;
		}
		else
		{
			// A train station in the regular slot links only when it lists this rail's own cell as
			// a link cell.
			BuildingComponent_TrainStation trainStation = null;
			if( townMap.m_townMapCells[index].gameObject != null )
			{
				trainStation = townMap.m_townMapCells[index].gameObject.GetComponent<BuildingComponent_TrainStation>();
			}

			if (trainStation != null && trainStation.IsLinkCell(iCell))
			{
				return 1;
			}
		}

		return 0;
	}

	/// <summary>
	/// Returns the existing child waypoint, or adds one to the model's first child; the result is
	/// null only when there is no model.
	/// </summary>
	public VehicleWaypoint GetWaypoint()
	{
		VehicleWaypoint waypoint = GetComponentInChildren<VehicleWaypoint>();
		if( waypoint != null )
		{
			return waypoint;
		}

		BuildingModel model = GetComponentInChildren<BuildingModel>();
		if (model == null)
		{
			return null;
		}

		return model.transformObject.GetChild(0).gameObject.AddComponent<VehicleWaypoint>();
	}

	/// <summary>
	/// Every tap is consumed. While a build tool is active, or when the HUD was open and has just
	/// been closed, nothing else happens. Otherwise a suspended rail-road tool building is created
	/// at this rail's position with the next building id, added to the list, started from this
	/// position, made the temporary building, selected and given its normal-state menu.
	/// </summary>
	public override bool ProcessTap()
	{
		if (BuildTool.Instance || CloseMainHud() == true)
		{
			return true;
		}

		BuildingInstance prevTool = BuildingInstance.CreateInstance((asset as BuildingComponentAsset_RailRoad).railRoadTool, transform.position, 0, LevelManager.Instance.townMap.gameObject);

		prevTool.id = BuildingManager.Instance.m_crtBuildingId++;
		prevTool.SetName();

		prevTool.SetSuspended(true);
		BuildingManager.Instance.buildingList.Add(prevTool);

		BuildingComponent_RailRoadTool comp = prevTool.GetComponent<BuildingComponent_RailRoadTool>();
		comp.InitFromObject(transform.position);

		BuildingManager.Instance.m_tempBuilding = prevTool;

		BuildingManager.Instance.SelectBuilding(prevTool, true);
		BuildingMenu.Instance.Open(BuildingManager.Instance.GetMenuItems(BuildingManager.Instance.buildingStates.normalState, prevTool), true);

		return true;
	}

	/// <summary>
	/// Reports whether it closed the HUD, so a tap that only closes the HUD does nothing more.
	/// </summary>
	bool CloseMainHud()
	{
		if (MainGameObject.Instance.hudObject.IsOpen())
		{
			MainGameObject.Instance.hudObject.Close();
			return true;
		}

		return false;
	}



}
