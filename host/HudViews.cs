// The engine's part for the main HUD's views: its buttons (a column on the right edge, each with its star), the build
// panel's list templates, layouts and inspector-wired list events, the building tooltip, the building menu's button row,
// the player's plate and the park info it opens, the font's glyphs and the message box presets' texts.
using System.Collections.Generic;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		/// <summary>The blank font: a plain glyph per printable ASCII character (32 px, advance 16, a 14 x 30 box).</summary>
		static Font BlankFont()
		{
			var glyphs = new List<CharacterInfo>();
			for (char c = ' '; c <= '~'; c++)
				glyphs.Add(new CharacterInfo { index = c, advance = 16, minX = 1, maxX = 15, minY = -6, maxY = 24 });
			return new Font("Blank") { fontSize = 32, characterInfo = glyphs.ToArray() };
		}
	}

	public static partial class Prefabs
	{
		/// <summary>The preset texts as the callers fill them: a level (or time) where they pass one, none elsewhere.</summary>
		static string MessageText(global::MessageBox.MessageActionType type)
		{
			switch (type)
			{
				case global::MessageBox.MessageActionType.ActionLocked:
				case global::MessageBox.MessageActionType.CurrierSlotLocked: return "Unlocks at level {0}";
				case global::MessageBox.MessageActionType.InsufficientResources: return "Not enough resources";
				case global::MessageBox.MessageActionType.ConfirmSell: return "Sell?";
				case global::MessageBox.MessageActionType.SpeedUp: return "Speed up?";
				case global::MessageBox.MessageActionType.StorageFull: return "The storage is full";
				case global::MessageBox.MessageActionType.ConfirmAction: return "Are you sure?";
				case global::MessageBox.MessageActionType.UpgradeStorage: return "Upgrade the storage?";
				case global::MessageBox.MessageActionType.AlternateCost: return "Pay the missing products with gems?";
				case global::MessageBox.MessageActionType.CurrierBuySlot: return "Buy a courier slot?";
				case global::MessageBox.MessageActionType.CurrierEmpty: return "The courier is empty";
				case global::MessageBox.MessageActionType.RequiredProducts: return "Products required";
				default: return "";
			}
		}

		/// <summary>A rect at (x, y) of its parent, w x h of it (fractions).</summary>
		static T Part<T>(string name, Transform parent, float x, float y, float w, float h) where T : Component { return Area(Rect<T>(name, parent), x, y, w, h); }

		/// <summary>The HUD's buttons, a column on the right edge above the build panel, each with its star in its corner.</summary>
		static void HudButtons(MainHud hud)
		{
			string[] names = { "Build", "Storage", "HeroTasks", "Workshop", "Takeaway", "Supply" };
			string[] calls = { "OnButtonPressed", "OnOpenStorageWindow", "OnOpenHeroTasksWindow", "OnOpenWorkshopWindow", "OnOpenTakeawayWindow", "OnOpenSupplyWindow" };
			var stars = new Gfx2DRect[names.Length];
			var buttons = new GameObject[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				Gfx2DButton button = GameButton(names[i] + "Button", hud.transform, hud, calls[i]);
				buttons[i] = button.gameObject;
				Area(button, 0.935f, 0.85f - i * 0.1f, 0.055f, 0.09f);
				stars[i] = Part<Gfx2DRect>("Star", button.transform, 0.7f, 0.7f, 0.3f, 0.3f);
				Sprite(stars[i].gameObject);
			}
			hud.openBuildButtonStar = stars[0];
			hud.heroTaskButtonStar = stars[2];
			hud.workshopButtonStar = stars[3];
			hud.takeawayButtonStar = stars[4];
			stars[1].gameObject.SetActive(false);
			stars[5].gameObject.SetActive(false);
			// The supply button's star is its badge while cargo waits to be collected, and its icon the courier, loaded or empty.
			var cargo = buttons[5].AddComponent<SuppliesButtonBadgeHelper>();
			cargo.badge = stars[5].gameObject;
			cargo.courierMesh = buttons[5].GetComponent<Gfx2DButton>().icon;
			cargo.courierEmptySprite = data.blankSprite;
			cargo.courierWithOrderSprite = GameData.OwnIcon("courier");
			var shown = hud.gameObject.AddComponent<BuildingButtons>();
			shown.buttons = new[] { buttons[3], buttons[4], buttons[5] };
		}

		/// <summary>
		/// The build panel's lists: items laid out in a row (categories 3:1, buildings 3:2), a category's selection fills
		/// the buildings, a building dragged out of its list drops on the map, a long press shows its tooltip.
		/// </summary>
		static void BuildLists(MainHud hud)
		{
			hud.headerList.templateItem.GetComponent<Gfx2DRect>().aspectRatio = 3f;
			hud.contentList.templateItem = BuildingItem();
			foreach (Gfx2DListCtrl list in new[] { hud.headerList, hud.contentList })
				list.contentRect.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>().paddingSpacing = 8f;
			hud.contentList.dragOut = true;
			hud.contentList.itemLongPress = true;
			((BuildingWidgetCategoryItem)hud.headerList.templateItem).categoryStar.gameObject.SetActive(false);
			PersistentCalls.Add(hud.headerList.gameObject, hud.headerList, "onSelectionChanged", hud, "OnPanelSelectionChanged");
			PersistentCalls.Add(hud.contentList.gameObject, hud.contentList, "onDrop", hud, "OnDropBuilding");
			PersistentCalls.Add(hud.contentList.gameObject, hud.contentList, "onLongPress", hud, "OnLongPressBuilding");
			PersistentCalls.Add(hud.contentList.gameObject, hud.contentList, "onPressEnd", hud, "OnLongPressEnd");
		}

		/// <summary>The tooltip a long press on a producing building's item shows: the production time and the products.</summary>
		static TooltipWidget_Building BuildingTooltip()
		{
			GameObject go = Prefab("BuildingTooltip");
			go.AddComponent<Gfx2DRect>();
			var tooltip = go.AddComponent<TooltipWidget_Building>();
			tooltip.timeText = Text("Time", go.transform);
			Area(tooltip.timeText, 0f, 0.7f, 1f, 0.3f);
			tooltip.productList = Part<Gfx2DListCtrlLite>("Products", go.transform, 0f, 0f, 1f, 0.7f);
			GameObject item = Prefab("TooltipProduct");
			item.AddComponent<Gfx2DRect>();
			var product = item.AddComponent<ProductListItem>();
			product.simpleItem = true;
			product.productIcon = Sprite(Part<Gfx2DRect>("Icon", item.transform, 0f, 0f, 0.5f, 1f).gameObject);
			product.productCount = Text("Count", item.transform);
			Area(product.productCount, 0.5f, 0f, 0.5f, 1f);
			tooltip.productList.templateItem = product;
			tooltip.productList.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>(); // the products side by side, each its icon and count
			item.GetComponent<Gfx2DRect>().aspectRatio = 2f;
			go.AddComponent<TooltipClip>();
			return tooltip;
		}

		/// <summary>A building's item: a form for buildings that cost population and one for the others, each available or locked.</summary>
		static BuildingWidgetBuildingItem BuildingItem()
		{
			GameObject go = Prefab("BuildingItem");
			go.AddComponent<Gfx2DRect>().aspectRatio = 1.5f;
			go.AddComponent<TutorialItem>();
			var item = go.AddComponent<BuildingWidgetBuildingItem>();
			item.BuildingItemRequiresPopulation = ItemForm("RequiresPopulation", go.transform);
			item.BuildingItemRewardsPopulation = ItemForm("RewardsPopulation", go.transform);
			return item;
		}

		static BuildingWidgetBuildingItemForm ItemForm(string name, Transform parent)
		{
			var form = Rect<BuildingWidgetBuildingItemForm>(name, parent);
			form.AvailableState = ItemState("Available", form.transform, name == "RequiresPopulation");
			form.LockedState = ItemState("Locked", form.transform, name == "RequiresPopulation");
			return form;
		}

		/// <summary>One look of an item: the name on top, the icon, the count against the maximum, the cost, the unlock text and the new-building star.</summary>
		static BuildingWidgetBuildingItemState ItemState(string name, Transform parent, bool requiresPopulation)
		{
			var state = Rect<BuildingWidgetBuildingItemState>(name, parent);
			Transform t = state.transform;
			state.icon = Sprite(Part<Gfx2DRect>("Icon", t, 0.3f, 0.35f, 0.4f, 0.45f).gameObject);
			state.titleText = Text("Title", t);
			Area(state.titleText, 0f, 0.8f, 1f, 0.2f);
			state.restriction = Text("Count", t);
			Area(state.restriction, 0f, 0.15f, 0.5f, 0.2f);
			state.unlockText = Text("Unlock", t);
			Area(state.unlockText, 0f, 0f, 1f, 0.15f);
			state.cost = Amount("Cost", t, 0.5f, 0.15f);
			if (requiresPopulation) state.populationRequirement = Amount("Population", t, 0.7f, 0.35f);
			else state.populationReward = Amount("Population", t, 0.7f, 0.35f);
			state.notificationIcon = Sprite(Part<Gfx2DRect>("New", t, 0.8f, 0.6f, 0.2f, 0.2f).gameObject);
			return state;
		}

		/// <summary>A product and its amount.</summary>
		static ItemWithAmountListItem Amount(string name, Transform parent, float x, float y)
		{
			var amount = Part<ItemWithAmountListItem>(name, parent, x, y, 0.3f, 0.2f);
			amount.productIcon = Sprite(Part<Gfx2DRect>("Icon", amount.transform, 0f, 0f, 0.4f, 1f).gameObject);
			amount.amountText = Text("Amount", amount.transform);
			Area(amount.amountText, 0.4f, 0f, 0.6f, 1f);
			return amount;
		}

		/// <summary>
		/// The player's plate in the HUD's top left corner (the level and the XP bar), whose tap opens the park info: a panel
		/// with the level, the XP bar, a row of what the next level unlocks, the park's name (a tap on it opens the keyboard,
		/// whose finished text names the park) and the close button. The park info stays on the screen while the HUD is slid off.
		/// </summary>
		static void PlayerPlate(MainHud hud)
		{
			var info = Rect<ParkInfo>("ParkInfo", hud.transform);
			info.gameObject.AddComponent<TooltipWidget>();
			info.gameObject.AddComponent<TooltipClip>();
			hud.GetComponent<HudStates>().parkInfo = info.gameObject;
			Transform panel = Part<Gfx2DRect>("Panel", info.transform, 0.25f, 0.2f, 0.5f, 0.6f).transform;
			Sprite(panel.gameObject);
			info.curretLevel = Area(Text("Level", panel), 0f, 0.8f, 0.2f, 0.2f);
			info.currentXPProgress = Area(XpBar(panel), 0.2f, 0.8f, 0.6f, 0.2f);
			info.rewardList = Area(List<Gfx2DListCtrl>("Rewards", panel), 0f, 0.4f, 1f, 0.3f);
			info.rewardList.templateItem = IconRow(info.rewardList.templateItem);
			info.rewardList.contentRect.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>().paddingSpacing = 8f;
			info.parkNameTxt = Area(Text("ParkName", panel), 0.2f, 0.1f, 0.6f, 0.2f);
			info.parkNameKeyboardComp = info.parkNameTxt.gameObject.AddComponent<DorlaBex.UI.KeyboardControllerComponent>();
			var nameTap = info.parkNameTxt.gameObject.AddComponent<Gfx2DInputReceiverClick>();
			PersistentCalls.Add(nameTap.gameObject, nameTap, "onPointerClick", info.parkNameKeyboardComp, "OpenKeyboard");
			PersistentCalls.Add(nameTap.gameObject, info.parkNameKeyboardComp, "onFinishInput", info, "set_OnFinishParkNameInput");
			Area(Button("Close", panel, info, "Close"), 0.9f, 0.9f, 0.1f, 0.1f);
			panel.gameObject.SetActive(false);

			Gfx2DButtonFast button = Area(Button("PlayerPlate", hud.transform, info, "Open"), 0.01f, 0.88f, 0.15f, 0.1f);
			PersistentCalls.Add(button.gameObject, button, "onClick", info, "RefreshContent");
			var plate = button.gameObject.AddComponent<PlayerNamePlate>();
			plate.playerLevel = Area(Text("Level", button.transform), 0f, 0f, 0.3f, 1f);
			plate.xpProgressBar = Area(XpBar(button.transform), 0.3f, 0.3f, 0.7f, 0.4f);
		}

		/// <summary>An XP bar: its fill and the padding after it share its length by their flex factors (no aspect ratio of their own).</summary>
		static UIProgressBar XpBar(Transform parent)
		{
			var bar = Rect<UIProgressBar>("XpBar", parent);
			bar.progressHolder = bar.Rect2D;
			bar.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
			bar.progressFillItem = Weighted("Fill", bar.transform);
			Sprite(bar.progressFillItem.gameObject);
			bar.progressPaddingItem = Weighted("Padding", bar.transform);
			return bar;
		}
	}

	/// <summary>
	/// The HUD's buttons that tap a building of the park (workshop, takeaway, supply depot), shown while that building
	/// stands: each button's call taps it, and the starter park has none of them.
	/// </summary>
	public class BuildingButtons : MonoBehaviour
	{
		public GameObject[] buttons;

		void Update()
		{
			buttons[0].SetActive(BuildingManager.Instance.workshopBuildingInstance != null);
			buttons[1].SetActive(BuildingManager.Instance.takeawayBuildingInstance != null);
			buttons[2].SetActive(SupplyManager.Instance.suppliesBuildingInstance != null);
		}
	}

	/// <summary>
	/// Stands in for the tooltip's open and close clips: its parts show from its open event to its close event. The tooltip
	/// itself stays active, as its animator does, so the layout of its next open reaches it; its parts, shown after the
	/// open's refresh (the event's persistent calls come first), are laid out again once shown.
	/// </summary>
	public class TooltipClip : MonoBehaviour
	{
		void Awake()
		{
			var tooltip = GetComponent<TooltipWidget>();
			tooltip.openEvent.AddListener(() => Show(true));
			tooltip.closeEvent.AddListener(() => Show(false));
		}

		void Show(bool shown)
		{
			foreach (Transform part in transform) part.gameObject.SetActive(shown);
			if (shown) GetComponent<Gfx2DRect>().RefreshLayout();
		}
	}
}
