using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>The player's steps with the path tools: a tap on a road or rail opens its tool, a finger drags the path.</summary>
static class Rails
{
	/// <summary>Puts the finger down on the first cell, drags it over the others and lifts it, through the input manager.</summary>
	public static void Drag(params (int row, int column)[] cells)
	{
		ParkWorld.Frames(30);
		Input.mousePosition = Screen(cells[0]);
		Input.SetMouseButton(0, true);
		ParkWorld.Frames(2);
		foreach (var cell in cells.Skip(1))
		{
			Input.mousePosition = Screen(cell);
			ParkWorld.Frames(1);
		}
		Input.SetMouseButton(0, false);
		ParkWorld.Frames(2);
	}

	static Vector2 Screen((int row, int column) cell) { return Gfx2DInputManager.Instance.canvas.CanvasToScreen(Builder.CellPoint(cell.row, cell.column)); }

	public static int Count(BuildingAsset asset) { return BuildingManager.Instance.buildingList.Count(b => b.buildingAsset == asset); }

	public static TownMapCell Cell(int row, int column) { return Builder.Map.m_townMapCells[row * Builder.Map.ColumnsEx + column]; }

	public static GameObject At(int row, int column) { return Cell(row, column).gameObject; }

	public static BuildingComponent_RailRoad RailAt(int row, int column)
	{
		GameObject go = Cell(row, column).expansionObject;
		return go == null ? null : go.GetComponent<BuildingComponent_RailRoad>();
	}

	/// <summary>Drops the rail tool on the first cell, fixes its start there with a touch and drags the rails to the last.</summary>
	public static void LayRails(int row, int column, int toRow, int toColumn)
	{
		Builder.Drop(GameSetup.data.railTool, row, column);
		Drag((row, column));
		Drag((row, column), (toRow, toColumn));
		Assert.True(Builder.Press("accept"));
	}

	/// <summary>
	/// The loop of the train: rails from (5,7) west to (5,west) and north to (7,west), then from (5,7) north to (7,7) and
	/// from (7,west) east to (7,4) with the tool a tap on a rail opens; the station between (7,4) and (7,7) is dragged out of
	/// the build list last, onto its cell on the screen, and accepted after a frame. West of column 4 the loop crosses the road.
	/// </summary>
	public static BuildingComponent_TrainStation LoopWithStation(int west = 4)
	{
		ClearTrains();
		LayRails(5, 7, 7, west);
		if (west < 4)
		{
			Builder.Tap(7, west);
			Drag((7, west), (7, 4));
			Assert.True(Builder.Press("accept"));
		}
		Builder.Tap(5, 7);
		Drag((5, 7), (7, 7));
		Assert.True(Builder.Press("accept"));
		Hud.Press("Build");
		Hud.Category("rails");
		Assert.True(new Rect(0f, 0f, UnityEngine.Screen.width, UnityEngine.Screen.height).Contains(Screen((7, 5))));
		Hud.DragOut("station", Screen((7, 5)));
		BuildingInstance station = Builder.Buildings.m_tempBuilding;
		ParkWorld.Frames(1);
		Assert.True(Builder.Press("accept"));
		return station.GetComponent<BuildingComponent_TrainStation>();
	}

	/// <summary>The train statics as a new program starts them (the same process runs every test).</summary>
	public static void ClearTrains()
	{
		BuildingComponent_TrainStation.trainStations.Clear();
		BuildingComponent_TrainStation.trainActors.Clear();
	}

	public static string Track(int row, int column) { return RailAt(row, column).SaveToString(); }

	/// <summary>The riders shown on the train's first wagon, one on a seat or none.</summary>
	public static int Riders(TrainActor train) { return train.wagons[0].GetComponent<WagonHelper>().seats.Count(s => s.childCount > 0 && s.GetChild(0).gameObject.activeSelf); }
}

