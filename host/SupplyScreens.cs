// The engine's part for the supply depot's screen (its HUD, which a tap on the depot or the HUD's supply button opens):
// the fleet of vehicle slots, the supplied products (dragged onto the cargo grid), the cargo grid, the order's time,
// cost and buttons (dispatch, speed-up, collect), the vehicle upgrade and the back button, each holding what its code
// looks up.
using System.Collections.Generic;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		/// <summary>Runs after the transport data: the depot's HUD, its vehicles' icons and the truck's run, its products unlocked from the start.</summary>
		void MakeSupplyScreens()
		{
			depot.hud = Prefabs.SuppliesHud();
			foreach (VehicleAsset v in new[] { van, truck })
				v.visualAsset = new VehicleAsset.VisualAsset { sprite = blankSprite, spriteOnOrder = blankSprite, spriteOrderComplete = blankSprite };
			truck.runCost = new ProductAmount(coins, 8); // the order's cost shows each vehicle's run
			foreach (ProductWithDuration supplied in supplyManagerAsset.suppliedProducts)
			{
				supplied.productAsset.unlockConditions = new List<ProductUnlockCondition> { new ProductUnlockCondition { unlockCondition = ProductUnlockCondition.UnlockCondition.Park_Level } };
				supplied.productAsset.cost.mainCosts.Add(new ProductAmount(coins, 1)); // each one loaded adds a coin to the run (its tooltip shows it)
			}
		}
	}

	public static partial class Prefabs
	{
		/// <summary>
		/// The depot's HUD: the fleet on the left (a tap picks a vehicle or offers an empty slot), the products above the
		/// cargo grid (dragged onto it; a tap on a loaded cell empties it, on a delivered one collects it), the order's
		/// buttons below it, by the order's state, and the vehicle upgrade at the right.
		/// </summary>
		public static SuppliesHud SuppliesHud()
		{
			GameObject go = Prefab("SuppliesHud");
			go.AddComponent<Gfx2DRect>();
			FitToScreen(go);
			var hud = go.AddComponent<global::SuppliesHud>();
			Transform t = go.transform;
			PersistentCalls.Add(go, hud, "openEvent", hud, "Refresh", false);
			PersistentCalls.Add(go, hud, "openEvent", hud, "ForceRefreshProducts");
			PersistentCalls.Add(go, hud, "closeEvent", hud, "OnCloseAnimationComplete"); // the close clip's end event
			hud.backButton = Area(Button("Back", t, hud, "OnBack"), 0.9f, 0.88f, 0.08f, 0.1f);
			hud.useBackButton = true; // shown when opened from another building's HUD (the kitchen's Supplies button), back to it
			PersistentCalls.Add(go, hud, "replaceEvent", hud, "OnCloseAnimationComplete"); // the replace clip's end event

			var fleet = hud.fleetWidget = Area(Rect<SuppliesFleetWidget>("Fleet", t), 0.05f, 0.15f, 0.15f, 0.7f);
			fleet.maskRect = Mask(fleet.transform);
			fleet.contentRect = Rect<Gfx2DRect>("Content", fleet.maskRect.transform);
			fleet.contentRect.gameObject.AddComponent<Gfx2DLayoutGroupVertical>();
			fleet.templateItem = FleetItem();
			PersistentCalls.Add(go, fleet, "onSelectionChanged", fleet, "OnSelectionChange");
			PersistentCalls.Add(go, fleet, "onValidVehicleSelection", hud, "OnSelectVehicle");

			var cargo = hud.cargoWidget = Area(Rect<SuppliesCargoWidget>("Cargo", t), 0.25f, 0.3f, 0.5f, 0.35f);
			cargo.pointerDown = cargo.pointerUp = cargo.drag = true; // a tap empties or collects a cell (its release stays on the HUD), a swipe collects
			cargo.cargoLayoutItem = Rect<Gfx2DLayoutGroupGrid>("Grid", cargo.transform);
			cargo.templateItem = Rect<SuppliesProductCargoItem>("Cell", cargo.cargoLayoutItem.transform);
			cargo.templateItem.emptyLayer = Sprite(Rect<Gfx2DRect>("Empty", cargo.templateItem.transform).gameObject).gameObject;
			cargo.templateItem.fullInOrderLayer = Rect<Gfx2DRect>("Loaded", cargo.templateItem.transform).gameObject;
			cargo.templateItem.fullOrderCompleteLayer = Rect<Gfx2DRect>("Delivered", cargo.templateItem.transform).gameObject;
			cargo.templateItem.icons = new List<Gfx2DMesh_Sprite> { Icon("Product", cargo.templateItem.fullInOrderLayer.transform), Icon("Product", cargo.templateItem.fullOrderCompleteLayer.transform) };
			cargo.templateItem.gameObject.SetActive(false);
			go.AddComponent<CargoCalls>();

			var order = cargo.orderHelper = Area(Rect<SuppliesCargoOrderHelper>("Order", t), 0.25f, 0.05f, 0.5f, 0.2f);
			order.orderTimeText = Area(Text("Time", order.transform), 0f, 0f, 0.3f, 1f);
			Gfx2DButton dispatch = Area(GameButton("Dispatch", order.transform, hud, "DispatchVehicle"), 0.35f, 0f, 0.3f, 1f);
			order.orderCost = GalagaCost("Cost", dispatch.transform);
			Gfx2DButton speedUp = Area(GameButton("SpeedUp", order.transform, hud, "SpeedUpVehicle"), 0.35f, 0f, 0.3f, 1f);
			order.orderSpeedUpCost = GalagaCost("Cost", speedUp.transform);
			Gfx2DButton collect = Area(GameButton("Collect", order.transform, hud, "OnCollect"), 0.35f, 0f, 0.3f, 1f);
			order.definitions = new List<SuppliesCargoOrderHelper.Helper>
			{
				new SuppliesCargoOrderHelper.Helper { state = SuppliesCargoOrderHelper.OrderState.OrderReadyToSend, objects = new List<GameObject> { dispatch.gameObject } },
				new SuppliesCargoOrderHelper.Helper { state = SuppliesCargoOrderHelper.OrderState.OrderOngoing, objects = new List<GameObject> { speedUp.gameObject } },
				new SuppliesCargoOrderHelper.Helper { state = SuppliesCargoOrderHelper.OrderState.OrderComplete, objects = new List<GameObject> { collect.gameObject } },
			};

			cargo.upgradePossibleLayer = Area(Rect<Gfx2DRect>("Upgrade", t), 0.8f, 0.4f, 0.15f, 0.25f).gameObject;
			PersistentCalls.Add(go, Button("Buy", cargo.upgradePossibleLayer.transform, null, null), "onClick", cargo, "UpgradeVehicle", false);
			cargo.upgradeCost = GalagaCost("Cost", cargo.upgradePossibleLayer.transform);
			cargo.upgradeLockedLayer = Area(Rect<Gfx2DRect>("UpgradeLocked", t), 0.8f, 0.4f, 0.15f, 0.25f).gameObject;
			PersistentCalls.Add(go, Button("Locked", cargo.upgradeLockedLayer.transform, null, null), "onClick", cargo, "UpgradeVehicle", true);
			cargo.upgradeLockedLevel = Rect<GfxMeshTextWithFormat>("Level", cargo.upgradeLockedLayer.transform);
			cargo.upgradeLockedLevel.font = data.font;
			cargo.upgradeLockedLevel.format = "Level {0}";

			var products = hud.productWidget = Area(Rect<SuppliesProductWidget>("Products", t), 0.25f, 0.7f, 0.5f, 0.15f); // no taller than a truck's cell: a dragged product drops on the first cell it overlaps
			products.maskRect = Mask(products.transform);
			products.contentRect = Rect<Gfx2DRect>("Content", products.maskRect.transform);
			products.contentRect.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
			products.visibleItemsCount = 5; // as many as the mask holds side by side
			GameObject item = Prefab("SuppliesProduct");
			item.AddComponent<Gfx2DRect>();
			products.templateItem = ProductItem(item);
			products.dragOut = true;
			var dragged = (SuppliesProductItem)ProductItem(Rect<Gfx2DRect>("DragItem", t).gameObject);
			dragged.suppliesCargoWidget = cargo;
			dragged.gameObject.SetActive(false);
			products.dragItem = dragged;
			// A long press on a product shows its tooltip (name, time, price and amount stored) until released.
			products.itemLongPress = true;
			PersistentCalls.Add(go, products, "onLongPress", hud, "OpenProductItemTooltip");
			PersistentCalls.Add(go, products, "onPressEnd", hud, "CloseProductItemTooltip");
			var tip = hud.productItemTooltip = ProductTooltip<SuppliesProductItemTooltip>(go);
			Transform available = tip.tooltipLayer[0].layerObject.transform, locked = tip.tooltipLayer[1].layerObject.transform;
			tip.itemTitle = Area(Text("Title", available), 0f, 0.5f, 1f, 0.5f);
			tip.itemDuration = Area(Text("Time", available), 0f, 0f, 0.3f, 0.5f);
			tip.itemCost = Area(GalagaCost("Cost", available), 0.3f, 0f, 0.3f, 0.5f);
			tip.itemStorage = Area(FormatText("Stored", available, "{0} stored"), 0.6f, 0f, 0.4f, 0.5f);
			tip.itemTitleLocked = Text("Title", locked);
			tip.itemLockedMessage = FormatText("Unlock", locked, "Level {0}");
			return hud;
		}

		/// <summary>A supplied product: its icon on the unlocked layer, or the lock with its level.</summary>
		static Gfx2DListItem ProductItem(GameObject go)
		{
			var item = go.AddComponent<SuppliesProductItem>();
			item.lockLayer = Sprite(Rect<Gfx2DRect>("Locked", go.transform).gameObject);
			item.unlockText = Text("Level", item.lockLayer.transform);
			item.unlockLayer = Sprite(Rect<Gfx2DRect>("Unlocked", go.transform).gameObject);
			item.productIcons = new List<Gfx2DMesh_Sprite> { Icon("Product", item.unlockLayer.transform) };
			return item;
		}

		/// <summary>A vehicle slot: its backgrounds (selected or not), the vehicle's icon, the return timer, and the layers of a delivered order, a slot for sale and a locked slot.</summary>
		static SuppliesFleetItem FleetItem()
		{
			GameObject go = Prefab("SuppliesFleetItem");
			go.AddComponent<Gfx2DRect>();
			var item = go.AddComponent<SuppliesFleetItem>();
			Transform t = go.transform;
			item.selectedBkg = Background("Selected", t);
			item.unselectedBkg = Background("Unselected", t);
			item.buyNewSlotBkg = Sprite(Rect<Gfx2DRect>("BuySlot", t).gameObject).gameObject;
			item.vehicleIconLayer = Rect<Gfx2DRect>("Vehicle", t);
			item.vehicleIcon = Sprite(item.vehicleIconLayer.gameObject);
			item.iconAnimator = item.vehicleIconLayer.gameObject.AddComponent<Animator>();
			item.returnTimerLayer = Rect<Gfx2DRect>("Timer", t).gameObject;
			item.returnTimeText = Text("Time", item.returnTimerLayer.transform);
			item.orderCompleteLayer = Sprite(Rect<Gfx2DRect>("Delivered", t).gameObject).gameObject;
			item.slotLockedLayer = Rect<Gfx2DRect>("Locked", t).gameObject;
			item.lockedLevelText = Text("Level", item.slotLockedLayer.transform);
			return item;
		}

		static SuppliesFleetItemBkgHelper Background(string name, Transform parent)
		{
			var bkg = Rect<SuppliesFleetItemBkgHelper>(name, parent);
			Sprite(bkg.gameObject);
			bkg.vehicleRectBkg = Sprite(Rect<Gfx2DRect>("VehicleFrame", bkg.transform).gameObject).gameObject;
			return bkg;
		}
	}

	/// <summary>Stands in for the cargo grid's inspector entry that hands a tapped delivered cell's index to the HUD's collect-one property.</summary>
	public class CargoCalls : MonoBehaviour
	{
		void Awake()
		{
			var hud = GetComponent<SuppliesHud>();
			hud.cargoWidget.onCollectSingleProductInCurrentVehicle.AddListener(i => hud.OnCollectSingleProductInCurrentVehicle = i);
		}
	}
}
