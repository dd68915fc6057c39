// The engine's part for roads and rails: the road tool a tap on a road opens, roads paid per cell; rails laid with the
// rail tool, a model per shape of track and a crossing with its barrier clip over a road; the train station with its platform
// cells, its locomotive and wagon.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		public const int RoadCost = 2;
		public const int RailCost = 3, StationCost = 10;
		public BuildingAsset roadTool, rail, railTool, station;
		public BuildingCategory railCategory;
		public ProductAsset tickets;

		void MakeRailData()
		{
			// A road is built at once for its cost; a tap on one opens the road tool, which lays up to 6 roads in one drag.
			BuildingComponentAsset_Build roadBuild = BuildOf(road);
			roadBuild.actionTime = -1;
			roadBuild.actionCost.mainCosts.Add(new ProductAmount(coins, RoadCost));
			var tool = Asset<BuildingComponentAsset_RoadTool>("roadtool_tool");
			tool.roadAsset = road;
			tool.roadTiles = 6;
			tool.placementColor = Color.green;
			GameObject roadToolTile = Prefabs.Tile("PathTile");
			tool.placementMesh = roadToolTile;
			tool.menuButtonList = new List<MenuButtonData> { ButtonOf("accept"), ButtonOf("reject") };
			roadTool = Building("roadtool", 1, 1, tool);
			roadTool.serializeObject = false;
			Child<RoadTool>("Tool", roadTool.model.transform);
			road.GetSubAsset<BuildingComponentAsset_Road>().roadTool = roadTool;

			// A rail takes the expansion layer of its cell, built at once for its cost; its track model follows the rails
			// next to it (north, south, west, east), with a crossing model over a road. Track cells are unusable ground.
			AddValues(globalValues.usageEnumData, "unusable");
			builderAsset.townMapConfigAsset.cellUsageList.Add(new TownMapCellUsage { tag = new UsageEnum { Value = "unusable" }, color = Color.red });
			var track = Asset<BuildingComponentAsset_RailRoad>("rail_railroad");
			track.railRoadTiles = new List<BuildingComponentAsset_RailRoad.RailroadTiles>();
			track.railTileWithRoad = new List<BuildingComponentAsset_RailRoad.RailroadTiles>();
			track.terrainTiles = new List<BuildingComponentAsset_RailRoad.RailroadTerrainTiles>();
			foreach (string mask in new[] { "0000", "1000", "0100", "0010", "0001", "1100", "0011", "1010", "1001", "0110", "0101" })
				track.railRoadTiles.Add(new BuildingComponentAsset_RailRoad.RailroadTiles { neighbours = mask, prefab = Prefab("Track" + mask) });
			foreach (string mask in new[] { "1100", "0011" })
				track.railTileWithRoad.Add(new BuildingComponentAsset_RailRoad.RailroadTiles { neighbours = mask, prefab = Prefabs.Crossing("Crossing" + mask) });
			// The crossing clip's states are named as the triggers the track reads them by.
			track.lowerBarrierTrigger = "LowerBarrier";
			track.raiseBarrierTrigger = "RaiseBarrier";
			track.barrierTimeProperty = "BarrierTime";
			rail = Building("rail", 1, 1, InstantBuild("rail", RailCost, coins), track);
			rail.buildingLayer = BuildingLayer.expansion;
			Obj("Center", rail.model.transformObject).transform.localPosition = new Vector3(0.5f, 0f, 0.5f);

			var railToolComponent = Asset<BuildingComponentAsset_RailRoadTool>("railtool_tool");
			railToolComponent.railRoadAsset = rail;
			railToolComponent.placementColor = Color.green;
			railToolComponent.placementMesh = roadToolTile;
			railToolComponent.menuButtonList = tool.menuButtonList;
			railTool = Building("railtool", 1, 1, railToolComponent);
			railTool.serializeObject = false;
			Child<RailRoadTool>("Tool", railTool.model.transform);
			track.railRoadTool = railTool;

			// The station: a platform of two cells running west-east, joined to the track beyond each end; it sells
			// tickets while a train runs its loop. Its train is a locomotive and one wagon of seated passengers.
			tickets = Product("tickets");
			builderAsset.productList.Add(tickets);
			var prod = Asset<BuildingComponentAsset_ProdSimple>("station_prod");
			prod.mainProduct = new ProductAmount(tickets, 4);
			prod.productionTime = 60;
			var stationComponent = Asset<BuildingComponentAsset_TrainStation>("station_station");
			stationComponent.railLayer = BuildingLayer.expansion;
			stationComponent.maxWagons = 1;
			GameObject wagon = Prefabs.Wagon("Wagon");
			stationComponent.train = new List<GameObject> { Prefabs.Wagon("Locomotive"), wagon, wagon };
			stationComponent.peepPrefabs = new List<GameObject> { Prefab("Passenger") };
			station = Building("station", 1, 2, InstantBuild("station", StationCost, coins), prod, stationComponent);
			Prefabs.Station(station.model);
			// The rails themselves are laid with the tool only; a hidden category lets the saved ones load.
			railCategory = Category("rails", true, railTool, station);
			builderAsset.categoryList.Add(railCategory);
			builderAsset.categoryList.Add(Category("track", false, rail));
		}
	}

	public static partial class Prefabs
	{
		/// <summary>A flat tile with a renderer, coloured by the path tools to show a cell valid or not.</summary>
		public static GameObject Tile(string name)
		{
			GameObject go = Prefab(name);
			go.AddComponent<MeshRenderer>().material = new Material(new Shader("Tile"));
			return go;
		}

		/// <summary>A rail over a road, with its barrier's clip: up until the train's trigger lowers it for five seconds, then raised.</summary>
		public static GameObject Crossing(string name)
		{
			GameObject go = Prefab(name);
			var clip = new RuntimeAnimatorController { name = "Barrier" };
			clip.AddState("Up");
			clip.AddState("LowerBarrier", 5f);
			clip.AddState("RaiseBarrier", 1f);
			clip.AddTransition(null, "LowerBarrier", "LowerBarrier");
			clip.AddTransition("LowerBarrier", null, "RaiseBarrier");
			clip.AddTransition("RaiseBarrier", null, "Up");
			go.AddComponent<Animator>().runtimeAnimatorController = clip;
			go.AddComponent<AnimationCoordinator>();
			return go;
		}

		/// <summary>A locomotive, or a wagon with two seats.</summary>
		public static GameObject Wagon(string name)
		{
			GameObject go = Prefab(name);
			if (name == "Locomotive") { go.AddComponent<TrainActor>(); return go; }
			go.AddComponent<WagonActor>();
			var seats = go.AddComponent<WagonHelper>();
			seats.seats = new List<Transform> { Obj("Seat1", go.transform).transform, Obj("Seat2", go.transform).transform };
			return go;
		}

		/// <summary>
		/// The station's model: its helper with the platform's rail points in the middle of its two cells and the link points
		/// in the middle of the cells west and east of it, and its arrival clip.
		/// </summary>
		public static void Station(BuildingModel model)
		{
			var helper = model.gameObject.AddComponent<TrainStationHelper>();
			foreach (string e in new[] { "trainPrepareToLeave", "trainPrepareToEnter", "stationDoorOpen", "stationDoorClose", "resetTrainStation", "startTrainAnimation" })
				typeof(TrainStationHelper).GetField(e).SetValue(helper, new UnityEvent());
			helper.railCells = new List<Transform>();
			helper.linkPosition = new List<Transform>();
			for (int i = -1; i <= 2; i++)
			{
				bool isRail = i == 0 || i == 1;
				var point = Child<TrainStationRail>(isRail ? "Rail" + i : "Link" + i, model.transform);
				point.transform.localPosition = new Vector3(i + 0.5f, 0f, 0.5f);
				point.trainStation = helper;
				point.isRail = isRail;
				(isRail ? helper.railCells : helper.linkPosition).Add(point.transform);
			}
			model.gameObject.AddComponent<StationClip>();
		}
	}

	/// <summary>
	/// Stands in for the station's arrival clip, which trainPrepareToEnter starts as the train comes near: it runs once the
	/// train stands at the platform, its events half a second apart open the doors, let the riders off and new ones on, close
	/// the doors and call the conductor, and its end sends the train on its next lap. resetTrainStation stops it.
	/// </summary>
	public class StationClip : MonoBehaviour
	{
		Coroutine m_clip;

		void Awake()
		{
			var helper = GetComponent<TrainStationHelper>();
			helper.trainPrepareToEnter.AddListener(() => m_clip = StartCoroutine(Arrival(helper)));
			helper.resetTrainStation.AddListener(() => StopCoroutine(m_clip));
		}

		IEnumerator Arrival(TrainStationHelper helper)
		{
			TrainActor train = BuildingComponent_TrainStation.GetTrainOnRail(GetComponentInParent<BuildingComponent_TrainStation>().railPathID);
			while (train != null && train.enabled) yield return null;
			if (train == null) yield break;
			foreach (Action call in new Action[] { helper.DoorOpen, helper.HidePeeps, helper.ShowRandomPeeps, helper.DoorClose, helper.ConductorAvailable, helper.StartTrain })
			{
				yield return new WaitForSeconds(0.5f);
				call();
			}
		}
	}
}
