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
