// The engine's part for the first tutorial's placement step and the storyboard before it (with the tutorial only): a
// plot (a placeholder on the expansion layer, shipped in the starter park with a later step's plot) whose cells the tutorial's stand may be
// dropped on, the stand (a tutorial building on the expansion layer whose footprint takes the tutorial placement rule, and
// whose acceptance launches its own tutorial from the manager's item template: a tap on it), the tutorial event that hides
// the page until the stand stands on the plot, and three storyboard scenes the player taps through. The later plot is the
// advanced-production placeholder the kitchen's footprint rule keeps it on; the workshop, takeaway, lodge and ride carry
// tutorial components whose one-page tutorials a level-up (the ride: its maintenance working) launches.
using System.Collections.Generic;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		public const string PlotTutorialId = "plot_1", LaterPlotTutorialId = "plot_2", StandTutorialId = "stand_1", PlaceStandEvent = "place_stand",
			StandItemId = "stand_item", StandBuildingItemId = "stand_building", AcceptItemId = "accept_button";
		public const int StandCost = 10;

		public BuildingAsset tutorialPlot, laterTutorialPlot, tutorialStand;
		public TutorialAsset standTutorial, workshopTutorial, rideTutorial;
		public BuildingCategory plotCategory, tutorialCategory;

		static BuildingComponentAsset_Tutorial TutorialBuilding(string id, string tutorialBuildingId)
		{
			var tutorial = Asset<BuildingComponentAsset_Tutorial>(id);
			tutorial.tutorialBuildingId = new TutorialBuildingIdEnum { Value = tutorialBuildingId };
			return tutorial;
		}

		/// <summary>Runs after MakeMainAssets, with the tutorial only: the plot, the stand, the placement page and the storyboard's scenes.</summary>
		void MakeTutorialPlacement()
		{
			if (introTutorial == null) return;
			AddValues(globalValues.tutorialBuildingEnumData, PlotTutorialId, LaterPlotTutorialId, StandTutorialId);
			AddValues(globalValues.tutorialEventEnumData, PlaceStandEvent);
			AddValues(globalValues.tutorialItemIdEnumData, StandItemId, StandBuildingItemId, AcceptItemId);
			AddValues(globalValues.tutorialAssetIdEnumData, "stand");

			tutorialPlot = Building("plot", 2, 2, TutorialBuilding("plot_tutorial", PlotTutorialId), Asset<BuildingComponentAsset_PlaceHolder>("plot_placeholder"));
			tutorialPlot.buildingLayer = BuildingLayer.expansion;
			// The kitchen's plot (the advanced-production placeholder): its cells stay closed while the first step's plot is the
			// placement placeholder, and a kitchen is dropped nowhere else while it stands.
			laterTutorialPlot = Building("plot2", 2, 2, TutorialBuilding("plot2_tutorial", LaterPlotTutorialId), Asset<BuildingComponentAsset_PlaceHolder>("plot2_placeholder"));
			laterTutorialPlot.buildingLayer = BuildingLayer.expansion;
			plotCategory = Category("plots", false, tutorialPlot, laterTutorialPlot);
			BuildingComponentAsset_Tutorial standTutorialBuilding = TutorialBuilding("stand_tutorial", StandTutorialId);
			tutorialStand = Building("stand", 2, 2, InstantBuild("stand", StandCost, coins), standTutorialBuilding);
			tutorialStand.model.placementMesh.defaultRule = new SubclassPropertyPlacementRule { Value = "PlacementRule_TutorialPlacement" };
			// A tutorial building, as the rule reads the cells' tutorial objects on the expansion layer: accepted on the plot it
			// takes the plot's cells there (the plot stays in the park under it), so a tap there finds the stand.
			tutorialStand.buildingLayer = BuildingLayer.expansion;
			// While a tutorial runs, only a building with a tutorial item id (its list item's) is dragged out of the build list.
			tutorialStand.tutorialId.Value = StandBuildingItemId;
			tutorialCategory = Category("tutorial", true, tutorialStand);
			builderAsset.categoryList.Add(plotCategory);
			builderAsset.categoryList.Add(tutorialCategory);

			// The placement page: its load event hides it until the stand is dropped on the plot; shown again, it passes input to
			// its item only, the accept button of the building being placed (the temporary state's first), whose press moves on.
			TutorialAsset.TutorialPage placeStand = Page("Build the stand on the plot", TutorialAsset.InputType.acceptBuilding, PlaceStandEvent);
			placeStand.itemId.Value = AcceptItemId;
			mainAppAsset.managersPrefab.GetComponent<BuildingManager>().buildingStates.temporaryState.menuItems[0].tutorialId.Value = AcceptItemId;
			introTutorial.pageList.Add(placeStand);
			// Once the stand stands, the tutorial resumes after its placement (resumed before, it would ask for a stand again).
			TutorialAsset.TutorialPage wellDone = Page("Well done", TutorialAsset.InputType.click, null);
			wellDone.savePoint = true;
			introTutorial.pageList.Add(wellDone);
			var tutorial = mainAppAsset.managersPrefab.GetComponent<TutorialManager>();
			tutorial.buildingPlacementPlaceHolderID = new TutorialBuildingIdEnum { Value = PlotTutorialId };
			tutorial.tutorialEvents.Add(new TutorialManager.TutorialEventData
				{ eventId = new TutorialEventIdEnum { Value = PlaceStandEvent }, trigger = TutorialManager.TriggerEnum.buildingCorrectPlacement, suspend = true });

			// Accepting the stand launches its own tutorial (an item made from the manager's template): a tap on the stand.
			standTutorial = Asset<TutorialAsset>("stand");
			standTutorial.id.Value = "stand";
			TutorialAsset.TutorialPage tapStand = Page("Tap your stand", TutorialAsset.InputType.selectBuilding, null);
			tapStand.buildingId.Value = StandTutorialId;
			standTutorial.pageList.Add(tapStand);
			standTutorialBuilding.TutorialItems.Add(new TutorialItemHelper
				{ OnEvent = BuildingComponentEvent.ON_ACCEPT, turorialItemId = new TutorialItemIdEnum { Value = StandItemId }, asset = standTutorial });
			tutorial.TutorialTemplate = Prefab("TutorialItem").AddComponent<TutorialItem>();

			// The kitchen (an advanced-production building) is placed on the kitchen's plot only, while that plot stands.
			tutorial.buildingAdvProdPlaceHolderID = new TutorialBuildingIdEnum { Value = LaterPlotTutorialId };
			kitchen.model.placementMesh.defaultRule = new SubclassPropertyPlacementRule { Value = "PlacementRule_TutorialProdAdvanced" };
			MakeTutorialBuildings();

			Prefabs.StoryboardScenes(mainDlcAsset.storyboard, "Long ago, this valley was empty.", "Then came a dreamer with a plan.", "Your park starts today!");
		}

		/// <summary>
		/// The tutorials of buildings the player builds, one page each: the workshop's, the takeaway's and the lodge's (a
		/// hero building) launch on the first level-up that finds them unlocked, the ride's once its maintenance works.
		/// </summary>
		void MakeTutorialBuildings()
		{
			workshopTutorial = BuildingTutorial<BuildingComponentAsset_TutorialWorkshop>(workshop, BuildingComponentEvent.ON_BUILDING_UNLOCK, "Your workshop takes orders: fill them for rewards");
			BuildingTutorial<BuildingComponentAsset_TutorialTakeaway>(takeaway, BuildingComponentEvent.ON_BUILDING_UNLOCK, "Your takeaway serves the orders");
			BuildingTutorial<BuildingComponentAsset_TutorialHero>(lodge, BuildingComponentEvent.ON_BUILDING_UNLOCK, "Your ranger is ready for his tasks");
			rideTutorial = BuildingTutorial<BuildingComponentAsset_TutorialMaintenance>(ride, BuildingComponentEvent.ON_DEMAND, "Rides wear out: a drone repairs them");
		}

		TutorialAsset BuildingTutorial<T>(BuildingAsset building, BuildingComponentEvent onEvent, string text) where T : BuildingComponentAsset_Tutorial
		{
			string id = building.id + "_tutorial";
			AddValues(globalValues.tutorialAssetIdEnumData, id);
			AddValues(globalValues.tutorialItemIdEnumData, building.id + "_item");
			var tutorial = Asset<TutorialAsset>(id);
			tutorial.id.Value = id;
			tutorial.pageList.Add(Page(text, TutorialAsset.InputType.click, null));
			AddComponent<T>(building, "tutorial").TutorialItems.Add(new TutorialItemHelper
				{ OnEvent = onEvent, turorialItemId = new TutorialItemIdEnum { Value = building.id + "_item" }, asset = tutorial });
			return tutorial;
		}

		static TutorialAsset.TutorialPage Page(string text, TutorialAsset.InputType input, string onLoadEventId)
		{
			var page = new TutorialAsset.TutorialPage
			{
				text = text, narrativeOnly = input == TutorialAsset.InputType.click, inputType = input,
				buildingId = new TutorialBuildingIdEnum(), itemId = new TutorialItemIdEnum(), dropTargetId = new TutorialItemIdEnum(),
				anchorItemId = new TutorialItemIdEnum(), onLoadEventId = new TutorialEventIdEnum(), gameplayEventId = new TutorialEventIdEnum(),
				extraItems = new List<TutorialAsset.ExtraItemData>(), helperList = new List<TutorialAsset.HelperData>(),
				// The text's box (its corner placed), centred near the top of the screen.
				holderSize = new Vector2(600f, 150f), alignment = new Vector2(0.5f, 0.8f), holderAbsolutePosition = new Vector2(-300f, -75f),
			};
			if (onLoadEventId != null) page.onLoadEventId.Value = onLoadEventId;
			return page;
		}
	}

	public static partial class Prefabs
	{
		/// <summary>
		/// The storyboard's scenes, one text each, and its buttons: a tap anywhere moves on; skip (ends) and back (goes back)
		/// each have a corner of their own in front of it.
		/// </summary>
		public static void StoryboardScenes(global::Storyboard storyboard, params string[] texts)
		{
			for (int i = 0; i < texts.Length; i++)
			{
				GameObject go = Prefab("StoryboardScene" + i);
				go.AddComponent<Gfx2DRect>();
				var scene = go.AddComponent<StoryboardScene>();
				scene.texts.Add(new StoryboardScene.SceneText { text = texts[i], textObject = Text("Text", go.transform) });
				storyboard.prefabSceneList.Add(go);
			}
			Transform t = storyboard.transform;
			Button("Tap", t, storyboard, "OnTap");
			PlaceButton(Button("Skip", t, storyboard, "OnSkip"), 0.82f, 0.88f);
			PlaceButton(Button("Back", t, storyboard, "OnBack"), 0.04f, 0.88f);
		}
	}
}
