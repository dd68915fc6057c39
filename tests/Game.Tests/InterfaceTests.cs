using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>The player's reach into the loaded park's interface: the building menu, buttons, the window, the message boxes.</summary>
static class Ui
{
	public static BuildingMenuButton[] MenuButtons() { return BuildingMenu.Instance.GetComponentsInChildren<BuildingMenuButton>(); }

	public static Gfx2DButtonFast Button(Component root, string name)
	{
		// Inactive buttons count too. First throws when no name matches, so a misspelt button
		// fails the test.
		return root.GetComponentsInChildren<Gfx2DButtonFast>(true).First(b => b.name == name);
	}

	/// <summary>Runs the window's clips to their end.</summary>
	public static void Clips() { ParkWorld.Frames(30); }

	public static Gfx2DWindow Window { get { return WindowManager.Instance.window; } }
	public static MessageBox Box { get { return WindowManager.Instance.messageBox; } }
	/// <summary>The message box's shown content (its preset is named for the kind of message), or null when none is up.</summary>
	public static MessageBoxContent Shown { get { return Box.gameObject.activeSelf ? Box.GetComponentsInChildren<MessageBoxContent>().Single() : null; } }
	public static MinigameMessageBox GameBox { get { return MainGameObject.Instance.minigameMessageBoxObject.GetComponent<MinigameMessageBox>(); } }

	/// <summary>
	/// What each row shows, as "icon text": the names of its shown icons (each named after its product) and its shown texts,
	/// where the row is laid out inside its list; "" where it is not.
	/// </summary>
	public static string[] Rows(System.Collections.Generic.IEnumerable<Gfx2DListItem> rows)
	{
		return rows.Select(r =>
		{
			Rect row = r.Rect2D.GetScreenRect();
			// A row under 1 px wide counts as collapsed. A row outside its list's rect counts as
			// scrolled away.
			if (!r.gameObject.activeInHierarchy || row.width <= 1f || !Inside(row, ((Component)r.listCtrl).GetComponent<Gfx2DRect>())) return "";
			// An icon without a sprite gives "", which is dropped together with empty texts.
			var icons = r.GetComponentsInChildren<Gfx2DMesh_Sprite>().Select(i => i.GetSprite() != null ? i.GetSprite().name : "");
			var texts = r.GetComponentsInChildren<Gfx2DMesh_Text>().Select(t => t.text);
			return string.Join(" ", icons.Concat(texts).Where(part => part != ""));
		}).ToArray();
	}

	/// <summary>The part stands inside the area on screen.</summary>
	public static bool Inside(Rect part, Gfx2DElement area)
	{
		Rect a = area.GetScreenRect();
		// Each edge may overshoot by under half a pixel, for rounding.
		return part.xMin > a.xMin - 0.5f && part.yMin > a.yMin - 0.5f && part.xMax < a.xMax + 0.5f && part.yMax < a.yMax + 0.5f;
	}

	/// <summary>The text as the player reads it inside the area: "" where it is hidden, has no size or stands outside the area.</summary>
	public static string TextIn(Gfx2DMesh_Text text, Gfx2DElement area)
	{
		Rect r = text.Rect2D.GetScreenRect();
		return text.gameObject.activeInHierarchy && r.width > 1f && Inside(r, area) ? text.text : "";
	}

	/// <summary>A click on the button of that name under root.</summary>
	public static void Click(Component root, string name) { Clicks.On(Button(root, name).Rect2D); }

	/// <summary>A click on the shown building menu button of the item; false when there is none.</summary>
	public static bool Press(string itemId)
	{
		// Buttons without data are skipped.
		BuildingMenuButton button = MenuButtons().FirstOrDefault(b => b.data != null && b.data.itemId.Value == itemId);
		if (button == null) return false;
		Clicks.On(button.Rect2D);
		return true;
	}

	/// <summary>A click on the building once the camera has settled.</summary>
	public static void Tap(BuildingInstance building)
	{
		// 30 frames let the camera settle, so the world point maps to the building's screen
		// position.
		ParkWorld.Frames(30);
		Clicks.OnWorld(building.GetCenterPosition());
	}

