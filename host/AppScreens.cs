// The engine's part for the app's own screens: the settings window's legal, feedback and credits pages (the web view and
// the credits roll), the in-game toasts and notices, the notification and friends parts of the HUD, the store's shop
// window and the minigame box's add-tokens button, with what their clips and inspector entries would call.
using UnityEngine;
using WebView;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		public const string IapShopWindowId = "iapshop";
		public const string Credits = "#Park Builder\nDesign\nThe park team\n#Thanks\nEvery player";

		/// <summary>Called after MakeAttractionData (it adds to the settings window, the managers and the minigame box).</summary>
		void MakeAppScreens()
		{
			AddValues(globalValues.windowIdEnumData, IapShopWindowId);
			Prefabs.SettingsPages(settingsWindow);
			Prefabs.IngameInfoParts(mainAppAsset.ingameInfoPrefab.GetComponent<IngameInfoSystem>());
			mainAppAsset.managersPrefab.AddComponent<nwSocialManager>();
			mainAppAsset.managersPrefab.GetComponent<WindowManager>().windowList.Add(new WindowManager.WindowData { windowId = new WindowIdEnum { Value = IapShopWindowId }, prefab = iapShop });
			Prefabs.TokenButtons(mainAppAsset.minigameMessageBoxPrefab.GetComponent<global::MinigameMessageBox>(), mainAppAsset.hudPrefab.GetComponentInChildren<TopBar>(true).buyTokenWindow);
		}
	}

	public static partial class Prefabs
	{
		/// <summary>The minigame box's add-tokens button, which opens the token popup, and the popup's close button.</summary>
		internal static void TokenButtons(global::MinigameMessageBox box, BuyTokenPopup popup)
		{
			PlaceButton(Button("AddTokens", box.contentHolder.transform, box, "AddTokens"), 0.8f, 0.1f);
			PlaceButton(Button("Close", popup.transform, popup, "Close"), 0.9f, 0.05f);
		}

		/// <summary>
		/// Gives a button its own small area of its parent (fractions) in front of its siblings, so a click lands on it and
		/// not on a sibling that covers the parent.
		/// </summary>
		static Gfx2DButtonFast PlaceButton(Gfx2DButtonFast button, float x, float y, float width = 0.08f, float height = 0.08f)
		{
			Area(button, x, y, width, height).GetComponent<Gfx2DRect>().zOffset = -0.5f;
			return button;
		}

		/// <summary>
		/// The settings window's pages: EULA, privacy, info (GDPR), feedback and credits buttons in a column, the web view
		/// they open and the credits roll (a line per item, '#' lines as headings) that a tap closes; the debug layer's
		/// test-window button opens the store's shop.
		/// </summary>
		internal static void SettingsPages(SettingsWindowContent content)
		{
			Transform normal = content.normalLayer.transform;
			string[] methods = { "OnViewEula", "OnViewPrivacy", "OnViewInfo", "OnViewFeedback", "OnCredits" };
			string[] names = { "Eula", "Privacy", "Info", "Feedback", "Credits" };
			for (int i = 0; i < methods.Length; i++)
				PlaceButton(Button(names[i], normal, content, methods[i]), 0.85f, 0.1f + 0.15f * i, 0.1f, 0.1f);
			content.webViewPrefab = Prefab("WebView").AddComponent<WebViewControl>();
			content.testWindowId = new WindowIdEnum { Value = GameData.IapShopWindowId };
			PlaceButton(Button("TestWindow", content.debugLayer.transform, content, "OnTestWindow"), 0.85f, 0.1f, 0.1f, 0.1f);

			CreditsWidget credits = Rect<CreditsWidget>("CreditsRoll", content.transform);
			credits.scrollSpeed = 100f;
			credits.GetComponent<Gfx2DRect>().zOffset = -1f; // over the window's buttons
			credits.creditsTextFile = new TextAsset(GameData.Credits) { name = "Credits" };
			Button("Tap", credits.transform, credits, "OnTap");
			GameObject item = Prefab("CreditsItem");
			item.AddComponent<Gfx2DRect>();
			var line = item.AddComponent<CreditsItem>();
			line.textComp = Text("Text", item.transform);
			line.typeList.Add(new CreditsItem.TypeData { prefix = "#", height = 60f, fontSize = 40f, font = data.font, material = data.textMaterial, colors = new TextColors() });
			line.typeList.Add(new CreditsItem.TypeData { prefix = string.Empty, height = 40f, fontSize = 28f, font = data.font, material = data.textMaterial, colors = new TextColors() });
			credits.creditsItemTemplate = line;
			credits.gameObject.SetActive(false);
			content.creditsWidget = credits;
		}

		/// <summary>The in-game info: the toast template (hidden; copies are shown) and the notice widget.</summary>
		internal static void IngameInfoParts(IngameInfoSystem info)
		{
			// The toasts' holder is one canvas unit: a toast's copy, made at the root with the template's scale and put
			// under the holder keeping its place, then lands where the template is.
			Transform toasts = Area(Rect<Gfx2DRect>("Toasts", info.transform), 0f, 0f, 1f / 1280f, 1f / 720f).transform;
			IngameMessage message = Rect<IngameMessage>("Message", toasts);
			Area(message, 384f, 324f, 512f, 72f);
			message.infoSystem = info;
			message.textItem = Text("Text", message.transform);
			message.gameObject.AddComponent<InfoClips>();
			message.gameObject.SetActive(false);
			info.messageTemplate = message;

			IngameNotificationWidget widget = Rect<IngameNotificationWidget>("Notice", info.transform);
			Area(widget, 0.3f, 0.8f, 0.4f, 0.1f);
			widget.infoSystem = info;
			widget.iconItem = Sprite(Rect<Gfx2DRect>("Icon", widget.transform).gameObject);
			widget.textItem = Text("Text", widget.transform);
			widget.gameObject.AddComponent<InfoClips>();
			info.notificationWidget = widget;
		}

		/// <summary>
		/// The HUD's notification button (shown while a notice waits) and the notice panel it opens, with its go-to and
		/// dismiss buttons; the friends button with its list (sign-in, the player, friends, sign-out, invite, share), the
		/// friends widget and the signed-in player's name.
		/// </summary>
		static void HudAppParts(MainHud hud)
		{
			GameObject notice = hud.notificationButton.gameObject;
			Area(notice.transform, 0.01f, 0.3f, 0.055f, 0.09f);
			var noticeButton = notice.AddComponent<Gfx2DButtonFast>();
			noticeButton.icon = Sprite(notice);
			PersistentCalls.Add(notice, noticeButton, "onClick", hud, "OpenNotificationHud");
			hud.notificationHud = NoticePanel();

			var friends = Rect<FriendsButtonWidget>("Friends", hud.transform);
			Area(friends, 0.01f, 0.2f, 0.055f, 0.09f);
			Button("Button", friends.transform, friends, "TogglefriendsList");
			friends.friendsList = Rect<Gfx2DListCtrlLite>("List", friends.transform);
			friends.friendsList.gameObject.AddComponent<Gfx2DLayoutGroupVertical>();
			// Beside the button, to its right: a column as wide as two buttons and six rows high.
			Area(friends.friendsList, 1.2f, 0f, 2f, 6f);
			GameObject item = Prefab("FriendsListItem");
			item.AddComponent<Gfx2DRect>();
			var row = item.AddComponent<FriendsListItem>();
			row.playerIcon = Sprite(item);
			row.defaultIcon = row.FacebookLoginSprite = row.FacebookLogoutSprite = row.FacebookAddFriendSprite = row.FacebookShareSprite = data.blankSprite;
			var rowButton = item.AddComponent<Gfx2DButtonFast>();
			rowButton.icon = row.playerIcon;
			PersistentCalls.Add(item, rowButton, "onClick", row, "DoAction");
			friends.friendsList.templateItem = row;

			var player = Rect<SocialPlayerWidget>("Player", hud.transform);
			Area(player, 0.2f, 0.9f, 0.15f, 0.06f);
			player.playerIcon = Sprite(Rect<Gfx2DRect>("Icon", player.transform).gameObject);
			player.playerName = Text("Name", player.transform);
			var widget = Rect<FriendsWidget>("FriendsWidget", hud.transform);
			Area(widget, 0.2f, 0.83f, 0.15f, 0.06f);
			widget.parentWidget = widget.GetComponent<Gfx2DRect>();
			widget.friendsList = List<Gfx2DListCtrl>("List", widget.transform);
			Sprite(widget.friendsList.gameObject);
		}

		static NotificationHud NoticePanel()
		{
			GameObject go = Prefab("NotificationHud");
			go.AddComponent<Gfx2DRect>();
			FitToScreen(go);
			var hud = go.AddComponent<NotificationHud>();
			Transform panel = Area(Rect<Gfx2DRect>("Panel", go.transform), 0.3f, 0.3f, 0.4f, 0.4f).transform;
			Sprite(panel.gameObject);
			hud.title = Text("Title", panel);
			hud.message = Text("Message", panel);
			PlaceButton(Button("GoTo", panel, hud, "GoToAction"), 0.1f, 0.75f, 0.3f, 0.2f);
			PlaceButton(Button("Dismiss", panel, hud, "RemoveNotificaton"), 0.6f, 0.75f, 0.3f, 0.2f);
			go.AddComponent<InfoClips>();
			return hud;
		}
	}

	/// <summary>
	/// Stands in for the clips of the toast, the notice widget and the notice panel: each event that starts a clip calls
	/// the clip's end event back after its length (a toast stays up two seconds).
	/// </summary>
	public class InfoClips : MonoBehaviour
	{
		public const float ToastLength = 2f;

		void Awake()
		{
			var message = GetComponent<IngameMessage>();
			if (message != null) message.displayEvent.AddListener(() => StartCoroutine(Clips.After(ToastLength, message.OnDisplayEnd)));
			var widget = GetComponent<IngameNotificationWidget>();
			if (widget != null)
			{
				widget.openEvent.AddListener(() => StartCoroutine(Clips.After(Clips.Length, widget.OnOpenEnd)));
				widget.closeEvent.AddListener(() => StartCoroutine(Clips.After(Clips.Length, widget.OnCloseEnd)));
			}
			var hud = GetComponent<NotificationHud>();
			if (hud != null)
			{
				hud.openEvent.AddListener(() => StartCoroutine(Clips.After(Clips.Length, () => hud.SetIsOpened(true))));
				hud.closeEvent.AddListener(() => { hud.SetIsOpened(false); StartCoroutine(Clips.After(Clips.Length, hud.OnCloseDone)); });
			}
		}
	}
}
