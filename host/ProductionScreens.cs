// The engine's part for the production buildings' screens: the kitchen's HUD (its products, cook slots and the cook
// level-up popup), the bakery's production window (opened from its menu) and the workshop's HUD with its orders, each
// holding what its code looks up; and the building HUDs' roots, sized to the screen as the HUD is parented.
using System.Collections.Generic;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		public const string ProductionWindowId = "production";

		/// <summary>Runs last: the screens go into the production buildings' data, the window list and the building menu.</summary>
		void MakeProductionScreens()
		{
			// Pies and bread can be made from the start (a product with no unlock condition stays locked).
			foreach (ProductAsset made in new[] { pie, bread })
				made.unlockConditions = new List<ProductUnlockCondition> { new ProductUnlockCondition { unlockCondition = ProductUnlockCondition.UnlockCondition.Park_Level } };
			// The kitchen's third cook slot is bought for 20 coins.
			kitchen.GetSubAsset<BuildingComponentAsset_ProdAdvanced>().cookExpansionSlotCost.Add(new ProductAmount(coins, 20));
			kitchen.hud = Prefabs.ProductionHud();

			// The bakery's menu opens its production window.
			AddValues(globalValues.windowIdEnumData, ProductionWindowId);
			var proxy = Asset<BuildingComponentAsset_WindowProxy>("bakery_proxy");
			proxy.buildingAsset = bakery;
			proxy.windowList.Add(new BuildingComponentAsset_WindowProxy.WindowLink { windowId = new WindowIdEnum { Value = ProductionWindowId }, icon = blankSprite });
			bakery.componentList.Add(proxy);
			mainAppAsset.managersPrefab.GetComponent<WindowManager>().windowList.Add(
				new WindowManager.WindowData { windowId = new WindowIdEnum { Value = ProductionWindowId }, prefab = Prefabs.ProductionWindow() });

			workshop.hud = Prefabs.WorkshopHud();
			Prefabs.CycleArrows(mainAppAsset.buildingMenuPrefab.GetComponent<global::BuildingMenu>());
		}
	}

	public static partial class Prefabs
	{
		/// <summary>A building HUD's root: it covers the screen once parented (the HUD is instantiated on its own, 1 x 1).</summary>
		internal static void FitToScreen(GameObject root)
		{
			root.AddComponent<Gfx2DAspectRatioFilter>().mode = Gfx2DAspectRatioFilter.ModeEnum.fitToScreen;
		}


		static Gfx2DMesh_Sprite Icon(string name, Transform parent) { return Sprite(Rect<Gfx2DRect>(name, parent).gameObject); }

		/// <summary>A list's dragged item, hidden until a drag: the icon of what its row shows, under the finger.</summary>
		static BuildingWidgetDragItem DragIcon(Transform parent)
		{
			var dragged = Rect<BuildingWidgetDragItem>("DragItem", parent);
			dragged.buildingIcon = Sprite(dragged.gameObject);
			dragged.gameObject.SetActive(false);
			return dragged;
		}

		/// <summary>
		/// The kitchen's HUD: its products on the left (dragged onto the cook slots), three cook slots (locked, cooking with
		/// its timer and speed-up price, or done) and the cook level-up popup, which its level-up event opens and fills.
		/// </summary>
		public static ProductionHud ProductionHud()
		{
			GameObject go = Prefab("ProductionHud");
			go.AddComponent<Gfx2DRect>();
			FitToScreen(go);
			var hud = go.AddComponent<global::ProductionHud>();
			PersistentCalls.Add(go, hud, "openEvent", hud, "ForceRefresh");
			PersistentCalls.Add(go, hud, "openEvent", hud, "HideCurrenciesUI");
			PersistentCalls.Add(go, hud, "closeEvent", hud, "OnFinishCloseTransition"); // the close clip's end event

			var cooks = hud.cooksList = Area(Rect<ProductionCookWidget>("Cooks", go.transform), 0.35f, 0.3f, 0.6f, 0.3f);
			// A tap buys, speeds up or collects a slot; a swipe collects. The slots take the whole press, so none of it reaches the park behind.
			cooks.pointerDown = cooks.drag = cooks.pointerUp = cooks.pointerClick = cooks.longPress = cooks.beginDrag = cooks.endDrag = true;
			for (int i = 0; i < 3; i++) Area(WorkSlot(cooks.transform), i / 3f, 0f, 1f / 3f, 1f);

			var products = hud.productsList = Area(Rect<ProductionProductWidget>("Products", go.transform), 0.05f, 0.3f, 0.2f, 0.3f);
			products.maskRect = Mask(products.transform);
			products.contentRect = Rect<Gfx2DRect>("Content", products.maskRect.transform);
			products.contentRect.gameObject.AddComponent<Gfx2DLayoutGroupVertical>(); // the dishes one under the other
			products.visibleItemsCount = 2; // both dishes
			GameObject item = Prefab("ProductionProduct");
			item.AddComponent<Gfx2DRect>();
			var product = item.AddComponent<ProductionProductItem>();
			product.productIconAvailable = Icon("Available", item.transform);
			product.productIconLocked = Icon("Locked", item.transform);
			products.templateItem = product;
			products.dragOut = true;
			// The dish under the finger: an item of the list, which shows the dish of its index.
			var dragged = Rect<ProductionProductItem>("DragItem", go.transform);
			dragged.productIconAvailable = Icon("Available", dragged.transform);
			dragged.productIconLocked = Icon("Locked", dragged.transform);
			products.dragItem = dragged;
			products.dragItem.gameObject.SetActive(false);
			products.dropTarget = cooks.Rect2D;
			PersistentCalls.Add(go, products, "onDrop", products, "OnDropItem");
			// A tap on a dish shows its tooltip for a while, a long press while it is held.
			products.itemLongPress = true;
			PersistentCalls.Add(go, products, "onTap", products, "ShowToolTip", true);
			PersistentCalls.Add(go, products, "onLongPress", products, "ShowToolTip", false);
			PersistentCalls.Add(go, products, "onPressEnd", products, "HideToolTip");
			var tip = hud.productItemTooltip = ProductTooltip<ProductionProductItemTooltip>(go);
			Transform available = tip.tooltipLayer[0].layerObject.transform, locked = tip.tooltipLayer[1].layerObject.transform;
			tip.aspectComponent = Rect<Gfx2DAspectRatioFilter>("Background", available);
			tip.aspectComponent.mode = Gfx2DAspectRatioFilter.ModeEnum.freeHeight; // as wide as the longer line
			Sprite(tip.aspectComponent.gameObject);
			tip.firstLine = Area(Rect<Gfx2DRect>("FirstLine", available), 0f, 0.5f, 1f, 0.5f);
			tip.itemTitle = Text("Title", tip.firstLine.transform);
			tip.secondLine = Area(Rect<Gfx2DRect>("SecondLine", available), 0f, 0f, 1f, 0.5f);
			Transform second = tip.secondLine.transform;
			tip.itemDuration = Area(Text("Time", second), 0f, 0f, 0.3f, 1f);
			tip.costList = Area(List<Gfx2DListCtrlLite>("Cost", second), 0.3f, 0f, 0.4f, 1f);
			tip.costList.templateItem = AmountRow(tip.costList.templateItem);
			tip.costList.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>(); // the ingredients side by side
			tip.itemStorage = Area(FormatText("Stored", second, "{0} stored"), 0.7f, 0f, 0.3f, 1f);
			tip.itemTitleLocked = Text("Title", locked);
			tip.itemLockedMessage = FormatText("Unlock", locked, "Cook level {0}");

			var popup = Area(Rect<ProductionCookLevelUpPopup>("CookLevelUp", go.transform), 0.3f, 0.65f, 0.4f, 0.3f);
			popup.gameObject.AddComponent<TooltipWidget>();
			popup.cookCrtLevelTxt = Rect<GfxMeshTextWithFormat>("Level", popup.transform);
			popup.cookCrtLevelTxt.font = data.font;
			popup.rewardItemsList = Area(List<Gfx2DListCtrlLite>("Rewards", popup.transform), 0f, 0.5f, 0.75f, 0.3f); // above the unlocked dishes
			popup.rewardItemsList.templateItem = AmountRow(popup.rewardItemsList.templateItem, true);
			popup.rewardItemsList.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
			popup.unlockedItemsList = Area(List<Gfx2DListCtrl>("Unlocked", popup.transform), 0f, 0f, 0.75f, 0.5f); // clear of the close button
			popup.unlockedItemsList.templateItem = IconRow(popup.unlockedItemsList.templateItem); // a row: the unlocked dish's icon
			popup.unlockedItemsList.contentRect.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>(); // the dishes side by side
			Area(Button("Close", popup.transform, popup, "Close"), 0.8f, 0.8f, 0.2f, 0.2f);
			PersistentCalls.Add(go, hud, "onCookLevelUpEvent", popup, "Open");
			PersistentCalls.Add(go, hud, "onCookLevelUpEvent", popup, "RefreshContent");
			go.AddComponent<PopupClip>().popup = popup.GetComponent<TooltipWidget>();
			popup.gameObject.SetActive(false);
			go.AddComponent<CycleCalls>();
			CookLevelBar(hud);

			// The Supplies button opens the depot's HUD (whose Back button returns here), shown while a depot stands.
			var supplies = Area(Button("Supplies", go.transform, hud, "OnTapSuppliesBtn"), 0.05f, 0.2f, 0.1f, 0.08f);
			go.AddComponent<DepotButton>().button = supplies.gameObject;
			PersistentCalls.Add(go, hud, "replaceEvent", hud, "OnFinishCloseTransition"); // the replace clip's end event
			return hud;
		}

		/// <summary>
		/// The cook's level bar above the cook slots, refreshed on the HUD's open and on a cook level-up: the level and the xp
		/// toward the next, or the max level, or the building upgrade it waits for.
		/// </summary>
		static void CookLevelBar(global::ProductionHud hud)
		{
			var level = Area(Rect<ProductionCookLevelHelper>("CookLevel", hud.transform), 0.4f, 0.6f, 0.3f, 0.04f);
			var bar = level.cookXPBar = Area(XpBar(level.transform), 0.1f, 0f, 0.9f, 1f);
			bar.maxValue = 1f; // the helper sets the fraction of the level done
			level.currentLevelIcon = Area(Icon("LevelIcon", level.transform), 0f, 0f, 0.1f, 1f); // moved to the fill's end
			level.currentLevelText = Area(Text("Level", level.transform), 0f, 0f, 0.1f, 1f);
			level.maxLevelText = Text("Max", level.transform);
			level.maxLevelText.text = "MAX";
			level.maxLevelReachedText = Text("UpgradeNeeded", level.transform);
			level.maxLevelReachedText.text = "Upgrade the building";
			level.maxLevelReachedIcon = Icon("UpgradeIcon", level.transform);
			PersistentCalls.Add(hud.gameObject, hud, "openEvent", level, "Refresh");
			PersistentCalls.Add(hud.gameObject, hud, "onCookLevelUpEvent", level, "Refresh");
		}

		static GfxMeshTextWithFormat FormatText(string name, Transform parent, string format)
		{
			var text = Rect<GfxMeshTextWithFormat>(name, parent);
			text.font = data.font;
			text.format = format;
			return text;
		}

		/// <summary>
		/// A product's tooltip on a building HUD (the HUD's child): its available and locked layers in a body that its open and
		/// close clips show and hide; its open fills it and places it over the product, its close clip ends in OnExitCloseTransition.
		/// </summary>
		static T ProductTooltip<T>(GameObject hud) where T : ProductItemTooltip
		{
			var tip = Area(Rect<T>("ProductTooltip", hud.transform), 0f, -1f, 0.25f, 0.12f);
			var widget = tip.gameObject.AddComponent<TooltipWidget>();
			tip.gameObject.AddComponent<TooltipClip>();
			Transform body = Rect<Gfx2DRect>("Body", tip.transform).transform;
			foreach (ProductItemTooltip.TooltipType type in new[] { ProductItemTooltip.TooltipType.Available, ProductItemTooltip.TooltipType.Locked })
				tip.tooltipLayer.Add(new ProductItemTooltip.LayerDefinitionHelper { type = type, layerObject = Rect<Gfx2DRect>(type.ToString(), body).gameObject });
			PersistentCalls.Add(hud, widget, "openEvent", tip, "RefreshContent");
			PersistentCalls.Add(hud, widget, "closeEvent", tip, "OnExitCloseTransition"); // the close clip's end event
			return tip;
		}

		/// <summary>
		/// The building menu's arrows, which cycle through the production buildings, are buttons at its sides (clear of the
		/// production HUD's lists), hidden until a production HUD shows them.
		/// </summary>
		internal static void CycleArrows(global::BuildingMenu menu)
		{
			Area(menu.previousBuildingArrow.transform, 0f, 0.45f, 0.05f, 0.1f);
			Area(menu.nextBuildingArrow.transform, 0.95f, 0.45f, 0.05f, 0.1f);
			Button("Button", menu.previousBuildingArrow.transform, null, null);
			Button("Button", menu.nextBuildingArrow.transform, null, null);
			menu.previousBuildingArrow.SetActive(false);
			menu.nextBuildingArrow.SetActive(false);
		}

		/// <summary>
		/// The production window: the products (dragged onto the queue), the queue, the finished slots (a tap collects), the
		/// product being made with its time, and the skip, queue-slot and finished-slot buttons with their prices.
		/// </summary>
		public static ProductionWindowContent ProductionWindow()
		{
			var content = (ProductionWindowContent)Content<ProductionWindowContent>("ProductionWindow", "Production");
			Transform t = content.transform;
			var available = content.availableProducts = Area(List<Gfx2DListCtrl>("Products", t), 0.05f, 0.4f, 0.25f, 0.5f);
			content.queuedProducts = Area(List<Gfx2DListCtrl>("Queue", t), 0.375f, 0.4f, 0.25f, 0.5f);
			content.finishedProducts = Area(List<Gfx2DListCtrl>("Finished", t), 0.7f, 0.4f, 0.25f, 0.5f);
			foreach (Gfx2DListCtrl list in new[] { available, content.queuedProducts, content.finishedProducts })
				list.contentRect.gameObject.AddComponent<Gfx2DLayoutGroupVertical>(); // items one under the other, square
			// A queued or finished slot shows its product's icon; an empty slot keeps its place and shows nothing.
			foreach (Gfx2DListCtrl list in new[] { content.queuedProducts, content.finishedProducts })
			{
				var slot = Template<ItemWithAmountListItem>(list.templateItem);
				slot.productIcon = Icon("Icon", slot.transform);
				list.templateItem = slot;
			}
			GameObject item = Prefab("AvailableProduct");
			item.AddComponent<Gfx2DRect>();
			var product = item.AddComponent<AvailableProductListItem>();
			product.itemBkg = Sprite(item);
			product.productIcon = Icon("Icon", item.transform);
			product.lockIcon = Icon("Lock", item.transform);
			product.match3Icon = Icon("Match3", item.transform);
			product.unlockIcon = Icon("Unlock", item.transform);
			product.productName = Text("Name", item.transform);
			product.productTime = Text("Time", item.transform);
			product.productList = Area(List<Gfx2DListCtrlLite>("Cost", item.transform), 0.5f, 0f, 0.5f, 0.3f);
			product.productList.templateItem = AmountRow(product.productList.templateItem, true); // a product asked and its amount
			product.productList.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
			product.lockSprite = product.unavailableSprite = data.blankSprite;
			available.templateItem = product;
			available.dragOut = true;
			available.dragItem = DragIcon(t); // the product's icon under the finger
			available.dropTarget = content.queuedProducts.Rect2D;
			PersistentCalls.Add(content.gameObject, available, "onDrop", content, "OnDropProduct");
			PersistentCalls.Add(content.gameObject, content.finishedProducts, "onTap", content, "OnCollectFinishedProduct");

			content.currentProductIcon = Area(Icon("Current", t), 0.05f, 0.2f, 0.1f, 0.15f);
			content.currentProductAmount = Text("Amount", content.currentProductIcon.transform);
			content.currentProductTime = Area(Text("Time", t), 0.15f, 0.2f, 0.15f, 0.15f);
			content.skipButton = Area(GameButton("Skip", t, content, "OnSkip"), 0.375f, 0.05f, 0.15f, 0.2f);
			content.skipCostCurrencyIcon = Icon("Currency", content.skipButton.transform);
			content.skipCostText = Text("Price", content.skipButton.transform);
			content.expandQueueButton = Area(GameButton("ExpandQueue", t, content, "OnPurchaseQueueSlot"), 0.55f, 0.05f, 0.15f, 0.2f);
			content.queueCostCurrencyIcon = Icon("Currency", content.expandQueueButton.transform);
			content.queueCostText = Text("Price", content.expandQueueButton.transform);
			content.expandFinishListButton = Area(GameButton("ExpandFinished", t, content, "OnPurchaseFinishedSlot"), 0.75f, 0.05f, 0.15f, 0.2f);
			content.finishCostCurrencyIcon = Icon("Currency", content.expandFinishListButton.transform);
			content.finishCostText = Text("Price", content.expandFinishListButton.transform);
			content.tutorialTrigger = Rect<TutorialItem>("TutorialTrigger", t);
			content.tutorialTrigger.gameObject.SetActive(false);
			return content;
		}

		/// <summary>A list whose items sit on anchors (one per item), each sizing its item to itself.</summary>
		static WorkshopCustomList AnchoredList(string name, Transform parent, Gfx2DListItem template, int anchors)
		{
			var list = Rect<WorkshopCustomList>(name, parent);
			list.maskRect = Mask(list.transform);
			list.contentRect = Rect<Gfx2DRect>("Content", list.maskRect.transform);
			for (int i = 0; i < anchors; i++)
			{
				var anchor = Area(Rect<Gfx2DRect>("Anchor", list.contentRect.transform), (float)i / anchors, 0f, 1f / anchors, 1f);
				anchor.gameObject.AddComponent<Gfx2DLayoutGroupVertical>();
				list.predefinePosition.Add(anchor);
			}
			list.templateItem = template;
			return list;
		}

		/// <summary>
		/// The workshop's HUD: its title, a row of order cards and the popup that gives a required product. A card shows, by
		/// its order's state, the unlock level or slot price, the products asked (a tap opens the popup), the timer with its
		/// speed-up and the open button, or the rewards (a tap collects one).
		/// </summary>
		public static WorkshopHud WorkshopHud()
		{
			GameObject go = Prefab("WorkshopHud");
			go.AddComponent<Gfx2DRect>();
			FitToScreen(go);
			var hud = go.AddComponent<global::WorkshopHud>();
			PersistentCalls.Add(go, hud, "openEvent", hud, "HideCurrency");
			go.AddComponent<HudCloseClip>();
			hud.title = Area(Text("Title", go.transform), 0.3f, 0.85f, 0.4f, 0.1f);
			var orders = hud.orderList = Area(Rect<Gfx2DListCtrl>("Orders", go.transform), 0.05f, 0.2f, 0.6f, 0.6f);
			orders.maskRect = Mask(orders.transform);
			orders.contentRect = Rect<Gfx2DRect>("Content", orders.maskRect.transform);
			orders.contentRect.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
			orders.templateItem = WorkshopOrder();
			hud.buyPopup = Area(Rect<Gfx2DRect>("GivePopup", go.transform), 0.5f, 0.4f, 0.5f, 0.3f);
			hud.buyPopup.zOffset = -2f; // in front of the order card it opens over
			// A tap on the product's icon goes where it is made: the kitchen that cooks it, or the depot for an ingredient.
			hud.productIcon = Area(GameButton("Product", hud.buyPopup.transform, hud, "OnPopupProductPressed"), 0f, 0f, 0.5f, 1f).icon;
			hud.productAmount = Text("Amount", hud.buyPopup.transform);
			// The popup opens on the product tapped; its buttons are at its right, clear of the order card.
			Area(GameButton("Give", hud.buyPopup.transform, hud, "GiveItems"), 0.75f, 0f, 0.25f, 0.5f);
			Area(GameButton("Close", hud.buyPopup.transform, hud, "ClosePopup"), 0.75f, 0.5f, 0.25f, 0.5f);
			return hud;
		}

		static WorkshopOrderListItem WorkshopOrder()
		{
			GameObject go = Prefab("WorkshopOrder");
			go.AddComponent<Gfx2DRect>();
			var card = go.AddComponent<WorkshopOrderListItem>();
			Transform t = go.transform;
			card.lockedMessage = "Opens at level {0}";
			card.objectBackground = Sprite(Rect<Gfx2DRect>("Background", t).gameObject).gameObject;
			card.object3dPosition = Rect<Gfx2DRect>("Peep", t);
			card.peepModel = Prefab("WorkshopPeep");
			Child<Animator>("Body", card.peepModel.transform);
			foreach (BuildingComponentAsset_Workshop.OrderStatus status in new[] { BuildingComponentAsset_Workshop.OrderStatus.Locked,
				BuildingComponentAsset_Workshop.OrderStatus.Unlocked, BuildingComponentAsset_Workshop.OrderStatus.Bussy, BuildingComponentAsset_Workshop.OrderStatus.Done })
				card.orderStates.Add(new WorkshopOrderListItem.OrderStatusData { status = status, container = Rect<Gfx2DRect>(status.ToString(), t) });
			Transform locked = card.orderStates[0].container.transform, bussy = card.orderStates[2].container.transform;
			card.lockedText = Text("Text", Rect<Gfx2DRect>("LockedPanel", locked).transform);
			card.buyButton = Area(GameButton("Buy", Rect<Gfx2DRect>("BuyPanel", locked).transform, card, "BuyOrderSlot"), 0f, 0f, 0.3f, 0.2f).Rect2D;
			card.buyAmount = Text("Amount", card.buyButton.transform);
			card.buyProduct = Icon("Product", card.buyButton.transform);
			card.requiredProductsList = Area(AnchoredList("Required", card.orderStates[1].container.transform, RequiredItem(), 2), 0f, 0.3f, 1f, 0.5f);
			card.finishTimer = Area(Rect<Gfx2DRect>("Timer", bussy), 0f, 0.3f, 1f, 0.15f).gameObject; // above the buttons
			card.remainingTime = Text("Time", card.finishTimer.transform);
			card.speedUpButton = Area(GameButton("SpeedUp", bussy, card, "SpeedUpOrder"), 0f, 0f, 0.45f, 0.25f).gameObject;
			card.speedupCost = GalagaCost("Cost", card.speedUpButton.transform);
			card.openButton = Area(GameButton("Open", bussy, card, "OpenChest"), 0.55f, 0f, 0.45f, 0.25f).gameObject;
			card.rewardProductsList = Area(AnchoredList("Rewards", card.orderStates[3].container.transform, RewardItem(), 2), 0f, 0.3f, 1f, 0.5f);
			return card;
		}

		/// <summary>A product asked for: its price (icon and amount) on a background; a tap on it offers to give it.</summary>
		static WorkshopProductRequiredListItem RequiredItem()
		{
			GameObject go = Prefab("WorkshopRequired");
			go.AddComponent<Gfx2DRect>();
			var item = go.AddComponent<WorkshopProductRequiredListItem>();
			item.backgroundImage = Sprite(go);
			item.content = Rect<Gfx2DRect>("Content", go.transform);
			item.cost = GalagaCost("Cost", item.content.transform);
			GameButton("Tap", go.transform, item, "OnTap");
			ShowHideClips(go, item);
			return item;
		}

		/// <summary>A reward: its product and amount while it waits, a panel once collected.</summary>
		static WorkshopRewardListItem RewardItem()
		{
			GameObject go = Prefab("WorkshopReward");
			go.AddComponent<Gfx2DRect>();
			var item = go.AddComponent<WorkshopRewardListItem>();
			foreach (WorkshopRewardListItem.RewardStatus status in System.Enum.GetValues(typeof(WorkshopRewardListItem.RewardStatus)))
				item.statusData.Add(new WorkshopRewardListItem.RewardStatusData { type = status, content = Rect<Gfx2DRect>(status.ToString(), go.transform) });
			item.reward = GalagaCost("Reward", item.statusData[0].content.transform);
			ShowHideClips(go, item);
			return item;
		}

		/// <summary>Stands in for a card item's show and hide clips: each ends at once with its done event.</summary>
		static void ShowHideClips(GameObject go, Component item)
		{
			PersistentCalls.Add(go, item, "onHide", item, "OnHideDone");
			PersistentCalls.Add(go, item, "onShow", item, "OnShowDone");
		}

		/// <summary>A cook slot: a layer per state (the cooking one with the product, its timer and speed-up price).</summary>
		static ProductionWorkItem WorkSlot(Transform parent)
		{
			var slot = Rect<ProductionWorkItem>("Slot", parent);
			foreach (ProductionWorkItem.PopupType type in System.Enum.GetValues(typeof(ProductionWorkItem.PopupType)))
				slot.popupLayers.Add(new ProductionWorkItem.LayerDefinitionHelper { type = type, layerObject = Rect<Gfx2DRect>(type.ToString(), slot.transform).gameObject });
			Transform cooking = slot.popupLayers[(int)ProductionWorkItem.PopupType.Available].layerObject.transform;
			slot.slotFullLayerObject = Rect<Gfx2DRect>("Cooking", cooking).gameObject;
			Transform full = slot.slotFullLayerObject.transform;
			slot.productIcons = new List<Gfx2DMesh_Sprite> { Icon("Product", full), Icon("Product", slot.popupLayers[(int)ProductionWorkItem.PopupType.Complete].layerObject.transform) };
			slot.orderTimeText = Text("Time", full);
			slot.orderSpeedUpCost = GalagaCost("SpeedUpCost", full);
			return slot;
		}
	}

	/// <summary>
	/// The building menu's cycle arrows call the production HUD (outside the menu's prefab), and its slide-out clips (exitLeft,
	/// exitRight) stand in: out of the screen the HUD shows the production building now selected, and its arrows work again.
	/// </summary>
	public class CycleCalls : MonoBehaviour
	{
		global::ProductionHud m_hud;

		void Awake()
		{
			m_hud = GetComponent<global::ProductionHud>();
			global::BuildingMenu.Instance.previousBuildingArrow.GetComponentInChildren<Gfx2DButtonFast>(true).onClick.AddListener(m_hud.PreviousProductionBuilding);
			global::BuildingMenu.Instance.nextBuildingArrow.GetComponentInChildren<Gfx2DButtonFast>(true).onClick.AddListener(m_hud.NextProductionBuilding);
			m_hud.exitLeft.AddListener(OnExit);
			m_hud.exitRight.AddListener(OnExit);
		}

		void OnExit() { StartCoroutine(Clips.After(Clips.Length, () => { m_hud.OutOfScreenRefresh(); m_hud.UpdateNavigationArrows(); })); }
	}

	/// <summary>The kitchen's Supplies button, whose call taps the supply depot, shows while one stands (as the HUD's supply button).</summary>
	public class DepotButton : MonoBehaviour
	{
		public GameObject button;

		void Update() { button.SetActive(SupplyManager.Instance.suppliesBuildingInstance != null); }
	}

	/// <summary>Stands in for a popup's open and close clips: the popup shows while open.</summary>
	public class PopupClip : MonoBehaviour
	{
		public TooltipWidget popup;

		void Awake()
		{
			popup.openEvent.AddListener(() => popup.gameObject.SetActive(true));
			popup.closeEvent.AddListener(() => popup.gameObject.SetActive(false));
		}
	}
}