	/// <summary>The player's way to the settings window: a kiosk placed, a click on it, a click on its window button.</summary>
	public static SettingsWindowContent OpenSettings()
	{
		BuildingInstance kiosk = ParkWorld.Place(GameSetup.data.kiosk, 1, 1);
		Tap(kiosk);
		// The tap must select the kiosk, or its menu buttons would not be the kiosk's.
		Assert.Same(kiosk, BuildingManager.Instance.m_selectedBuilding);
		// The kiosk's first menu button is the proxy item, which opens the settings.
		Clicks.On(MenuButtons()[0].GetComponent<Gfx2DRect>());
		Clips();
		return (SettingsWindowContent)Window.GetContent();
	}
}

public class InterfaceTests
{
	// --- The jobs ---

	[Fact]
	public void TappingABuildingShowsItsMenuAndItsButtonRunsTheAction()
	{
		using (new ParkWorld())
		{
			BuildingInstance kiosk = ParkWorld.Place(GameSetup.data.kiosk, 1, 1);
			Ui.Tap(kiosk);
			Assert.Same(kiosk, BuildingManager.Instance.m_selectedBuilding);
			Assert.True(BuildingMenu.Instance.IsOpen);
			// The kiosk's menu holds the proxy item, then sell.
			Assert.Equal(new[] { GameData.ProxyItemId, GameData.SellItemId }, Ui.MenuButtons().Select(b => b.data.itemId.Value));

			Clicks.On(Ui.MenuButtons()[0].Rect2D);
			Ui.Clips();
			Assert.IsType<SettingsWindowContent>(Ui.Window.GetContent());
			Assert.True(Ui.Window.gameObject.activeSelf);
			// Opening the window closes the menu and clears the selection.
			Assert.False(BuildingMenu.Instance.IsOpen);
			Assert.Null(BuildingManager.Instance.m_selectedBuilding);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void WindowsStackOnEachOtherAndCloseBackToTheOneBelow()
	{
		using (new ParkWorld())
		{
			WindowManager.Instance.OpenWindow(GameData.StorageWindowId);
			Ui.Clips();
			Gfx2DWindowContent storage = Ui.Window.GetContent();
			// Mode 1 stacks the window on the one already open.
			WindowManager.Instance.OpenWindow(GameData.SettingsWindowId, 1);
			Ui.Clips();
			Gfx2DWindowContent settings = Ui.Window.GetContent();
			Assert.IsType<SettingsWindowContent>(settings);
			// The covered content hides while another is on top.
			Assert.False(storage.gameObject.activeSelf);

			WindowManager.Instance.CloseWindow();
			Ui.Clips();
			Assert.Same(storage, Ui.Window.GetContent());
			Assert.True(storage.gameObject.activeSelf);
			Assert.False(settings.gameObject.activeSelf);
			Assert.True(WindowManager.Instance.HasWindowOpened());

			WindowManager.Instance.CloseWindow();
			Ui.Clips();
			Assert.False(Ui.Window.gameObject.activeSelf);
			// The window camera goes off only when the last window closes.
			Assert.False(MainGameObject.Instance.windowCamera.gameObject.activeSelf);
			Assert.False(WindowManager.Instance.HasWindowOpened());
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void MessageBoxCallsTheAnswersCallbackOnceAndHides()
	{
		using (new ParkWorld())
		{
			int yes = 0, no = 0;
			var data = new MessageBox.MessageBoxData();
			// With empty data, the ConfirmAction preset supplies the message and a title named
			// after the action.
			Ui.Box.ShowMessageByAction(MessageBox.MessageActionType.ConfirmAction, data, () => yes++, () => no++);
			Assert.True(Ui.Box.gameObject.activeSelf);
			MessageBoxContent content = Ui.Box.GetComponentInChildren<MessageBoxContent>();
			Assert.Equal("Are you sure?", content.messageText.text);
			Assert.Equal("ConfirmAction", content.titleText.text);
			Ui.Click(content, "Yes");
			Assert.Equal((1, 0), (yes, no));
			Assert.False(Ui.Box.gameObject.activeSelf);

			// Null data is accepted, and the box reuses the same content object, so the earlier
			// reference still works.
			Ui.Box.ShowMessageByAction(MessageBox.MessageActionType.ConfirmAction, null, () => yes++, () => no++);
			Ui.Click(content, "No");
			Assert.Equal((1, 1), (yes, no));
		}
	}

	[Fact]
	public void TopBarShowsTheStoredCoinsAndGemsAsTheyChange()
	{
		using (new ParkWorld())
		{
			TopBar bar = MainGameObject.Instance.topBar;
			StorageManager.Instance.StoreProduct(GameSetup.data.coins, 25);
			Assert.True(StorageManager.Instance.DeductCost(new ProductAmount(GameSetup.data.gems, 4)));
			// The park starts with 100 coins, so 25 more gives 125. 6 gems left after taking 4
			// means it starts with 10.
			Assert.Equal("125", bar.coinsText.text);
			Assert.Equal("6", bar.gemsText.text);
			Assert.Equal(CharacterManager.Instance.GetCrowdCap().ToString(), bar.populationText.text);
		}
	}

	[Fact]
	public void DisplayRewardFliesCoinsToTheCoinsAndGoodsToTheStorageDisplayWhichCountsThemIn()
	{
		using (new ParkWorld())
		{
			TopBar bar = MainGameObject.Instance.topBar;
			StorageDisplay display = MainGameObject.Instance.hudObject.storageDisplay;
			StorageManager.Instance.StoreProduct(GameSetup.data.fruit, 3);
			int stored = StorageManager.Instance.GetStoredAmount(), space = StorageManager.Instance.GetTotalStorageSpace();
			bar.DisplayReward(new ProductAmount(GameSetup.data.fruit, 3), Vector2.zero);
			RewardHudItem item = bar.rewardHudItemHolder.GetComponentInChildren<RewardHudItem>();
			Assert.Equal("3", item.text.text);
			Assert.Equal(1, bar.storageTargetCount);
			// While the reward flies, the display shows the stored count less the 3 in flight.
			Assert.Equal((stored - 3) + "/" + space, display.storageCapacity.text);
			ParkWorld.Frames(20);
			Assert.False(item.gameObject.activeSelf);
			Assert.Equal(0, bar.storageTargetCount);
			// After 20 frames the icon has landed and the 3 are counted in.
			Assert.Equal(stored + "/" + space, display.storageCapacity.text);
			ParkWorld.Frames(100);
			// Once idle for 100 frames, the storage display turns itself off.
			Assert.False(display.enabled);

			// Coins fly to the coins of the top bar, on the same (now idle) icon.
			bar.DisplayReward(new ProductAmount(GameSetup.data.coins, 9), Vector2.zero);
			Assert.True(item.gameObject.activeSelf);
			// Coins go to the top bar, so no storage target is counted.
			Assert.Equal(0, bar.storageTargetCount);
			ParkWorld.Frames(10);
			Assert.Equal(bar.coinsItem.position, item.Rect2D.position);
		}
	}

	[Fact]
	public void SettingsMusicAndSoundTogglesAreSavedAndShownAgainAfterARestart()
	{
		using (var world = new ParkWorld())
		{
			WindowManager.Instance.OpenWindow(GameData.SettingsWindowId);
			Ui.Clips();
			var settings = (SettingsWindowContent)Ui.Window.GetContent();
			Assert.True(settings.toggleMusic.IsOn());
			// A toggle that is on shows its "On" button, and clicking that turns it off. "Off"
			// turns it back on.
			Ui.Click(settings.toggleMusic, "On");
			Ui.Click(settings.toggleSound, "On");
			Assert.False(settings.toggleMusic.IsOn());
			Assert.False(MainGameObject.Instance.settingsData.music);
			Assert.False(MainGameObject.Instance.settingsData.sound);

			// The restart reloads the saved settings, so both toggles must still be off.
			world.Restart();
			Assert.False(MainGameObject.Instance.settingsData.music);
			WindowManager.Instance.OpenWindow(GameData.SettingsWindowId);
			Ui.Clips();
			settings = (SettingsWindowContent)Ui.Window.GetContent();
			Assert.False(settings.toggleMusic.IsOn());
			Assert.False(settings.toggleSound.IsOn());
			Ui.Click(settings.toggleMusic, "Off");
			Assert.True(MainGameObject.Instance.settingsData.music);
			Assert.True(settings.toggleMusic.IsOn());
		}
	}

	[Fact]
	public void SettingsLabelsShowTheirTextsInTheDeviceLanguageFallingBackToEnglish()
	{
		using (new ParkWorld())
		{
			try
			{
				// The language is process-wide, so the finally block restores English for the
				// other tests.
				Application.systemLanguage = SystemLanguage.German;
				WindowManager.Instance.OpenWindow(GameData.SettingsWindowId);
				Ui.Clips();
				var settings = (SettingsWindowContent)Ui.Window.GetContent();
				string Label(ToggleWidget toggle) { return toggle.GetComponentInChildren<LocalizedTextsComponent>().GetComponent<Gfx2DMesh_Text>().text; }
				Assert.Equal("Musik", Label(settings.toggleMusic));
				// "Notifications" has no German text and falls back to English. An unknown key
				// comes back as itself.
				Assert.Equal("Notifications", Label(settings.toggleNotifications));
				Assert.Equal("no_such_text", LocalizedTextsManager.Instance.GetLocalizedText("no_such_text"));
			}
			finally { Application.systemLanguage = SystemLanguage.English; }
		}
	}

	[Fact]
	public void SoundEventsAndMusicFollowTheGameAndTheSoundToggleSilencesThem()
	{
		using (new ParkWorld())
		{
			AudioManager audio = AudioManager.Instance;
			Assert.Equal(GameData.MapMusic, audio.currentMusicCategId);
			Assert.Equal(GameData.MapMusic, audio.currentMusicClip.name);
			Builder.Drop(GameSetup.data.farm, 5, 1);
			// Accepting the dropped farm starts the build, which plays the build-start sound.
			Assert.True(Ui.Press("accept"));
			Assert.Equal(GameData.BuildStartSfx, audio.lastSfxEventId);

			SettingsWindowContent settings = Ui.OpenSettings();
			Assert.Equal(GameData.WindowOpenSfx, audio.lastSfxEventId);
			Ui.Click(settings.toggleSound, "On");
			Assert.Equal(GameData.ButtonSfx, audio.lastSfxEventId);
			Ui.Click(settings, "Close");
			Ui.Clips();
			// With sound off, closing records no new event; the last stays the toggle's button
			// sound.
			Assert.Equal(GameData.ButtonSfx, audio.lastSfxEventId);
		}
	}

	[Fact]
	public void SettingsResetStartsTheParkAfreshThroughTheLegalScreen()
	{
		using (new ParkWorld())
		{
			SettingsWindowContent settings = Ui.OpenSettings();
			// Spending 30 coins shows that the reset restores the starting 100.
			StorageManager.Instance.DeductCost(new ProductAmount(GameSetup.data.coins, 30));
			Ui.Click(settings, "Reset");
			ParkWorld.Frames(60);
			// Unity's == reports a destroyed object as null, which Assert.Null would not see.
			Assert.True(MainGameObject.Instance == null);
			string state;
			// The program runs up to 3000 steps through the legal screen again; state explains a
			// failure.
			Assert.True(Program.Run(3000, out state), state);
			Assert.Equal(100, Builder.Coins);
			// The kiosk placed to open the settings is gone after the reset.
			Assert.DoesNotContain(BuildingManager.Instance.buildingList, b => b.buildingAsset.id == "kiosk");
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void SettingsPagesOpenTheirAddressesInTheWebViewAndTheCreditsRollUntilATap()
	{
		using (var world = new ParkWorld())
		{
			SettingsWindowContent settings = Ui.OpenSettings();
			WebView.WebViewControl View() { return Object.FindObjectOfType<WebView.WebViewControl>(); }
			// The GDPR page's address comes from the legal server, the EULA's and privacy policy's from the saved legal data.
			Ui.Click(settings, "Info");
			// The GDPR address comes back from the legal server after some frames, not at once.
			Assert.True(ParkWorld.RunUntil(() => View().url != null), "the GDPR link never came");
			Assert.Equal(world.server.BaseUrl + "/privacy?lang=en_US", View().url);
			Ui.Click(settings, "Eula");
			Assert.Equal(world.server.BaseUrl + "/eula?lang=en_US", View().url);
			Ui.Click(settings, "Privacy");
			Assert.Equal(world.server.BaseUrl + "/privacy?lang=en_US", View().url);
			// No feedback address is set, and the legal server cannot be reached: the view says so.
			Ui.Click(settings, "Feedback");
			Assert.Equal("Invalid Facebook URL!", View().message);
			// With the legal server unreachable, the same page shows an error instead of an
			// address.
			LegalGate.PointAt(LegalGate.DeadAddress());
			Ui.Click(settings, "Info");
			Assert.True(ParkWorld.RunUntil(() => View().message == "Communication Error"), "no error shown");

			Ui.Click(settings, "Credits");
			CreditsWidget credits = settings.creditsWidget;
			Assert.True(credits.gameObject.activeSelf);
			CreditsItem first = credits.GetComponentInChildren<CreditsItem>();
			Assert.Equal("Park Builder", first.textComp.text);
			float y = first.Rect2D.position.y;
			ParkWorld.Frames(20);
			// The credits roll upward: y grows frame by frame.
			Assert.True(first.Rect2D.position.y > y, "the credits do not scroll");
			Assert.True(credits.GetComponentsInChildren<CreditsItem>().Length > 1);
			Clicks.On(credits.Rect2D);
			Assert.False(credits.gameObject.activeSelf);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void FriendsButtonOffersTheSignInWhichSignsTheTestAccountInShowingItsNameAndFriends()
	{
		using (new ParkWorld())
		{
			try
			{
				MainHud hud = MainGameObject.Instance.hudObject;
				FriendsButtonWidget friends = hud.GetComponentInChildren<FriendsButtonWidget>();
				FriendsListItem[] Rows() { return friends.friendsList.GetComponentsInChildren<FriendsListItem>(); }
				FriendListType[] Kinds() { return Rows().Select(r => ((FriendsListItemData)r.data).friendType).ToArray(); }
				Ui.Click(friends, "Button");
				// When signed out, the list holds only the sign-in row.
				Assert.Equal(new[] { FriendListType.FACEBOOK_LOGIN }, Kinds());
				// Nobody can sign in on this device: the sign-in fails and the list stays as it was.
				Clicks.On(Rows()[0].Rect2D);
				Assert.False(SocialManager.Instance.IsLoggedIn);
				Assert.Equal(new[] { FriendListType.FACEBOOK_LOGIN }, Kinds());

				// With an account set, the same click signs in.
				Facebook.FacebookService.testAccount = new Facebook.FacebookUser { id = "1", name = "Ann", friends = { new Facebook.FacebookUser { id = "2", name = "Bob" } } };
				Clicks.On(Rows()[0].Rect2D);
				Assert.True(SocialManager.Instance.IsLoggedIn);
				Assert.Equal("Ann", hud.GetComponentInChildren<SocialPlayerWidget>().playerName.text);
				// Signed in, the rows run: self, each friend, then log-out, add-friend and share.
				Assert.Equal(new[] { FriendListType.SELF, FriendListType.FRIEND, FriendListType.FACEBOOK_LOGOUT, FriendListType.FACEBOOK_ADDFRIEND, FriendListType.FACEBOOK_SHARE }, Kinds());
				Assert.Equal("Bob", ((FriendsListItemData)Rows()[1].data).friendData.name);
				// The rows share the list's height: the sign-in row they replace takes none.
				Assert.Equal(friends.friendsList.Rect2D.GetScreenRect().height, Rows().Sum(r => r.Rect2D.GetScreenRect().height), 1);
				Assert.Equal(0, ParkWorld.ExceptionsLogged);
			}
			finally
			{
				// Sign-in state and account are static, so they are cleared for the other tests.
				Facebook.FacebookService.LogOut();
				Facebook.FacebookService.testAccount = null;
			}
		}
	}

	[Fact]
	public void MinigameYesTakesItsCostAndOpensTheGaugeGame()
	{
		using (new ParkWorld())
		{
			BuildingInstance arcade = ParkWorld.Place(GameSetup.data.arcade, 3, 1);
			Ui.Tap(arcade);
			MinigameMessageBox box = Ui.GameBox;
			Assert.True(box.gameObject.activeSelf);
			Assert.Equal("arcade", box.content.titleText.text);
			Assert.Equal("1", box.content.costText.text);
			Assert.Equal("3", box.content.creditsText.text);
			// The reward row shows its icon named "coins" and its text "20".
			Assert.Equal(new[] { "coins 20" }, Ui.Rows(box.content.rewardsList.itemList));
			// An arcade tap opens the game box instead of the building menu, leaving nothing
			// selected.
			Assert.Null(BuildingManager.Instance.m_selectedBuilding);

			// While the box asks, a click on the storage behind it opens nothing; while the token popup is up, Accept under it
			// starts nothing.
			Clicks.OnWorld(Prod.Building("storage").GetCenterPosition());
			Ui.Click(box, "AddTokens");
			Clicks.On(box.content.acceptButton.Rect2D);
			Ui.Clips();
			Assert.True(box.gameObject.activeSelf);
			Assert.False(WindowManager.Instance.HasWindowOpened());
			Ui.Click(MainGameObject.Instance.topBar.buyTokenWindow, "Close");

			Clicks.On(box.content.acceptButton.Rect2D);
			// The token is taken only once the clips have run, not on the click.
			Assert.Equal(3, ParkWorld.Amount("tokens"));
			Ui.Clips();
			Assert.False(box.gameObject.activeSelf);
			Assert.Equal(2, ParkWorld.Amount("tokens"));
			Assert.IsType<MinigamePacmanWindowContent>(Ui.Window.GetContent());
			// The arcade is kept statically as the building the game belongs to.
			Assert.Same(arcade, WindowManager.currentBuilding);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void MinigameNoLeavesStorageAloneAndOpensNothing()
	{
		using (new ParkWorld())
		{
			Ui.Tap(ParkWorld.Place(GameSetup.data.arcade, 3, 1));
			Ui.Click(Ui.GameBox, "Cancel");
			Ui.Clips();
			Assert.False(Ui.GameBox.gameObject.activeSelf);
			// Cancel takes no token.
			Assert.Equal(3, ParkWorld.Amount("tokens"));
			Assert.False(WindowManager.Instance.HasWindowOpened());
		}
	}

	[Fact]
	public void MinigameIsRefusedWithoutTheCostWhenShownOrWhenAccepted()
	{
		using (new ParkWorld())
		{
			BuildingInstance arcade = ParkWorld.Place(GameSetup.data.arcade, 3, 1);
			// With no tokens, Accept does nothing and the box stays up.
			StorageManager.Instance.SetAmountTo(GameSetup.data.tokens, 0);
			Ui.Tap(arcade);
			Clicks.On(Ui.GameBox.content.acceptButton.Rect2D);
			Ui.Clips();
			Assert.True(Ui.GameBox.gameObject.activeSelf);
			Ui.Click(Ui.GameBox, "Cancel");
			Ui.Clips();

			// Enough when offered, too little once accepted: nothing is taken and nothing opens.
			StorageManager.Instance.SetAmountTo(GameSetup.data.tokens, 1);
			Ui.Tap(arcade);
			StorageManager.Instance.SetAmountTo(GameSetup.data.tokens, 0);
			Clicks.On(Ui.GameBox.content.acceptButton.Rect2D);
			Ui.Clips();
			Assert.False(Ui.GameBox.gameObject.activeSelf);
			Assert.Equal(0, ParkWorld.Amount("tokens"));
			Assert.False(WindowManager.Instance.HasWindowOpened());
		}
	}

	[Fact]
	public void TheLoadingScreensPelletsStandSideBySideAlongItsRowAndThoseTheProgressHasPassedShowSmall()
	{
		using (ParkWorld.AtLegalScreen())
		{
			LegalGate.AcceptOnce();
			LoadingScreen screen = null;
			// Frames, the player agreeing to the disclaimer, until the load's progress has passed a third of the row.
			Assert.True(ParkWorld.RunUntil(() =>
			{
				Host.Program.TakePlayerSteps();
				screen = MainGameObject.Instance.loadingScreen;
				return screen != null && screen.currentProgress > 0.3f;
			}, 500), "the loading screen's progress never moved");
			Rect list = screen.progressList.Rect2D.GetScreenRect();
			Rect[] rows = screen.progressList.itemList.Select(r => r.Rect2D.GetScreenRect()).ToArray();
			// The pellet each row shows: the full one fills its place, the small one less.
			Rect[] shown = screen.progressList.itemList.Select(r => r.GetComponentsInChildren<Gfx2DMesh_Sprite>().Single().Rect2D.GetScreenRect()).ToArray();
			for (int i = 0; i < rows.Length; i++)
			{
				Assert.True(rows[i].width > 1f && list.Contains(rows[i].center), "pellet " + i + " is not on its row");
				// Adjacent pellets touch: each starts where the previous ends.
				if (i > 0) Assert.Equal(rows[i - 1].xMax, rows[i].xMin, 3);
				// Pellet i stands at i / (n - 1) along the row, so it shows small once progress
				// passes that fraction. Needs two or more pellets.
				Assert.Equal((float)i / (rows.Length - 1) < screen.currentProgress, shown[i].width < rows[i].width);
			}
			// Both kinds show: the first pellet passed, the last not yet.
			Assert.True(shown[0].width < rows[0].width);
			Assert.Equal(rows[rows.Length - 1].width, shown[rows.Length - 1].width);
		}
	}

	// --- The rules they rest on ---

	[Fact]
	public void TappingTheSelectedBuildingAgainClosesItsMenuAndEmptyGroundUnselects()
	{
		using (new ParkWorld())
		{
			BuildingInstance kiosk = ParkWorld.Place(GameSetup.data.kiosk, 1, 1);
			Ui.Tap(kiosk);
			// A second tap on the selected building closes its menu and clears the selection.
			Ui.Tap(kiosk);
			Assert.False(BuildingMenu.Instance.IsOpen);
			Assert.Null(BuildingManager.Instance.m_selectedBuilding);

			Ui.Tap(kiosk);
			Assert.True(BuildingMenu.Instance.IsOpen);
			ParkWorld.Frames(30);
			Clicks.OnWorld(LevelManager.Instance.townMap.LocalToWorld(new Vector2(0.5f, 1.5f)));
			Assert.False(BuildingMenu.Instance.IsOpen);
			Assert.Null(BuildingManager.Instance.m_selectedBuilding);
		}
	}

	[Fact]
	public void OpeningInReplaceModeDropsTheStackAndCloseAllClosesEveryWindow()
	{
		using (new ParkWorld())
		{
			WindowManager.Instance.OpenWindow(GameData.StorageWindowId);
			Ui.Clips();
			// Mode 0 replaces the stack, so one close leaves nothing open.
			WindowManager.Instance.OpenWindow(GameData.SettingsWindowId, 0);
			Ui.Clips();
			WindowManager.Instance.CloseWindow();
			Ui.Clips();
			Assert.False(WindowManager.Instance.HasWindowOpened());
			Assert.False(Ui.Window.gameObject.activeSelf);

			WindowManager.Instance.OpenWindow(GameData.StorageWindowId);
			Ui.Clips();
			WindowManager.Instance.OpenWindow(GameData.SettingsWindowId, 1);
			Ui.Clips();
			// An unknown id changes nothing: the settings stay on top.
			WindowManager.Instance.OpenWindow("nowhere");
			Assert.IsType<SettingsWindowContent>(Ui.Window.GetContent());
			WindowManager.Instance.CloseAllWindows();
			Ui.Clips();
			Assert.False(WindowManager.Instance.HasWindowOpened());
			Assert.False(Ui.Window.gameObject.activeSelf);

			// The window opens again on a fresh content after everything closed.
			WindowManager.Instance.OpenWindow(GameData.StorageWindowId);
			Ui.Clips();
			Assert.IsType<StorageWindowContent>(Ui.Window.GetContent());
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void MessageBoxFallsBackToTheDefaultPresetAndAPopulationCostShowsThePopulationText()
	{
		using (new ParkWorld())
		{
			// With its preset removed, SpeedUp falls back to the default preset, which still shows
			// the data's message and runs the callback.
			WindowManager.Instance.messageBoxSettings.presetList.RemoveAll(p => p.type == MessageBox.MessageActionType.SpeedUp);
			bool ok = false;
			Ui.Box.ShowMessageByAction(MessageBox.MessageActionType.SpeedUp, new MessageBox.MessageBoxData("Hurry", "Speed"), () => ok = true);
			MessageBoxContent shown = Ui.Shown;
			Assert.Equal("Hurry", shown.messageText.text);
			Ui.Click(shown, "Ok");
			Assert.True(ok);

			// A population cost replaces the given message with the population text.
			var cost = new MessageBox.MessageBoxData("Pay", "Cost", new ProductAmount(GameSetup.data.population, 2));
			Ui.Box.ShowMessageByAction(MessageBox.MessageActionType.ConfirmAction, cost);
			shown = Ui.Shown;
			Assert.Equal("Not enough visitors", shown.messageText.text);
		}
	}

	[Fact]
	public void MessageBoxButtonsWaitForTheInputDelay()
	{
		using (new ParkWorld())
		{
			int yes = 0;
			Assert.True(ParkWorld.RunUntil(() => !Gfx2DInputManager.Instance.isSuspended)); // the loading's input pause
			// 0.5 is the input delay: a click right away is ignored, one 40 frames later counts.
			Ui.Box.ShowMessageByAction(MessageBox.MessageActionType.ConfirmAction, null, () => yes++, null, null, 0.5f);
			Gfx2DButtonFast button = Ui.Button(Ui.Box, "Yes");
			Clicks.On(button.Rect2D);
			Assert.Equal(0, yes);
			ParkWorld.Frames(40);
			Clicks.On(button.Rect2D);
			Assert.Equal(1, yes);
		}
	}
}
