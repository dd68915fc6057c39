// The engine's part for the park's transport: the clips of the entrance barriers and of the guest paying, the supply
// depot with its slots, vehicles and supplied products.
using System.Collections.Generic;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		public BuildingAsset depot;
		public BuildingCategory transportCategory;
		public SupplyManagerAsset supplyManagerAsset;
		public VehicleAsset van, truck;
		public ProductAsset wood;
		public ProductWithDuration suppliedFruit, suppliedWood;

		void MakeTransportData()
		{
			// The supply depot: the first slot starts with a van that can be swapped for a truck from level 1; the second slot
			// is bought for coins. Couriers fetch fruit in a second and wood in five minutes.
			depot = Building("depot", 1, 1, Asset<BuildingComponentAsset_Supply>("depot_supply"));
			transportCategory = Category("transport", true, depot);
			builderAsset.categoryList.Add(transportCategory);
			van = Vehicle("van", 0, 1, 2, null);
			van.runCost = new ProductAmount(coins, 5);
			truck = Vehicle("truck", 1, 2, 2, new ProductAmount(coins, 30));
			wood = Product("wood");
			builderAsset.productList.Add(wood);
			suppliedFruit = new ProductWithDuration { productAsset = fruit, duration = 1 };
			suppliedWood = new ProductWithDuration { productAsset = wood, duration = 300 };
			supplyManagerAsset = Asset<SupplyManagerAsset>("SupplyManagerAsset");
			supplyManagerAsset.suppliedProducts.AddRange(new[] { suppliedFruit, suppliedWood });
			supplyManagerAsset.supplySlots.Add(new SupplyManagerAsset.SupplySlot { slotId = 0, vehicles = new List<VehicleAsset> { van, truck } });
			supplyManagerAsset.supplySlots.Add(new SupplyManagerAsset.SupplySlot { slotId = 1, cost = new ProductAmount(coins, 20), vehicles = new List<VehicleAsset> { van } });
			supplyManagerAsset.speedUpCurrency = gems;

			// The guest's body: standing, walking and the coin-inserting clip whose end event tells the guest it has paid.
			var body = new RuntimeAnimatorController { name = "Guest" };
			body.AddState("Idle");
			body.AddState("InsertCoin", 1f, Prefabs.ClipEnd("OnInsertCoinEnd"));
			body.AddTransition(null, "InsertCoin", "InsertCoin");
			body.AddTransition("InsertCoin", null, "Idle");
			guest.animator.runtimeAnimatorController = body;
			// The barriers' open and close clips; their end events reach the entrance.
			var gates = entrance.model.GetComponent<ParkEntrance>();
			Prefabs.BarrierClips(gates, "Left");
			Prefabs.BarrierClips(gates, "Right");
		}

		VehicleAsset Vehicle(string id, int unlockLevel, int rows, int columns, ProductAmount price)
		{
			var v = Asset<VehicleAsset>(id);
			v.vehicleId = id;
			v.vehicleName = id;
			v.unlockLevel = unlockLevel;
			v.rows = rows;
			v.columns = columns;
			if (price != null) v.buyCost = new Cost { mainCosts = { price } };
			return v;
		}
	}

	public static partial class Prefabs
	{
		/// <summary>Stands in for an animation event at the end of a clip: sent to the object the animated part belongs to.</summary>
		public class ClipEndEvent : StateMachineBehaviour
		{
			public string message;

			public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
			{
				animator.transform.parent.SendMessage(message);
			}
		}

		public static ClipEndEvent ClipEnd(string message)
		{
			var e = ScriptableObject.CreateInstance<ClipEndEvent>();
			e.message = message;
			return e;
		}

		/// <summary>
		/// Stands in for a barrier's open and close clips, bound to its events as the scene binds them: each plays half a
		/// second, then sends its end event to the entrance.
		/// </summary>
		public class BarrierClip : MonoBehaviour
		{
			public ParkEntrance entrance;
			public string side;

			void Awake()
			{
				ParkEntrance.EntranceData gate = side == "Left" ? entrance.leftEntrance : entrance.rightEntrance;
				gate.openBarrierEvent.AddListener(() => StartCoroutine(Clips.After(0.5f, () => entrance.SendMessage("OnOpen" + side + "Barrier"))));
				gate.closeBarrierEvent.AddListener(() => StartCoroutine(Clips.After(0.5f, () => entrance.SendMessage("OnClose" + side + "Barrier"))));
			}
		}

		internal static void BarrierClips(ParkEntrance entrance, string side)
		{
			var clip = (side == "Left" ? entrance.leftEntrance : entrance.rightEntrance).barrier.gameObject.AddComponent<BarrierClip>();
			clip.entrance = entrance;
			clip.side = side;
		}
	}
}
