// The engine's part for the interface: the window contents, message box presets, building menu item calls and the two
// buildings the menu and the minigame launch need (a kiosk whose menu opens the settings window and sells it, an
// arcade offering the gauge game), plus what the prefabs' inspector calls and animation clips would do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		public const string StorageWindowId = "storage", SettingsWindowId = "settings", GaugeWindowId = "gauge";
		public const string SellItemId = "sell", ProxyItemId = "proxy0";

		public BuildingAsset kiosk, arcade;
		public MinigameProperties arcadeGame;
		public BuildingCategory gamesCategory;
		public StorageWindowContent storageWindow;
		public SettingsWindowContent settingsWindow;
		public MinigamePacmanWindowContent gaugeWindow;
		public MessageBoxContent okBox, yesNoBox;

		void MakeInterfaceData()
		{
			AddValues(globalValues.windowIdEnumData, StorageWindowId, SettingsWindowId, GaugeWindowId);
			AddValues(globalValues.menuItemIdEnumData, ProxyItemId);

			// The kiosk: its menu opens the settings window (window proxy) and sells it.
			var proxy = Asset<BuildingComponentAsset_WindowProxy>("kiosk_proxy");
			proxy.windowList.Add(new BuildingComponentAsset_WindowProxy.WindowLink { windowId = new WindowIdEnum { Value = SettingsWindowId }, icon = blankSprite });
			kiosk = Building("kiosk", 1, 1, proxy, Asset<BuildingComponentAsset_Sell>("kiosk_sell"));

			// The arcade: a tap offers the gauge game for a token; its model holds the game's settings.
			arcadeGame = Asset<MinigameProperties>("arcade_game");
			arcadeGame.rewards.Add(new MinigameProperties.RewardLevels { scoreLimit = 100, reward = new List<ProductAmount> { new ProductAmount(coins, 20) } });
			arcade = MinigameBuilding("arcade", arcadeGame, "Keep the cursor in the green", GaugeWindowId);
			var gauge = Asset<PacmanMinigameAsset>("arcade_gauge");
			gauge.useCurve = true;
			gauge.curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			gauge.curve2 = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(1f, 0.5f));
			gauge.minigameLength = 10f;
			gauge.conversionRate = 0.1f;
			gauge.rewardProduct = coins;
			arcade.model.gameObject.AddComponent<MinigameBuilding>().minigameAssets.Add(gauge);

			gamesCategory = Category("games", true, kiosk, arcade);
			builderAsset.categoryList.Add(gamesCategory);

			storageWindow = Prefabs.StorageWindow(this);
			settingsWindow = Prefabs.SettingsWindow(this);
			gaugeWindow = Prefabs.GaugeWindow(this);
			okBox = Prefabs.MessageBoxPreset("OkBox", "Ok");
			yesNoBox = Prefabs.MessageBoxPreset("YesNoBox", "Yes", "No");
		}
	}

	public static partial class Prefabs
	{
		static readonly global::MessageBox.MessageActionType[] s_okMessages =
		{
			global::MessageBox.MessageActionType.Default, global::MessageBox.MessageActionType.InsufficientResources, global::MessageBox.MessageActionType.StorageFull,
			global::MessageBox.MessageActionType.CurrierSlotLocked, global::MessageBox.MessageActionType.CurrierEmpty, global::MessageBox.MessageActionType.ActionLocked,
		};

		// --- Managers: the window list, the message box presets and the window proxy's menu item ids ---
		static void Windows(WindowManager windows, GameData d)
		{
			windows.windowList.Add(new WindowManager.WindowData { windowId = new WindowIdEnum { Value = GameData.StorageWindowId }, prefab = d.storageWindow });
			windows.windowList.Add(new WindowManager.WindowData { windowId = new WindowIdEnum { Value = GameData.SettingsWindowId }, prefab = d.settingsWindow });
			windows.windowList.Add(new WindowManager.WindowData { windowId = new WindowIdEnum { Value = GameData.GaugeWindowId }, prefab = d.gaugeWindow });
			// A preset per kind of message: those that only inform have an Ok button, the others ask yes or no.
			foreach (global::MessageBox.MessageActionType type in Enum.GetValues(typeof(global::MessageBox.MessageActionType)))
				windows.messageBoxSettings.presetList.Add(new global::MessageBox.BtnData
				{
					type = type, prefab = Array.IndexOf(s_okMessages, type) >= 0 ? d.okBox : d.yesNoBox,
					defaultTitle = type.ToString(), defaultMessage = MessageText(type), defaultButtonText = "Ok", defaultPopulationRequiredText = "Not enough visitors",
				});
			windows.proxyItemIdList.Add(new MenuItemIdEnum { Value = GameData.ProxyItemId });
			windows.tooltipList.Add(BuildingTooltip());
		}

		/// <summary>A button: a rect with its sprite, whose onClick calls target.method (as the inspector's call would).</summary>
		static Gfx2DButtonFast Button(string name, Transform parent, UnityEngine.Object target, string method)
		{
			var button = Rect<Gfx2DButtonFast>(name, parent);
			button.icon = Sprite(button.gameObject);
			if (target != null) PersistentCalls.Add(button.gameObject, button, "onClick", target, method);
			return button;
		}

		static Gfx2DButton GameButton(string name, Transform parent, UnityEngine.Object target, string method)
		{
			var button = Rect<Gfx2DButton>(name, parent);
			button.icon = Sprite(button.gameObject);
			PersistentCalls.Add(button.gameObject, button, "onClick", target, method);
			return button;
		}

		static Gfx2DWindowContent Content<T>(string name, string title) where T : Gfx2DWindowContent
		{
			GameObject go = Prefab(name);
			go.AddComponent<Gfx2DRect>();
			var content = go.AddComponent<T>();
			content.title = title;
			content.backgroundSprite = data.blankSprite;
			return content;
		}

		public static StorageWindowContent StorageWindow(GameData d)
		{
			var content = (StorageWindowContent)Content<StorageWindowContent>("StorageWindow", "Storage");
			Transform t = content.transform;
			content.productList = List<Gfx2DListCtrl>("Products", t);
			content.productList.templateItem = AmountRow(content.productList.templateItem, true); // a product and the amount stored
			content.capacityText = Text("Capacity", t);
			content.popupPosRect = Rect<Gfx2DRect>("PopupArea", t);
			content.sellPopup = Rect<SellPopup>("SellPopup", t);
			content.sellPopup.storageWindow = content;
			content.upgradeHud = Rect<StorageUpgradeHud>("UpgradeHud", t);
			content.upgradeButton = Button("Upgrade", t, content, "OnUpgrade").gameObject;
			Button("Close", t, content, "OnCloseWindow");
			return content;
		}

		/// <summary>A toggle: its on button turns it off, its off button on, and its change calls target.method(bool).</summary>
		static ToggleWidget Toggle(string name, Transform parent, SettingsWindowContent target, string method)
		{
			var toggle = Rect<ToggleWidget>(name, parent);
			toggle.onButton = Button("On", toggle.transform, toggle, "OnToggleOff");
			toggle.offButton = Button("Off", toggle.transform, toggle, "OnToggleOn");
			PersistentCalls.Add(toggle.gameObject, toggle, "toggleEvent", target, method);
			return toggle;
		}

		public static SettingsWindowContent SettingsWindow(GameData d)
		{
			var content = (SettingsWindowContent)Content<SettingsWindowContent>("SettingsWindow", "Settings");
			Transform t = content.transform;
			content.eulaSceneName = LegalSceneName;
			content.normalLayer = Rect<Gfx2DRect>("Normal", t);
			content.debugLayer = Rect<Gfx2DRect>("Debug", t);
			content.aboutLayer = Rect<Gfx2DRect>("About", t);
			Transform normal = content.normalLayer.transform;
			content.cheatModeText = Text("CheatMode", content.debugLayer.transform);
			content.debugModeText = Text("DebugMode", content.debugLayer.transform);
			content.debugButton = Button("DebugButton", normal, null, null).gameObject;
			content.toggleMusic = Area(Toggle("Music", normal, content, "OnToggleMusic"), 0.1f, 0.1f, 0.3f, 0.1f);
			content.toggleSound = Area(Toggle("Sound", normal, content, "OnToggleSound"), 0.1f, 0.25f, 0.3f, 0.1f);
			content.toggleNotifications = Area(Toggle("Notifications", normal, content, "OnToggleNotifications"), 0.1f, 0.4f, 0.3f, 0.1f);
			Area(Button("Reset", normal, content, "OnResetProgress"), 0.1f, 0.85f, 0.2f, 0.1f);
			Area(Button("Close", normal, content, "OnBtnClose"), 0.4f, 0.85f, 0.2f, 0.1f);
			return content;
		}

		public static MinigamePacmanWindowContent GaugeWindow(GameData d)
		{
			var content = (MinigamePacmanWindowContent)Content<MinigamePacmanWindowContent>("GaugeWindow", "Gauge");
			content.disableWinFrame = true;
			content.widget = Rect<MinigameGaugeWidget>("Gauge", content.transform);
			content.cursorHighlight = Sprite(Rect<Gfx2DRect>("CursorHighlight", content.transform).gameObject);
			// The highlight's pulse clip scores the cursor twice a second; a tap anywhere on the window pushes it up.
			content.cursorHighlight.gameObject.AddComponent<MinigameCursorHighlight>().windowContent = content;
			var beat = content.cursorHighlight.gameObject.AddComponent<LoopClip>();
			beat.eventName = "OnAnimationEvent";
			Button("Tap", content.transform, content, "OnAction");
			return content;
		}

		/// <summary>A message box preset: title, message and button text, and a button per answer calling the content's On{answer}.</summary>
		public static MessageBoxContent MessageBoxPreset(string name, params string[] answers)
		{
			GameObject go = Prefab(name);
			go.AddComponent<Gfx2DRect>();
			// Instantiated at the root, a rect is 1 x 1: it covers the screen once parented, as the building HUDs' roots.
			FitToScreen(go);
			var content = go.AddComponent<MessageBoxContent>();
			content.titleText = Text("Title", go.transform);
			content.messageText = Text("Message", go.transform);
			content.buttonText = Text("ButtonText", go.transform);
			content.buttonProductAmount = Text("Price", go.transform); // a speed-up's or missing goods' price, on the answer
			// The answers side by side along the bottom.
			for (int i = 0; i < answers.Length; i++)
				content.buttonList.Add(Area(GameButton(answers[i], go.transform, content, "On" + answers[i]), (float)i / answers.Length, 0f, 1f / answers.Length, 0.2f));
			return content;
		}

		static void MessageBoxParts(global::MessageBox box)
		{
			Blocker(box.gameObject);
			box.verticalLayout = Rect<Gfx2DRect>("Vertical", box.transform);
			box.horizontalLayout = Rect<Gfx2DRect>("Horizontal", box.verticalLayout.transform);
			box.contentHolder = Rect<Gfx2DRect>("Content", box.horizontalLayout.transform);
		}

		static void MinigameBoxParts(global::MinigameMessageBox box)
		{
			Blocker(box.gameObject);
			box.contentHolder = Rect<Gfx2DRect>("Content", box.transform);
			Transform t = box.contentHolder.transform;
			MinigameMessageBox.Content c = box.content;
			c.titleText = Text("Title", t);
			c.instructionText = Text("Instructions", t);
			c.costText = Text("Cost", t);
			c.creditsText = Text("Credits", t);
			c.background = Sprite(Rect<Gfx2DRect>("Background", t).gameObject);
			c.minigameIcon = Sprite(Rect<Gfx2DRect>("Icon", t).gameObject);
			c.tokenIcons.Add(Sprite(Rect<Gfx2DRect>("TokenIcon", t).gameObject));
			c.rewardsList = Area(List<Gfx2DListCtrlLite>("Rewards", t), 0.2f, 0.25f, 0.6f, 0.15f);
			c.rewardsList.templateItem = RewardRow(c.rewardsList.templateItem);
			c.rewardsList.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>(); // the rewards side by side
			c.acceptButton = Area(Button("Accept", t, box, "OnYes"), 0.2f, 0.1f, 0.2f, 0.1f);
			Area(Button("Cancel", t, box, "OnCancel"), 0.5f, 0.1f, 0.2f, 0.1f);
			// The close clip ends by calling Closed.
			box.gameObject.AddComponent<Clips>();
		}

		/// <summary>The building menu's button and its items: sell asks BuildingManager, the proxy item runs the component's function 0.</summary>
		static void MenuParts(global::BuildingMenu menu)
		{
			GameObject go = Prefab("BuildingMenuButton");
			go.AddComponent<Gfx2DRect>();
			Sprite(go);
			go.AddComponent<TutorialItem>();
			menu.buttonPrefab = go.AddComponent<BuildingMenuButton>();
			foreach (string itemId in MenuCalls.actions.Keys)
				menu.menuItems.Add(new global::BuildingMenu.MenuItem { itemId = new MenuItemIdEnum { Value = itemId } });
			menu.menuItems.Add(new global::BuildingMenu.MenuItem { itemId = new MenuItemIdEnum { Value = GameData.ProxyItemId }, specificFunctionParam = 0 });
			menu.gameObject.AddComponent<MenuCalls>();
		}

		/// <summary>The screen's full-size back takes every input that lands on it and hands none on, so nothing under the screen gets it.</summary>
		static void Blocker(GameObject go)
		{
			var back = go.AddComponent<Gfx2DInputReceiver>();
			back.pointerDown = back.pointerUp = back.pointerClick = back.longPress = true;
			back.beginDrag = back.drag = back.endDrag = true;
		}

		static void WindowParts(Gfx2DWindow window)
		{
			Blocker(window.gameObject);
			foreach (Gfx2DWindow.PanelData panel in new[] { window.mainPanel, window.secondaryPanel })
			{
				Transform holder = Rect<Gfx2DRect>(panel == window.mainPanel ? "MainPanel" : "SecondaryPanel", window.transform).transform;
				if (panel.windowPanel == null) panel.windowPanel = Sprite(Rect<Gfx2DRect>("Panel", holder).gameObject);
				if (panel.windowTitle == null) panel.windowTitle = Text("Title", holder);
				panel.panelContentWithFrameRect = Rect<Gfx2DRect>("Frame", holder);
				if (panel.contentRect == null) panel.contentRect = Rect<Gfx2DRect>("Content", panel.panelContentWithFrameRect.transform);
				panel.panelContentSimpleRect = Rect<Gfx2DRect>("Simple", holder);
			}
			// The standard frame's close button, in its top corner in front of the content.
			Area(GameButton("Close", window.mainPanel.panelContentWithFrameRect.transform, window, "CloseButtonHandler"), 0.92f, 0.92f, 0.08f, 0.08f).GetComponent<Gfx2DRect>().zOffset = -0.5f;
			window.gameObject.AddComponent<Clips>();
		}

		/// <summary>The scene's debug view (its text layers), off until debug mode is turned on.</summary>
		public static GameObject DebugObject(Transform parent)
		{
			GameObject go = Rect<Gfx2DRect>("Debug", parent).gameObject;
			go.SetActive(false);
			return go;
		}

		static void HudParts(MainHud hud, TopBar bar, GameData d)
		{
			hud.storageWindowId = new WindowIdEnum { Value = GameData.StorageWindowId };
			hud.storageDisplay = Rect<StorageDisplay>("StorageDisplay", hud.transform);
			hud.storageDisplay.storageCapacity = Text("Capacity", hud.storageDisplay.transform);
			bar.rewardTargetList.Add(new TopBar.TargetItem { product = d.coins, target = bar.coinsItem });
			bar.rewardTargetList.Add(new TopBar.TargetItem { product = d.gems, target = bar.gemsItem });
			GameObject item = Prefab("RewardHudItem");
			item.AddComponent<Gfx2DRect>();
			bar.rewardHudItemPrefab = item.AddComponent<RewardHudItem>();
			bar.rewardHudItemPrefab.icon = Sprite(Rect<Gfx2DRect>("Icon", item.transform).gameObject);
			bar.rewardHudItemPrefab.text = Text("Amount", item.transform);
			bar.rewardHudItemPrefab.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		}
	}

	/// <summary>
	/// Stands in for Unity's persistent calls (the inspector's event entries): on each instance, the event of source calls
	/// target's method, with the event's bool or string when it has one (a property by its setter, set_ and its name), or a
	/// fixed bool (a static argument) when the call names one. The references point into the instance, as Unity's do.
	/// </summary>
	public class PersistentCalls : MonoBehaviour
	{
		[Serializable]
		public class Call
		{
			public UnityEngine.Object source, target;
			public string eventName, method;
			public bool hasArgument, argument;
		}

		public List<Call> calls;

		public static void Add(GameObject go, UnityEngine.Object source, string eventName, UnityEngine.Object target, string method)
		{
			PersistentCalls pc = go.GetComponent<PersistentCalls>() ?? go.AddComponent<PersistentCalls>();
			pc.calls.Add(new Call { source = source, eventName = eventName, target = target, method = method });
		}

		public static void Add(GameObject go, UnityEngine.Object source, string eventName, UnityEngine.Object target, string method, bool argument)
		{
			Add(go, source, eventName, target, method);
			Call call = go.GetComponent<PersistentCalls>().calls[^1];
			call.hasArgument = true;
			call.argument = argument;
		}

		void Awake()
		{
			foreach (Call call in calls)
			{
				object ev = call.source.GetType().GetField(call.eventName).GetValue(call.source);
				UnityEngine.Object target = call.target;
				if (ev is UnityEvent<bool> boolEvent)
				{
					MethodInfo m = target.GetType().GetMethod(call.method, new[] { typeof(bool) });
					boolEvent.AddListener(b => m.Invoke(target, new object[] { b }));
				}
				else if (ev is UnityEvent<string> stringEvent)
				{
					MethodInfo m = target.GetType().GetMethod(call.method, new[] { typeof(string) });
					stringEvent.AddListener(s => m.Invoke(target, new object[] { s }));
				}
				else if (call.hasArgument)
				{
					MethodInfo m = target.GetType().GetMethod(call.method, new[] { typeof(bool) });
					bool argument = call.argument;
					((UnityEvent)ev).AddListener(() => m.Invoke(target, new object[] { argument }));
				}
				else
				{
					MethodInfo m = target.GetType().GetMethod(call.method, Type.EmptyTypes);
					((UnityEvent)ev).AddListener(() => m.Invoke(target, null));
				}
			}
		}
	}

	/// <summary>The building menu items' calls into BuildingManager, which lives outside the menu's prefab.</summary>
	public class MenuCalls : MonoBehaviour
	{
		public static readonly Dictionary<string, Action<BuildingManager>> actions = new Dictionary<string, Action<BuildingManager>>
		{
			{ "accept", m => m.OnMenuAccept() }, { "reject", m => m.OnMenuReject() }, { "rotate", m => m.OnMenuRotate() },
			{ "move", m => m.OnMenuMove() }, { GameData.SellItemId, m => m.OnMenuSell() }, { "speedup", m => m.OnSpeedUp() },
		};

		void Awake()
		{
			foreach (global::BuildingMenu.MenuItem item in GetComponent<global::BuildingMenu>().menuItems)
				if (actions.TryGetValue(item.itemId.Value, out Action<BuildingManager> action))
					item.onClick.AddListener(() => action(BuildingManager.Instance));
		}
	}

	/// <summary>
	/// Stands in for the animation clips of the window and the minigame box (there is no animator): each event that starts
	/// a clip calls the clip's events back after its length, as the clip would.
	/// </summary>
	public class Clips : MonoBehaviour
	{
		public const float Length = 0.25f;

		void Awake()
		{
			var window = GetComponent<Gfx2DWindow>();
			if (window != null)
			{
				window.openEvent.AddListener(() => Play(null, window.OnEventOpen));
				window.closeEvent.AddListener(() => Play(null, window.OnEventClose));
				window.pushBackEvent.AddListener(() => Play(null, window.OnEventPushBack));
				window.pushBackEndEvent.AddListener(() => Play(null, window.OnEventOpen));
				window.restoreEvent.AddListener(() => Play(window.OnRestoreFirstFrame, window.OnEventOpen));
			}
			var box = GetComponent<global::MinigameMessageBox>();
			if (box != null) box.onClose.AddListener(() => Play(null, box.Closed));
		}

		void Play(Action firstFrame, Action end) { StartCoroutine(Clip(firstFrame, end)); }

		/// <summary>A clip of the given length that only has its end event.</summary>
		public static IEnumerator After(float length, Action end)
		{
			yield return new WaitForSeconds(length);
			end();
		}

		static IEnumerator Clip(Action firstFrame, Action end)
		{
			yield return null;
			firstFrame?.Invoke();
			yield return new WaitForSeconds(Length);
			end();
		}
	}
}
