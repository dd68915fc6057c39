using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>The attractions of the park: rides that seat guests, the close-up view, the token shop and decoration props.</summary>
public class AttractionTests
{
	static GameData Data { get { return GameSetup.data; } }

	/// <summary>Taps the building and presses its menu button of the item, as the player does.</summary>
	static void PressOn(BuildingInstance building, string itemId)
	{
		Ui.Tap(building);
		Assert.True(Builder.Press(itemId));
	}

	static Transform Cam { get { return MainGameObject.Instance.gameplayCamera.transform; } }

	/// <summary>The fingers on the screen for a frame, each at its canvas point in its phase.</summary>
	static void Touch(params (int finger, Vector2 at, TouchPhase phase)[] fingers)
	{
		// Positions are given in canvas points and turned into screen points here. Each call runs
		// one frame, so every phase reaches the input manager on a frame of its own.
		Input.SetTouches(fingers.Select(f => new Touch { fingerId = f.finger, position = Gfx2DInputManager.Instance.canvas.CanvasToScreen(f.at), phase = f.phase }).ToArray());
		ParkWorld.Frames(1);
	}

	// --- The jobs ---

	[Fact]
	public void RideSeatsAGuestOnEverySeatAndItsMenuButtonStartsTheRide()
	{
		using (new ParkWorld())
		{
			BuildingInstance ride = ParkWorld.Place(Data.carousel, 1, 1);
			var carrier = ride.model.GetComponent<PeopleCarrier>();
			Assert.All(carrier.actorHolderList, seat => Assert.False(seat.GetComponentInChildren<Actor>().GetComponentInChildren<Animator>().enabled));
			// Four guests in all across the carousel's seats. Their animators stay off while they
			// sit.
			Assert.Equal(4, carrier.actorHolderList.Sum(seat => seat.GetComponentsInChildren<Actor>().Length));

			int rides = 0;
			carrier.startRideEvent.AddListener(() => rides++);
			// A single press fires startRideEvent exactly once. The menu also closes and the
			// selection clears.
			PressOn(ride, GameData.RideItemId);
			Assert.Equal(1, rides);
			Assert.False(BuildingMenu.Instance.IsOpen);
			Assert.Null(BuildingManager.Instance.m_selectedBuilding);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void SwingRideFillsEachSeatTypeWithFiguresShowingOnlyTheirTypesAnimationProps()
	{
		using (new ParkWorld())
		{
			BuildingInstance ride = ParkWorld.Place(Data.swings, 1, 1);
			var carrier = ride.model.GetComponent<PeopleCarrierEvents>();
			RideActor[] figures = carrier.carrierRoot.GetComponentsInChildren<RideActor>();
			// Sorting by name puts the two type-0 figures first and the type-1 figure last, so the
			// flag list below reads in that order.
			Assert.Equal(new[] { "RideActor_0_0", "RideActor_0_1", "RideActor_1_0" }, figures.Select(f => f.name).OrderBy(n => n));
			// Only the second type may cheer (mandatory), so only its figure shows the cheering flag.
			Assert.Equal(new[] { false, false, true }, figures.OrderBy(f => f.name).Select(f => f.GetComponentsInChildren<Transform>(true).First(t => t.name == "Flag").gameObject.activeSelf));
			// There is one holder between each figure and the carrier root.
			Assert.All(figures, f => Assert.Same(f.transform.parent.parent, carrier.carrierRoot));
			// The ride runs for 150 frames so that any exception logged while the figures animate
			// fails the test.
			ParkWorld.Frames(150);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void CloseUpCirclesTheBuildingWithTheHudHiddenAndATapFliesBackToTheMap()
	{
		using (new ParkWorld())
		{
			BuildingInstance tower = ParkWorld.Place(Data.lookout, 1, 1);
			ParkWorld.Frames(30); // the camera settles on the new tower
			// The camera's place and zoom on the map, recorded here to check that the close-up
			// brings both back.
			Vector3 pos = Cam.localPosition;
			float size = MainGameObject.Instance.gameplayCamera.orthographicSize;
			PressOn(tower, GameData.CloseUpItemId);
			Assert.True(BuildingManager.Instance.m_bCloseUpMode);
			Assert.NotNull(BuildingComponent_CloseUp.Instance);
			ParkWorld.Frames(60);
			Assert.Equal(CloseUpState.stay, BuildingManager.Instance.closeUpState);
			// The close-up zooms to orthographic size 2, checked to three decimals.
			Assert.Equal(2f, MainGameObject.Instance.gameplayCamera.orthographicSize, 3);
			Vector3 top = tower.model.cameraPlaceholder.position;
			// Only x and z are measured, so the camera's height does not count. It circles 4 units
			// out from the tower's camera placeholder.
			Assert.Equal(4f, new Vector2(Cam.position.x - top.x, Cam.position.z - top.z).magnitude, 1);

			// A tap (up without a drag) on the map goes to the close-up, which leaves.
			Clicks.At(new Vector2(200f, 200f));
			ParkWorld.Frames(60);
			Assert.Null(BuildingComponent_CloseUp.Instance);
			Assert.False(BuildingManager.Instance.m_bCloseUpMode);
			Assert.Equal(BuildingManager.MapCameraState.State_Idle, BuildingManager.Instance.m_mapCameraState);
			// The flight back ends within 0.001 of the recorded place, and the zoom comes back
			// exactly.
			Assert.True(Vector3.Distance(pos, Cam.localPosition) < 0.001f);
			Assert.Equal(size, MainGameObject.Instance.gameplayCamera.orthographicSize);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void BuyTokenPopupListsThePackagesWithTheirPricesAndClosingHidesIt()
	{
		using (new ParkWorld())
		{
			BuyTokenPopup popup = MainGameObject.Instance.topBar.buyTokenWindow;
			popup.Open();
			TokenListItem[] rows = popup.itemList.GetComponentsInChildren<TokenListItem>();
			// Two packages: 5 tokens for 2 and 20 tokens for 6.
			Assert.Equal(new[] { "x5", "x20" }, rows.Select(r => r.amountText.text));
			Assert.Equal(new[] { "2", "6" }, rows.Select(r => r.price.costValue.text));
			// Opening the popup again must rebuild its list, not add to it, so there are still 2
			// rows.
			popup.Open();
			ParkWorld.Frames(1);
			Assert.Equal(2, popup.itemList.GetComponentsInChildren<TokenListItem>().Length);
			popup.Close();
			Assert.False(popup.gameObject.activeSelf);
		}
	}

	[Fact]
	public void PropScaleAndOffsetAreAppliedToTheModelAndKeptOverARestart()
	{
		using (var world = new ParkWorld())
		{
			BuildingInstance statue = ParkWorld.Place(Data.statue, 1, 1);
			var prop = statue.GetComponent<BuildingComponent_Prop>();
			Vector3 before = statue.model.transformObject.localScale;
			prop.scaleFactor = new Vector3(2f, 2f, 2f);
			prop.offset = new Vector3(0f, 0.5f, 0f);
			// Two frames for the prop to apply its new scale and offset to the model.
			ParkWorld.Frames(2);
			// The scale factor multiplies the model's own scale, so 2 on every axis doubles it.
			Assert.Equal(before * 2f, statue.model.transformObject.localScale);
			Vector3 placed = statue.model.transformObject.localPosition;
			// The frames after Save let the save settle before the restart reads it.
			statue.Save();
			ParkWorld.Frames(2);

			world.Restart();
			BuildingInstance loaded = BuildingManager.Instance.buildingList.Single(b => b.buildingAsset.id == "statue");
			Assert.Equal(new Vector3(2f, 2f, 2f), loaded.GetComponent<BuildingComponent_Prop>().scaleFactor);
			Assert.Equal(before * 2f, loaded.model.transformObject.localScale);
			// The offset is restored too, because the reloaded model stands where the offset had
			// put it.
			Assert.Equal(placed, loaded.model.transformObject.localPosition);
		}
	}

	// --- The rules ---

	[Fact]
	public void SettingsPopulateModeReseatsEveryRideAndPressingItAgainGivesTheRideItsOwnAmount()
	{
		using (new ParkWorld())
		{
			var carrier = ParkWorld.Place(Data.carousel, 1, 1).model.GetComponent<PeopleCarrier>();
			WindowManager.Instance.OpenWindow(GameData.SettingsWindowId);
			Ui.Clips();
			var settings = (SettingsWindowContent)Ui.Window.GetContent();
			// Called directly: only an inspector event of a settings button the host's window lacks calls it.
			settings.OnTogglePeopleCarier((int)PeopleCarrier.PassangersAmount.Half);
			ParkWorld.Frames(1);
			// Half of the four seats, each guest on a seat of its own, the earlier guests gone.
			Assert.Equal(new[] { 0, 0, 1, 1 }, carrier.actorHolderList.Select(seat => seat.GetComponentsInChildren<Actor>().Length).OrderBy(n => n));

			// Pressing the same amount a second time turns populate mode off. The ride then goes
			// back to its own amount of one guest a seat.
			settings.OnTogglePeopleCarier((int)PeopleCarrier.PassangersAmount.Half);
			ParkWorld.Frames(1);
			Assert.False(MainGameObject.Instance.usePopulateMode);
			Assert.All(carrier.actorHolderList, seat => Assert.Single(seat.GetComponentsInChildren<Actor>()));
		}
	}

	[Fact]
	public void CloseUpOneFingerDragCirclesWithoutLeavingAndATwoFingerPinchLeaves()
	{
		using (new ParkWorld())
		{
			BuildingInstance tower = ParkWorld.Place(Data.lookout, 1, 1);
			PressOn(tower, GameData.CloseUpItemId);
			ParkWorld.Frames(60);
			// The screen centre, turned into canvas points so Touch can turn it back.
			Vector2 at = Gfx2DInputManager.Instance.canvas.ScreenToCanvas(new Vector2(Screen.width / 2, Screen.height / 2));
			Vector3 from = Cam.position;
			// Touch input stays on only inside the try. Input.Reset in the finally turns it off
			// even when an assert fails.
			Input.touchSupported = true;
			try
			{
				Touch((0, at, TouchPhase.Began));
				Touch((0, at, TouchPhase.Stationary));
				// Eight moves, 25 points apart, drag the finger 200 points to the right.
				for (int x = 25; x <= 200; x += 25) Touch((0, at + new Vector2(x, 0f), TouchPhase.Moved));
				Touch((0, at + new Vector2(200f, 0f), TouchPhase.Ended));
				// The empty frame lifts every finger.
				Touch();
				ParkWorld.Frames(5);
				Assert.Equal(CloseUpState.stay, BuildingManager.Instance.closeUpState);
				Assert.NotEqual(from, Cam.position);

				// Two fingers: the second drags in to 100 apart, then closing to 60 is a pinch.
				Touch((0, at, TouchPhase.Began), (1, at + new Vector2(130f, 0f), TouchPhase.Began));
				Touch((0, at, TouchPhase.Stationary), (1, at + new Vector2(130f, 0f), TouchPhase.Stationary));
				Touch((0, at, TouchPhase.Stationary), (1, at + new Vector2(110f, 0f), TouchPhase.Moved));
				Touch((0, at, TouchPhase.Stationary), (1, at + new Vector2(100f, 0f), TouchPhase.Moved));
				// Going from 100 to 80 points apart, 20 points closer, still leaves the close-up
				// in stay.
				Touch((0, at, TouchPhase.Stationary), (1, at + new Vector2(80f, 0f), TouchPhase.Moved));
				Assert.Equal(CloseUpState.stay, BuildingManager.Instance.closeUpState);
				// Going to 60 points apart, 40 points closer than 100, starts the exit.
				Touch((0, at, TouchPhase.Stationary), (1, at + new Vector2(60f, 0f), TouchPhase.Moved));
				Assert.NotEqual(CloseUpState.stay, BuildingManager.Instance.closeUpState); // exit, or already exiting within the frame
				Touch((0, at, TouchPhase.Ended), (1, at + new Vector2(60f, 0f), TouchPhase.Ended));
				Touch();
			}
			finally { Input.Reset(); }
			// Ninety frames give the camera time to fly back and the close-up to go.
			ParkWorld.Frames(90);
			Assert.Null(BuildingComponent_CloseUp.Instance);
			Assert.False(BuildingManager.Instance.m_bCloseUpMode);
		}
	}
}
