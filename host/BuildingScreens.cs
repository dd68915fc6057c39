// The engine's part for the buildings' own screens: the storage's sell popup, the supply depot's HUD, the drone hangar's
// drones window, a token machine whose start-up clip lets it produce, and a pavilion priced in gems (its build asks first);
// the rock and the ruin the starter park holds are placed by the original database.
using System.Collections.Generic;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		public BuildingAsset tokenMachine, pavilion;
		public BuildingCategory foundCategory;

		/// <summary>Called last (it adds to the windows, the menus and the data the other parts made).</summary>
		void MakeBuildingScreens()
		{
			// The token machine makes a token a minute, once its start-up clip has run.
			var tokenProd = Asset<BuildingComponentAsset_ProdSimple>("tokenmachine_prod");
			tokenProd.isTokenBuilding = true;
			tokenProd.mainProduct = new ProductAmount(tokens, 1);
			tokenProd.productionTime = 60;
			tokenProd.amountForIcon = 1;
			tokenMachine = Building("tokenmachine", 1, 1, InstantBuild("tokenmachine", 10, coins), tokenProd);
			Prefabs.TokenMachine(tokenMachine.model);
			// The pavilion is built at once for 3 gems.
			pavilion = Building("pavilion", 1, 1, InstantBuild("pavilion", 3, gems));
			buildingCategory.buildingList.AddRange(new[] { tokenMachine, pavilion });
			foundCategory = builderAsset.categoryList.Find(c => c.id == "found");
			Prefabs.StorageSale(storageWindow, mainAppAsset.managersPrefab.GetComponent<StorageManager>(), coins);
		}
	}

	public static partial class Prefabs
	{
		/// <summary>Puts a rect at (x, y) of its parent, w by h (fractions of the parent), so that clicks there reach it and not a sibling.</summary>
		internal static T Area<T>(T c, float x, float y, float w, float h) where T : Component
		{
			c.transform.localPosition = new Vector3(x, y, 0f);
			c.transform.localScale = new Vector3(w, h, 1f);
			return c;
		}

		/// <summary>
		/// The storage window: its rows on the left, the upgrade and close buttons below them; selecting a row shows the sell
		/// popup beside it (its amount, less and more, the price and the sell button). Goods sell at their base reward.
		/// </summary>
		internal static void StorageSale(StorageWindowContent content, StorageManager storage, ProductAsset coins)
		{
			storage.sellRewardMultiplier.Add(new ProductAmountF(coins, 1f));
			Area(content.productList, 0.05f, 0.25f, 0.4f, 0.65f);
			Area(content.upgradeButton.transform, 0.55f, 0.05f, 0.15f, 0.12f);
			Area(System.Array.Find(content.GetComponentsInChildren<Gfx2DButtonFast>(true), b => b.name == "Close"), 0.8f, 0.05f, 0.15f, 0.12f);
			// The rows stack down the list, a row 60 high each.
			content.productList.contentRect.gameObject.AddComponent<Gfx2DLayoutGroupVertical>();
			content.productList.templateItem.Rect2D.minSize = new Vector2(0f, 60f);
			PersistentCalls.Add(content.productList.gameObject, content.productList, "onSelectionChanged", content, "ShowSellPopup");
			SellPopup popup = Area(content.sellPopup, 0f, 0f, 0.3f, 0.3f);
			Transform t = popup.transform;
			popup.arrowLeft = Rect<Gfx2DRect>("ArrowLeft", t).gameObject;
			popup.arrowRight = Rect<Gfx2DRect>("ArrowRight", t).gameObject;
			popup.arrowUp = Rect<Gfx2DRect>("ArrowUp", t).gameObject;
			popup.arrowDown = Rect<Gfx2DRect>("ArrowDown", t).gameObject;
			popup.productIcon = Sprite(Rect<Gfx2DRect>("Icon", t).gameObject);
			popup.productName = Text("Name", t);
			popup.productAmount = Text("Amount", t);
			popup.cost = Text("Cost", t);
			popup.costIcon = Sprite(Rect<Gfx2DRect>("CostIcon", t).gameObject);
			Area(Button("Less", t, popup, "RemoveFromSelling"), 0f, 0f, 0.3f, 0.3f);
			Area(Button("More", t, popup, "AddToSelling"), 0.35f, 0f, 0.3f, 0.3f);
			Area(Button("Sell", t, popup, "SellProducts"), 0.7f, 0f, 0.3f, 0.3f);
		}

		/// <summary>The token machine's model: its start-up clip, whose end event lets it produce.</summary>
		public static void TokenMachine(BuildingModel model)
		{
			model.gameObject.AddComponent<ActivateTokensProductionHelper>();
			var body = new RuntimeAnimatorController { name = "TokenMachine" };
			body.AddState("StartUp", 0.5f, ClipEnd("ActivateTokensProduction"));
			body.AddState("Idle");
			body.AddTransition("StartUp", null, "Idle");
			Child<Animator>("Body", model.transform).runtimeAnimatorController = body;
		}
	}
}
