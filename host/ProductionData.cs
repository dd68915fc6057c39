// The engine's part: the production data the project's assets would hold: the farm's settings and product behaviours,
// and three production buildings with their products: a kitchen (cooks), a bakery (queue) and a workshop (orders).
using System.Collections.Generic;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		public ProductAsset bread, pie, cake, cookXp;
		public BuildingAsset kitchen, bakery, workshop;

		static SubclassPropertyProductBehavior Behavior(string name) { return new SubclassPropertyProductBehavior { Value = name }; }

		/// <summary>Built at once, paid on accept.</summary>
		static BuildingComponentAsset_Build InstantBuild(string id, int coinCost, ProductAsset coins)
		{
			var build = Asset<BuildingComponentAsset_Build>(id + "_build");
			build.actionTime = -1;
			build.actionCost.mainCosts.Add(new ProductAmount(coins, coinCost));
			return build;
		}

		/// <summary>Called after MakeBuilderData: fills the farm and storage and adds the production buildings.</summary>
		void MakeProductionData()
		{
			// Fruit takes storage space (the storage's capacity is set with the building data). The farm yields 5 fruit a minute.
			fruit.behavior = Behavior("ProductBehavior_Ingredient");
			coins.behavior = gems.behavior = xp.behavior = tokens.behavior = Behavior("ProductBehavior_Currency");
			population.behavior = Behavior("ProductBehavior_Population");
			var farmProd = farm.GetSubAsset<BuildingComponentAsset_ProdSimple>();
			farmProd.mainProduct = new ProductAmount(fruit, 5);
			farmProd.productionTime = 60;
			farmProd.amountForIcon = 5;

			// The kitchen cooks a pie from 2 fruit in 60 s; a pie earns 3 coins and 10 cook xp; cook level 1 at 5 xp gives a gem
			// and unlocks a cake (2 fruit in 90 s, earning as a pie); level 2 takes 20 xp more.
			cookXp = Product("cookxp");
			pie = Product("pie");
			pie.behavior = Behavior("ProductBehavior_Processed");
			pie.cost = new Cost { mainCosts = { new ProductAmount(fruit, 2) } };
			pie.baseReward = new List<ProductAmount> { new ProductAmount(coins, 3), new ProductAmount(cookXp, 10) };
			var cook = Asset<BuildingComponentAsset_ProdAdvanced>("kitchen_prodadv");
			cook.cookStartSlots = 2;
			cook.staffXpProduct = cookXp;
			cook.skipTimeCurrency = gems;
			cook.cookMultiplierReward = new List<ProductAmountF> { new ProductAmountF(coins, 1f), new ProductAmountF(cookXp, 1f) };
			cake = Product("cake");
			cake.behavior = pie.behavior;
			cake.cost = new Cost { mainCosts = { new ProductAmount(fruit, 2) } };
			cake.baseReward = pie.baseReward;
			cook.productList = new List<ProductWithDuration> { new ProductWithDuration { productAsset = pie, duration = 60 }, new ProductWithDuration { productAsset = cake, duration = 90 } };
			cook.xpLevels = new List<BuildingComponentAsset_ProdAdvanced.CookXpData>
			{
				new BuildingComponentAsset_ProdAdvanced.CookXpData { xp = 0 },
				new BuildingComponentAsset_ProdAdvanced.CookXpData { xp = 5, rewards = { new ProductAmount(gems, 1) } },
				new BuildingComponentAsset_ProdAdvanced.CookXpData { xp = 20 },
			};
			kitchen = Building("kitchen", 1, 1, InstantBuild("kitchen", 10, coins), cook);
			pie.buildingForProduction = cake.buildingForProduction = kitchen;
			cake.unlockConditions = new List<ProductUnlockCondition> { new ProductUnlockCondition { unlockCondition = ProductUnlockCondition.UnlockCondition.Cook_Level, building = kitchen, level = 1 } };

			// The bakery bakes 2 bread from 2 fruit in 30 s, one at a time from a queue of 2 into 1 finished slot; a skip costs 1 gem.
			bread = Product("bread");
			bread.behavior = Behavior("ProductBehavior_Processed");
			var bake = Asset<BuildingComponentAsset_Production>("bakery_production");
			bake.startQueueSize = 2;
			bake.startFinishedSlots = 1;
			bake.productList = new List<BuildingComponentAsset_Production.ProductData>
			{
				new BuildingComponentAsset_Production.ProductData { product = bread, quantity = 2, productionTime = 30,
					cost = new Cost { mainCosts = { new ProductAmount(fruit, 2) } }, skipCost = new ProductAmount(gems, 1) },
			};
			bake.queueExpansionCost = new List<ProductAmount> { new ProductAmount(coins, 10) };
			bakery = Building("bakery", 1, 1, InstantBuild("bakery", 10, coins), bake);
			bread.buildingForProduction = bakery;

			// The workshop's first order is a set one: 2 bread for a pie and a coin, done in 120 s; its one slot is open from level 0.
			var shop = Asset<BuildingComponentAsset_Workshop>("workshop_workshop");
			shop.unlockOrderLevel.Add(new BuildingComponent_Workshop.OrderUnlockData { unlockLevel = 0, cost = new Cost() });
			var order = new BuildingComponent_Workshop.CustomProductData { duration = 120 };
			order.requiredProducts.Add(new BuildingComponent_Workshop.RequiredProductData { product = bread, amount = 2 });
			order.rewardedProducts.AddRange(new[] { pie, coins });
			shop.customOrders.Add(order);
			// Later orders ask for one product the park makes, 5 fruit or, with a kitchen, 2 pies, done in one to two minutes, for
			// a bread. Fruit names no building: a start product, as ProductAsset.HasBuilding reads it (it counts only kitchens).
			shop.requirementsPerLevel.Add(new BuildingComponent_Workshop.ProductsRequirementsData { minProducts = 1, maxProducts = 2, minDuration = 60, maxDuration = 120 });
			shop.productsAvailable.Add(new BuildingComponent_Workshop.ProductData { product = fruit, amountPerLevel = { 5 } });
			shop.productsAvailable.Add(new BuildingComponent_Workshop.ProductData { product = pie, amountPerLevel = { 2 } });
			shop.rewards.Add(new BuildingComponent_Workshop.RewardProduct { product = bread, dropChance = 1f });
			workshop = Building("workshop", 1, 1, InstantBuild("workshop", 10, coins), shop);
			workshop.model.productionAnimator = Child<Animator>("Animator", workshop.model.transform);

			builderAsset.productList.AddRange(new[] { cookXp, pie, cake, bread });
			buildingCategory.buildingList.AddRange(new[] { kitchen, bakery, workshop });
		}
	}
}
