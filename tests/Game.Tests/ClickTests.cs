using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The player's clicks through the input manager reach the map: a building is selected, the map dragged.</summary>
public class ClickTests
{
	[Fact]
	public void AClickSelectsABuildingAndOpensItsMenuAClickOnGroundUnselectsADragPansByItsLengthWithinTheMap()
	{
		using (new ParkWorld())
		{
			BuildingInstance farm = BuildingManager.Instance.buildingList.First(b => b.buildingAsset.name == "farm");
			Clicks.OnWorld(farm.GetCenterPosition());
			Assert.Equal(farm, BuildingManager.Instance.m_selectedBuilding);
			Assert.True(BuildingMenu.Instance.IsOpen);

			ParkWorld.Frames(30); // the camera's move onto the selection
			Clicks.OnWorld(LevelManager.Instance.townMap.LocalToWorld(new Vector2(0.5f, 1.5f)));
			Assert.Null(BuildingManager.Instance.m_selectedBuilding);

			// The ground follows the finger from the first of the drag's 8 steps, where the drag begins.
			Vector3 before = Camera.main.WorldToScreenPoint(farm.GetCenterPosition());
			Clicks.Drag(new Vector2(200f, 200f), new Vector2(400f, 300f));
			Vector3 moved = Camera.main.WorldToScreenPoint(farm.GetCenterPosition()) - before;
			Assert.Equal(175f, moved.x, 0.5f);
			Assert.Equal(87.5f, moved.y, 0.5f);

			// Dragged far down, the view stops with the map's far corner cell (7, 7) in its middle; a tap's focus brings the farm there.
			Clicks.Drag(new Vector2(640f, 700f), new Vector2(640f, 20f));
			Vector3 lookAt = BuildingManager.Instance.GetCameraTargetPoint();
			Assert.Equal(3.5f, lookAt.x, 0.01f);
			Assert.Equal(3.5f, lookAt.z, 0.01f);
			Ui.Tap(farm);
			Assert.Equal(farm, BuildingManager.Instance.m_selectedBuilding);
			ParkWorld.Frames(30);
			Vector2 screen = Camera.main.WorldToScreenPoint(farm.GetCenterPosition());
			Assert.True(Vector2.Distance(new Vector2(Screen.width / 2, Screen.height / 2), screen) < 1f);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void TheHudsButtonsOpenTheStorageAndHeroTasksWindowsAndTheBuildPanel()
	{
		using (new ParkWorld())
		{
			// The starter park has no workshop: its button is not shown, and a click where it would stand taps nothing.
			Gfx2DButton workshop = Hud.Main.GetComponentsInChildren<Gfx2DButton>(true).First(b => b.name == "WorkshopButton");
			Assert.False(workshop.gameObject.activeSelf);
			Clicks.On(workshop.Rect2D);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
			Hud.Press("Storage");
			ParkWorld.Frames(30);
			Assert.True(WindowManager.Instance.IsWindowOpened(Host.GameData.StorageWindowId));
			Ui.Click(Ui.Window.mainPanel.panelContentWithFrameRect, "Close");
			ParkWorld.Frames(30);
			Assert.False(WindowManager.Instance.HasWindowOpened());

			Hud.Press("HeroTasks");
			ParkWorld.Frames(30);
			Assert.True(WindowManager.Instance.IsWindowOpened(Host.GameData.HeroTasksWindowId));
			Ui.Click(Ui.Window.mainPanel.panelContentWithFrameRect, "Close");
			ParkWorld.Frames(30);

			Assert.IsType<MainHudState_Default>(Hud.Main.currentState);
			Hud.Press("Build");
			Assert.IsType<MainHudState_PanelOpen>(Hud.Main.currentState);
			Assert.True(Hud.Main.headerList.Rect2D.GetScreenRect().yMin >= 0f);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void AnOpenWindowAMessageBoxAndABuildingsScreenTakeTheClicksThatLandOnThem()
	{
		using (new ParkWorld())
		{
			Hud.Press("Storage");
			Ui.Clips();
			BuildingInstance farm = BuildingManager.Instance.buildingList.First(b => b.buildingAsset.name == "farm");
			Clicks.OnWorld(farm.GetCenterPosition());
			Assert.Null(BuildingManager.Instance.m_selectedBuilding);
			bool pressed = false;
			Hud.Main.GetComponentsInChildren<Gfx2DButton>().First(b => b.name == "HeroTasksButton").onClick.AddListener(() => pressed = true);
			Hud.Press("HeroTasks");
			Assert.False(pressed);

			// The quests window's skip asks in a box over the window: a click on the window's close, off the box's buttons,
			// leaves the window open.
			Ui.Click(Ui.Window.mainPanel.panelContentWithFrameRect, "Close");
			Ui.Clips();
			QuestsWindowContent quests = Progress.OpenQuests();
			Progress.Tap(quests.skipButton);
			Assert.NotNull(Ui.Shown);
			Gfx2DRect close = Ui.Button(quests, "Close").Rect2D;
			Clicks.On(close);
			Assert.True(WindowManager.Instance.HasWindowOpened());
			Ui.Click(Ui.Shown, "No");
			Assert.Null(Ui.Shown);
			Clicks.On(close);
			Ui.Clips();
			Assert.False(WindowManager.Instance.HasWindowOpened());

			// A building's screen: the HUD slides off with its buttons, so a click where HeroTasks stood misses it.
			Vector2 heroTasks = Hud.Main.GetComponentsInChildren<Gfx2DButton>().First(b => b.name == "HeroTasksButton").Rect2D.GetScreenRect().center;
			Ui.Tap(ParkWorld.Place(Host.GameSetup.data.depot, -1, 2));
			Assert.IsType<SuppliesHud>(BuildingManager.Instance.currentHud);
			Clicks.At(heroTasks);
			Assert.False(pressed);
		}
	}

	[Fact]
	public void TheBuildMenuShowsEachBuildingsStateADraggedBuildingIsRejectedOrAcceptedANewBuildingsStarsClearOnceSeen()
	{
		using (new ParkWorld())
		{
			Hud.Press("Build");
			Hud.Category("decorations");
			Assert.IsType<MainHudState_SubPanelOpen>(Hud.Main.currentState);
			Assert.Equal("Unlocks at level 1", Hud.Look("fountain").unlockText.text);
			Assert.Equal("Locked_fountain", Hud.Look("fountain").name);
			Hud.Category("buildings");
			Assert.StartsWith("Available", Hud.Look("farm").name);
			Assert.True(Hud.Look("farm").restriction.gameObject.activeSelf);
			// A long press on it shows what it produces until it is released.
			Clicks.Hold(Hud.Item(Hud.Main.contentList, "farm").Rect2D.GetScreenRect().center, 0.5f);
			var tooltip = (TooltipWidget_Building)WindowManager.Instance.GetTooltipWidget(typeof(TooltipWidget_Building));
			Assert.True(tooltip.timeText.gameObject.activeInHierarchy);
			Assert.StartsWith("in ", tooltip.timeText.text);
			Assert.Equal(new[] { "fruit 5" }, Ui.Rows(tooltip.productList.itemList));
			Clicks.Release();
			Assert.False(tooltip.timeText.gameObject.activeInHierarchy);
			Clicks.Hold(Hud.Item(Hud.Main.contentList, "farm").Rect2D.GetScreenRect().center, 0.5f); // and again
			Assert.True(tooltip.timeText.gameObject.activeInHierarchy);
			Clicks.Release();
			Assert.DoesNotContain(Debug.loggedLines, l => l.StartsWith("Error: "));

			// Level 1 unlocks the fountain: the build button's star shows until its item is seen.
			StorageManager.Instance.StoreProduct(Host.GameSetup.data.xp, 100);
			Progress.CloseLevelUp();
			Assert.True(Hud.Main.openBuildButtonStar.gameObject.activeSelf);
			var decorations = (BuildingWidgetCategoryItem)Hud.Item(Hud.Main.headerList, "decorations");
			Assert.True(decorations.categoryStar.gameObject.activeSelf);
			Hud.Category("decorations");
			Assert.False(decorations.categoryStar.gameObject.activeSelf);
			Assert.NotEqual(decorations.selectionMesh.color, ((BuildingWidgetCategoryItem)Hud.Item(Hud.Main.headerList, "buildings")).selectionMesh.color);
			BuildingWidgetBuildingItemState fountain = Hud.Look("fountain");
			Assert.StartsWith("Available", fountain.name);
			Assert.True(fountain.notificationIcon.gameObject.activeSelf);
			Assert.False(Hud.Main.openBuildButtonStar.gameObject.activeSelf);
			Assert.Empty(UnlockedManager.Instance.unlockedBuildings);

			// Dragged onto a free cell: the build panel goes while the fountain is placed. Rejected on the building menu, the
			// HUD comes back and the next click on the map selects the farm; dragged out again and accepted, it is built.
			Vector2 cell = Camera.main.WorldToScreenPoint(LevelManager.Instance.townMap.LocalToWorld(new Vector2(0.5f, 1.5f)));
			Hud.DragOut("fountain", cell);
			Assert.Equal("fountain", BuildingManager.Instance.m_tempBuilding.buildingAsset.id);
			Assert.IsType<MainHudState_Hidden>(Hud.Main.currentState);
			Assert.True(Hud.Main.headerList.Rect2D.GetScreenRect().yMax <= 0f);
			Builder.Press("reject");
			Assert.IsType<MainHudState_Default>(Hud.Main.currentState);
			BuildingInstance farm = BuildingManager.Instance.buildingList.First(b => b.buildingAsset.name == "farm");
			Clicks.OnWorld(farm.GetCenterPosition());
			Assert.Equal(farm, BuildingManager.Instance.m_selectedBuilding);
			Hud.Press("Build");
			Hud.Category("decorations");
			ParkWorld.Frames(30); // the camera's move onto the farm
			Hud.DragOut("fountain", Camera.main.WorldToScreenPoint(LevelManager.Instance.townMap.LocalToWorld(new Vector2(0.5f, 1.5f))));
			Builder.Press("accept");
			Assert.Null(BuildingManager.Instance.m_tempBuilding);
			Assert.IsType<MainHudState_Default>(Hud.Main.currentState);
			Assert.Contains(BuildingManager.Instance.buildingList, b => b.buildingAsset.id == "fountain");

			Mesh mesh = fountain.titleText.GetUnityMesh;
			Assert.Equal(8 * 4, mesh.vertices.Length);
			Assert.All(mesh.vertices, v => Assert.True(float.IsFinite(v.x) && float.IsFinite(v.y)));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void TheBuildPanelsRowsDrawOnlyInsideTheListsMaskAndAClickOutsideTheMaskSelectsNoRow()
	{
		using (new ParkWorld())
		{
			Hud.Press("Build");
			Hud.Category("buildings");
			Gfx2DListCtrl list = Hud.Main.contentList;
			Gfx2DListItem farm = Hud.Item(list, "farm");
			// The row's meshes test the mask's id: they draw only where the mask's sprite wrote it.
			MeshRenderer[] meshes = farm.GetComponentsInChildren<MeshRenderer>();
			Assert.NotEmpty(meshes);
			Assert.All(meshes, m => Assert.EndsWith("_simple_" + list.maskRect.maskId, m.sharedMaterial.name));
			// Just above the mask, in the row's column, a click selects no row; on the row it selects it.
			Clicks.At(new Vector2(farm.Rect2D.GetScreenRect().center.x, list.maskRect.GetScreenRect().yMax + 5f));
			Assert.Equal(-1, list.SelectedIndex);
			Clicks.On(farm.Rect2D);
			Assert.Equal(farm.ItemIndex, list.SelectedIndex);
		}
	}
}

/// <summary>The HUD as the player reaches it: its buttons, the build panel's categories and buildings.</summary>
static class Hud
{
	public static MainHud Main { get { return MainGameObject.Instance.hudObject; } }

	public static void Press(string button) { Clicks.On(Main.GetComponentsInChildren<Gfx2DButton>().First(b => b.name == button + "Button").Rect2D); }

	/// <summary>The item of the list whose data names the category or building.</summary>
	public static Gfx2DListItem Item(Gfx2DListCtrl list, string id)
	{
		return list.itemList.First(i => i.data is BuildingWidgetCategoryItemData c ? c.category.id == id : ((BuildingWidgetBuildingItemData)i.data).building.id == id);
	}

	/// <summary>What the building's item shows: its available or locked look.</summary>
	public static BuildingWidgetBuildingItemState Look(string building)
	{
		return ((BuildingWidgetBuildingItem)Item(Main.contentList, building)).currentBuildingItem.currentState;
	}

	/// <summary>The building's item dragged out of the open build panel's list onto the screen point.</summary>
	public static void DragOut(string building, Vector2 to) { Clicks.Drag(Item(Main.contentList, building).Rect2D.GetScreenRect().center, to); }

	/// <summary>A click on the category's item in the open build panel.</summary>
	public static void Category(string id) { Clicks.On(Item(Main.headerList, id).Rect2D); }
}
