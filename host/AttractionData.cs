// The engine's part for the attractions: a carousel whose model seats guests (people carrier) and starts its ride from
// the menu, a swing ride seating ride figures by seat type, a lookout tower with a close-up view, a statue prop, and the
// token shop: its packages, the buy-token popup on the top bar and the store's manager with the shop listening to it.
using System.Collections.Generic;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		public const string RideItemId = "ride", CloseUpItemId = "closeUp";

		public BuildingAsset carousel, swings, lookout, statue;
		public BuildingCategory attractionCategory;
		public ProductAsset tokens;
		public IAPShopWindowContent iapShop;

		/// <summary>Called after MakeMainAssets (it adds to the managers, HUD and building menu prefabs).</summary>
		void MakeAttractionData()
		{
			AddValues(globalValues.menuItemIdEnumData, RideItemId, CloseUpItemId);
			AddValues(globalValues.characterAnimIdEnumData, "sit", "wave", "cheer");

			carousel = Building("carousel", 2, 2, Asset<BuildingComponentAsset_PeopleCarrier>("carousel_ride"));
			Prefabs.Carousel(carousel.model);
			swings = Building("swings", 2, 2, Asset<BuildingComponentAsset_PeopleCarrier>("swings_ride"));
			Prefabs.Swings(swings.model);
			lookout = Building("lookout", 1, 1, Asset<BuildingComponentAsset_CloseUp>("lookout_closeUp"));
			Prefabs.Lookout(lookout.model);
			statue = Building("statue", 1, 1, Asset<BuildingComponentAsset_Prop>("statue_prop"), Asset<BuildingComponentAsset_Deco>("statue_deco"));
			attractionCategory = Category("attractions", true, carousel, swings, lookout, statue);
			builderAsset.categoryList.Add(attractionCategory);

			// The menu over a ride starts it, over the lookout opens its close-up: both call the component's function.
			var menus = builderAsset.buildingMenuAsset.componentMenus;
			menus.Add(new BuildingMenuAsset.BuildingMenuItemList { componentName = "BuildingComponentAsset_PeopleCarrier", buttonList = new List<MenuButtonData> { ButtonOf(RideItemId) } });
			menus.Add(new BuildingMenuAsset.BuildingMenuItemList { componentName = "BuildingComponentAsset_CloseUp", buttonList = new List<MenuButtonData> { ButtonOf(CloseUpItemId) } });
			// The camera's ease over its focus and close-up flights, rising from 0 to 1.
			mainAppAsset.managersPrefab.GetComponent<BuildingManager>().selectionCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			var menu = mainAppAsset.buildingMenuPrefab.GetComponent<global::BuildingMenu>();
			foreach (string id in new[] { RideItemId, CloseUpItemId })
				menu.menuItems.Add(new global::BuildingMenu.MenuItem { itemId = new MenuItemIdEnum { Value = id }, specificFunctionParam = 0 });

			// Tokens: two packages paid in gems, offered by the popup on the top bar.
			builderAsset.productList.Add(tokens);
			var packages = Asset<TokenPackagesAsset>("TokenPackages");
			packages.packages.Add(new TokenPackagesAsset.TokenPackage { tokens = new ProductAmount(tokens, 5), price = new ProductAmount(gems, 2) });
			packages.packages.Add(new TokenPackagesAsset.TokenPackage { tokens = new ProductAmount(tokens, 20), price = new ProductAmount(gems, 6) });
			mainAppAsset.managersPrefab.GetComponent<StorageManager>().tokenPackages = packages;
			Prefabs.BuyTokenPopup(mainAppAsset.hudPrefab.GetComponentInChildren<TopBar>(true));
			iapShop = Prefabs.Store(mainAppAsset.managersPrefab);
		}
	}

	public static partial class Prefabs
	{
		/// <summary>The carousel: four seats (leaves without a renderer) under its platform, all taken on each round.</summary>
		public static void Carousel(BuildingModel model)
		{
			var carrier = model.gameObject.AddComponent<PeopleCarrier>();
			carrier.carrierRoot = Obj("Platform", model.transform).transform;
			carrier.passangersAmount = PeopleCarrier.PassangersAmount.Full;
			for (int i = 0; i < 4; i++)
				carrier.actorHolderList.Add(Obj("Seat" + i, carrier.carrierRoot).transform);
		}

		/// <summary>
		/// The swing ride: two seat types (two swings that may sit and wave, one that cheers on every round) filled with
		/// ride figures; a figure sits as its main state, waves, and cheers at events with its flag shown.
		/// </summary>
		public static void Swings(BuildingModel model)
		{
			var carrier = model.gameObject.AddComponent<PeopleCarrierEvents>();
			carrier.carrierRoot = Obj("Swings", model.transform).transform;
			var figure = Prefab("RideFigure").AddComponent<RideActor>();
			figure.animator = Child<Animator>("Body", figure.transform);
			figure.eventReactionProbability = 100f;
			GameObject flag = Obj("Flag", figure.transform);
			figure.animatorDataList = new List<RideActor.AnimatorData>
			{
				new RideActor.AnimatorData { stateTrigger = Anim("sit"), mainState = true, minMaxTime = new Vector2(2f, 2f) },
				new RideActor.AnimatorData { stateTrigger = Anim("wave"), probability = 1f },
				new RideActor.AnimatorData { stateTrigger = Anim("cheer"), probability = 1f, eventState = true, stateProp = flag },
			};
			carrier.actorList = new List<RideActor> { figure };
			carrier.seatTypeList = new List<PeopleCarrierEvents.SeatTypeData>();
			foreach (int[] type in new[] { new[] { 2, 0 }, new[] { 1, 1 } })
			{
				var seatType = new PeopleCarrierEvents.SeatTypeData();
				for (int i = 0; i < type[0]; i++)
					seatType.seatList.Add(new PeopleCarrierEvents.SeatData { seat = Obj("Swing", carrier.carrierRoot).transform, type = carrier.seatTypeList.Count });
				if (type[1] == 0)
					seatType.allowedAnimations.Add(new PeopleCarrierEvents.AnimData { animId = Anim("wave") });
				else
					seatType.allowedAnimations.Add(new PeopleCarrierEvents.AnimData { animId = Anim("cheer"), mandatory = true });
				carrier.seatTypeList.Add(seatType);
			}
		}

		static CharacterAnimIdEnum Anim(string id) { return new CharacterAnimIdEnum { Value = id }; }

		/// <summary>The lookout tower: the close-up camera circles the top of the tower and looks at its middle.</summary>
		public static void Lookout(BuildingModel model)
		{
			model.cameraPlaceholder = Obj("CameraPoint", model.transform).transform;
			model.cameraPlaceholder.localPosition = new Vector3(0.5f, 3f, 0.5f);
			model.cameraLookAtPlaceholder = Obj("LookAt", model.transform).transform;
			model.cameraLookAtPlaceholder.localPosition = new Vector3(0.5f, 1.5f, 0.5f);
			model.radius = 4f;
			model.cameraSize = 2f;
		}

		/// <summary>
		/// The buy-token popup on the top bar: the packages' list of token rows, each bought by a click on its price, over a
		/// back that keeps clicks from what lies under it; closing it hides it.
		/// </summary>
		internal static void BuyTokenPopup(TopBar bar)
		{
			var popup = Rect<global::BuyTokenPopup>("BuyTokenPopup", bar.transform);
			Blocker(popup.gameObject);
			popup.itemList = Rect<Gfx2DListCtrlLite>("Packages", popup.transform);
			popup.itemList.gameObject.AddComponent<Gfx2DLayoutGroupVertical>(); // the rows one under the other
			GameObject item = Prefab("TokenListItem");
			item.AddComponent<Gfx2DRect>();
			var row = item.AddComponent<TokenListItem>();
			row.tokenIcon = Sprite(Rect<Gfx2DRect>("Icon", item.transform).gameObject);
			row.amountText = Text("Amount", item.transform);
			row.price = Rect<DorlaBex.UI.UICost>("Price", item.transform);
			row.price.costIcon = Sprite(Rect<Gfx2DRect>("Icon", row.price.transform).gameObject);
			row.price.costValue = Text("Amount", row.price.transform);
			Button("Buy", row.price.transform, row, "OnBuy"); // a click on the price buys the package
			popup.itemList.templateItem = row;
			popup.gameObject.AddComponent<HideOnClose>();
			popup.gameObject.SetActive(false);
			bar.buyTokenWindow = popup;
		}

		/// <summary>
		/// The store's manager ([GaltanoIAPManager]) with its catalog of the token packages and its user, and the shop's
		/// window content (its test buy button), whose handlers the user's events call as the inspector's entries would.
		/// </summary>
		internal static IAPShopWindowContent Store(GameObject managers)
		{
			GameObject go = Obj("[GaltanoIAPManager]", managers.transform);
			var manager = go.AddComponent<JalmeRex.IAPManager>();
			manager.iapCatalog = Asset<JalmeRex.IAPProductCatalog>("IAPProductCatalog");
			manager.iapCatalog.products = new List<JalmeRex.IAPProductIdentifier>
			{
				new JalmeRex.IAPProductIdentifier { productLocalId = "silver", title = "Silver", localPrice = "0.99" },
			};
			manager.m_user = go.AddComponent<JalmeRex.IAPManagerUser>();
			var shop = (IAPShopWindowContent)Content<IAPShopWindowContent>("IAPShopWindow", "Shop");
			PlaceButton(Button("Buy", shop.transform, shop, "OnBuyButtonClick"), 0.4f, 0.4f, 0.2f, 0.2f);
			shop.gameObject.AddComponent<StoreCalls>();
			return shop;
		}
	}

	/// <summary>The popup's inspector entry: closing it hides it.</summary>
	public class HideOnClose : MonoBehaviour
	{
		void Awake()
		{
			var popup = GetComponent<global::BuyTokenPopup>();
			popup.onClose.AddListener(() => popup.gameObject.SetActive(false));
		}
	}

	/// <summary>The inspector's entries of the store user's events: each calls the shop content's handler of that answer.</summary>
	public class StoreCalls : MonoBehaviour
	{
		void Awake()
		{
			var user = JalmeRex.IAPManager.Instance.m_user;
			var shop = GetComponent<IAPShopWindowContent>();
			user.onBuyProduct.AddListener(shop.OnBuyProduct);
			user.onPurchaseTransaction.AddListener(shop.OnPurchaseTransaction);
			user.onReceiptValidation.AddListener(shop.OnReceiptValidation);
		}
	}
}