public class RailTests
{
	[Fact]
	public void DraggingTheRoadToolFromARoadAndAcceptingBuildsAndPaysARoadOnEachNewCell()
	{
		using (new ParkWorld())
		{
			Builder.Tap(5, 3);
			Assert.True(BuildTool.Instance is RoadTool);
			// The build button waits while the tool's menu is up.
			Hud.Press("Build");
			Assert.False(Hud.Main.currentState.IsOpen());
			Rails.Drag((5, 3), (6, 3), (7, 3));
			Assert.Equal(3, ((RoadTool)BuildTool.Instance).assetTiles.Count(t => t.valid));
			Assert.True(Builder.Press("accept"));

			Assert.Null(BuildTool.Instance);
			Assert.Equal(6, Rails.Count(GameSetup.data.road));
			Assert.Equal(0, Rails.Count(GameSetup.data.roadTool));
			Assert.Equal("road", Rails.At(7, 3).GetComponent<BuildingInstance>().buildingAsset.id);
			Assert.Equal(100 - 2 * GameData.RoadCost, Builder.Coins);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void DroppingTheRailToolAndDraggingLaysPaidRailsWhoseTrackTurnsWithThePath()
	{
		using (new ParkWorld())
		{
			Rails.LayRails(5, 7, 7, 4);
			Assert.Null(BuildTool.Instance);
			Assert.Equal(6, Rails.Count(GameSetup.data.rail));
			Assert.Equal(100 - 6 * GameData.RailCost, Builder.Coins);
			// North, south, west, east: the corner at (5,4) joins north and east, the ends one side each.
			Assert.Equal("0010", Rails.Track(5, 7));
			Assert.Equal("0011", Rails.Track(5, 5));
			Assert.Equal("1001", Rails.Track(5, 4));
			Assert.Equal("0100", Rails.Track(7, 4));
			ParkWorld.Frames(1);
			Transform geometry = Rails.RailAt(5, 4).buildingInstance.model.transformObject.GetChild(0);
			Assert.Equal(1, geometry.childCount);
			Assert.StartsWith("Track1001", geometry.GetChild(0).name);
			// A tap on a rail opens the tool there; the build button leaves its menu up.
			Builder.Tap(5, 5);
			Hud.Press("Build");
			Assert.True(Builder.Press("reject"));
			Assert.Null(BuildTool.Instance);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void AStationClosingARailLoopGetsATrainThatStopsAtThePlatformForTheClipAndLeavesLapAfterLapAlsoAfterARestart()
	{
		using (ParkWorld world = new ParkWorld())
		{
			BuildingComponent_TrainStation station = Rails.LoopWithStation();
			Assert.True(station.isLinked);
			Assert.True(station.isActive);
			Assert.False(station.GetComponent<BuildingComponent_ProdSimple>().disabled);
			TrainActor train = BuildingComponent_TrainStation.GetTrainOnRail(station.railPathID);
			Assert.NotNull(train);
			Assert.Single(train.wagons);
			Vector3 platform = station.GetComponentInChildren<TrainStationHelper>().railCells[0].position;
			Assert.InRange(Vector3.Distance(platform, train.transform.position), 0f, 0.1f); // the accept's click takes a few frames
			Assert.Equal(0, Rails.Riders(train));

			// Each lap ends at the platform; the train stands there for the station's clip, which seats riders, then leaves.
			for (int lap = 1; lap <= 3; lap++)
			{
				ParkWorld.Frames(30);
				Assert.NotEqual(platform, train.transform.position);
				Assert.True(ParkWorld.RunUntil(() => !train.enabled, 600));
				Assert.Equal(platform, train.transform.position);
				ParkWorld.Frames(60);
				Assert.False(train.enabled);
				Assert.True(ParkWorld.RunUntil(() => train.enabled, 60));
				Assert.InRange(Rails.Riders(train), 1, 2);
			}

			// The saved park starts again with its train, which runs its lap and leaves the platform again.
			Rails.ClearTrains();
			world.Restart();
			station = BuildingManager.Instance.buildingList.Single(b => b.buildingAsset == GameSetup.data.station).GetComponent<BuildingComponent_TrainStation>();
			train = BuildingComponent_TrainStation.GetTrainOnRail(station.railPathID);
			Assert.NotNull(train);
			Assert.True(ParkWorld.RunUntil(() => !train.enabled, 600));
			Assert.True(ParkWorld.RunUntil(() => train.enabled, 120));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void ATrainLeavingForALapOverARoadLowersTheCrossingsBarrierWhichIsRaisedOnceItHasPassed()
	{
		using (new ParkWorld())
		{
			BuildingComponent_TrainStation station = Rails.LoopWithStation(2);
			Assert.Equal("0011", Rails.Track(5, 3));
			TrainActor train = BuildingComponent_TrainStation.GetTrainOnRail(station.railPathID);
			Vector3 crossing = Rails.RailAt(5, 3).GetWaypoint().transform.position;
			var barrier = Rails.RailAt(5, 3).GetComponent<UnityEngine.AI.NavMeshObstacle>();
			Assert.True(barrier.enabled);
			Assert.True(ParkWorld.RunUntil(() => Vector3.Distance(train.transform.position, crossing) < 0.2f, 300));
			Assert.True(barrier.enabled);
			Assert.True(ParkWorld.RunUntil(() => !barrier.enabled, 300));
			Assert.True(Vector3.Distance(train.transform.position, crossing) > 1f);
			// The next lap lowers it again.
			Assert.True(ParkWorld.RunUntil(() => barrier.enabled, 600));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	// --- Rules ---

	[Fact]
	public void TheRoadToolRefusesCellsWithABuildingOrWaterAndBuildsAndChargesOnlyTheValidNewOnes()
	{
		using (new ParkWorld())
		{
			Rails.Cell(4, 6).height = -1f; // water lies below the ground
			Builder.Tap(4, 3);
			Rails.Drag((4, 3), (4, 7));
			Assert.Equal(new[] { true, false, false, false, true }, ((RoadTool)BuildTool.Instance).assetTiles.Select(t => t.valid));
			Assert.True(Builder.Press("accept"));
			Assert.Equal(5, Rails.Count(GameSetup.data.road));
			Assert.Equal("farm", Rails.At(4, 5).GetComponent<BuildingInstance>().buildingAsset.id);
			Assert.Null(Rails.At(4, 6));
			Assert.Equal("road", Rails.At(4, 7).GetComponent<BuildingInstance>().buildingAsset.id);
			Assert.Equal(100 - GameData.RoadCost, Builder.Coins);
		}
	}

	[Fact]
	public void RoadsAndRailsThePlayerCannotPayForAreNotLaidAndTheInsufficientResourcesMessageShows()
	{
		using (new ParkWorld())
		{
			// Coins for one of the two new roads: the first is laid and paid, the second is not.
			StorageManager.Instance.SetAmountTo(GameSetup.data.coins, GameData.RoadCost + 1);
			Builder.Tap(5, 3);
			Rails.Drag((5, 3), (6, 3), (7, 3));
			Assert.True(Builder.Press("accept"));
			Assert.NotNull(Rails.At(6, 3));
			Assert.Null(Rails.At(7, 3));
			Assert.Equal(1, Builder.Coins);
			Assert.True(Builder.Showing(MessageBox.MessageActionType.InsufficientResources));
			Ui.Click(Ui.Shown, "Ok");

			// Too few coins for a rail: none is laid.
			Rails.LayRails(5, 7, 5, 5);
			Assert.Equal(0, Rails.Count(GameSetup.data.rail));
			Assert.True(Builder.Showing(MessageBox.MessageActionType.InsufficientResources));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void TheRoadToolPathGoesAlongTheRowThenTheColumnAndStopsAtItsMostTiles()
	{
		using (new ParkWorld())
		{
			// (7,7) is above the screen (y 779 of 720) at the start: the map is dragged down first.
			Clicks.Drag(new Vector2(900f, 360f), new Vector2(900f, 200f));
			Builder.Tap(5, 3);
			Rails.Drag((5, 3), (7, 7));
			Assert.True(Builder.Press("accept"));
			Assert.Equal(4 + 5, Rails.Count(GameSetup.data.road));
			Assert.NotNull(Rails.At(5, 7));
			Assert.NotNull(Rails.At(6, 7));
			Assert.Null(Rails.At(7, 7));
			Assert.Equal(100 - 5 * GameData.RoadCost, Builder.Coins);
		}
	}

	[Fact]
	public void RejectingTheRoadToolBuildsNothingChargesNothingAndClosesIt()
	{
		using (new ParkWorld())
		{
			Builder.Tap(5, 3);
			Rails.Drag((5, 3), (7, 3));
			Assert.True(Builder.Press("reject"));
			Assert.Null(BuildTool.Instance);
			Assert.Equal(4, Rails.Count(GameSetup.data.road));
			Assert.Equal(0, Rails.Count(GameSetup.data.roadTool));
			Assert.Null(Rails.At(6, 3));
			Assert.Equal(100, Builder.Coins);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void RailsCrossARoadWithTheCrossingTrackButNotABuilding()
	{
		using (new ParkWorld())
		{
			Rails.LayRails(5, 1, 3, 5);
			Assert.Equal(5, Rails.Count(GameSetup.data.rail));
			Assert.Null(Rails.RailAt(4, 5));
			Assert.NotNull(Rails.RailAt(5, 5));
			Assert.Equal("farm", Rails.At(4, 5).GetComponent<BuildingInstance>().buildingAsset.id);
			Assert.Equal("road", Rails.At(5, 3).GetComponent<BuildingInstance>().buildingAsset.id);
			Assert.Equal("0011", Rails.Track(5, 3));
			ParkWorld.Frames(1);
			Assert.StartsWith("Crossing0011", Rails.RailAt(5, 3).buildingInstance.model.transformObject.GetChild(0).GetChild(0).name);
			Assert.Equal(100 - 5 * GameData.RailCost, Builder.Coins);
		}
	}

	[Fact]
	public void RemovingARailOfTheLoopTakesTheTrainAwayAndStopsTheStation()
	{
		using (new ParkWorld())
		{
			BuildingComponent_TrainStation station = Rails.LoopWithStation();
			TrainActor train = BuildingComponent_TrainStation.GetTrainOnRail(station.railPathID);
			BuildingManager.Instance.RemoveBuilding(Rails.RailAt(5, 5).buildingInstance);
			ParkWorld.Frames(2);
			Assert.True(train == null);
			Assert.False(station.isLinked);
			Assert.True(station.GetComponent<BuildingComponent_ProdSimple>().disabled);
			Assert.Null(BuildingComponent_TrainStation.GetTrainOnRail(0));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void TheLaidRoadsAndTheRailLoopReloadWithTheirTrackAndTheStationClaimsItsPlatform()
	{
		using (ParkWorld world = new ParkWorld())
		{
			Builder.Tap(5, 3);
			Rails.Drag((5, 3), (5, 2));
			Assert.True(Builder.Press("accept"));
			Rails.LoopWithStation();
			Rails.ClearTrains();
			world.Restart();
			ParkWorld.Frames(2);

			Assert.Equal(5, Rails.Count(GameSetup.data.road));
			Assert.Equal(0, Rails.Count(GameSetup.data.roadTool));
			Assert.Equal(8, Rails.Count(GameSetup.data.rail));
			Assert.Equal("1010", Rails.Track(5, 7));
			Assert.Equal("1001", Rails.Track(5, 4));
			var station = BuildingManager.Instance.buildingList.Single(b => b.buildingAsset == GameSetup.data.station);
			Assert.Same(station.gameObject, Rails.Cell(7, 5).expansionObject);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}
}
