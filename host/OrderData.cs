// The orders area's data: visitors' orders (side quests) for honey, from level 1 for pies, paid in coins, and the notice
// board panel that shows them.
using System.Collections.Generic;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		/// <summary>Opens the visitors' orders from level 0 (the starter data keeps them shut).</summary>
		public static bool withOrders;

		public ProductAsset honey;
		public ProceduralQuestAsset honeyOrder;
		public BuildingAsset takeaway;

		static QuestAsset.QuestValue Value(float min, float max)
		{
			return new QuestAsset.QuestValue { minValue = new QuestAsset.LevelValue { value = min }, maxValue = new QuestAsset.LevelValue { value = max } };
		}

		/// <summary>Runs after MakeProgressData: two orders at a time, each for 2 to 4 honey; a honey earns 2 coins; a discarded
		/// order comes back after an hour, or at once for 3 gems on the notice board, for a gem a minute left on the takeaway.</summary>
		void MakeOrderData()
		{
			honey = Product("honey");
			honey.behavior = new SubclassPropertyProductBehavior { Value = "ProductBehavior_Ingredient" };
			honey.unlockConditions = new List<ProductUnlockCondition> { new ProductUnlockCondition { unlockCondition = ProductUnlockCondition.UnlockCondition.Park_Level } };
			honey.baseReward = new List<ProductAmount> { new ProductAmount(coins, 2) };
			builderAsset.productList.Add(honey);

			honeyOrder = Asset<ProceduralQuestAsset>("honeyorder");
			honeyOrder.questId = "honeyorder";
			honeyOrder.itemNumber = Value(1, 1);
			honeyOrder.rewardMultiplier = new List<QuestAsset.ProductInfo> { new QuestAsset.ProductInfo { product = coins, amount = Value(1, 1) } };
			honeyOrder.itemList = new List<ProceduralQuestAsset.ItemInfo> { new ProceduralQuestAsset.ItemInfo { product = honey, requestedProduct = Value(2, 4) } };
			// From level 1 the orders are for 1 or 2 pies, which the kitchen cooks, instead.
			honeyOrder.maxPlayerLevel = 0;
			var pieOrder = Asset<ProceduralQuestAsset>("pieorder");
			pieOrder.questId = "pieorder";
			pieOrder.minPlayerLevel = 1;
			pieOrder.itemNumber = honeyOrder.itemNumber;
			pieOrder.rewardMultiplier = honeyOrder.rewardMultiplier;
			pieOrder.itemList = new List<ProceduralQuestAsset.ItemInfo> { new ProceduralQuestAsset.ItemInfo { product = pie, requestedProduct = Value(1, 2) } };

			QuestManagerAsset.ProceduralQuestData orders = questManagerAsset.proceduralQuestsData;
			if (withOrders) orders.unlockLevel = 0;
			orders.sprite = blankSprite;
			orders.spriteReady = OwnIcon("orderready");
			orders.discardCooldown = Value(3600, 3600);
			orders.speedUpCost = new QuestAsset.ProductInfo { product = gems, amount = Value(3, 3) };
			orders.numberOfActiveQuests = Value(2, 2);
			orders.templateQuestList = new List<ProceduralQuestAsset> { honeyOrder, pieOrder };
			orders.hudPrefab = Prefabs.NoticeBoard();

			// The takeaway counter serves the same orders, one card each; it stays disabled (and fixed) until they open.
			var counter = Asset<BuildingComponentAsset_Takeaway>("takeaway_takeaway");
			counter.disabledState = new BuildingStateEnum { Value = "disabled" };
			var build = Asset<BuildingComponentAsset_Build>("takeaway_build");
			build.actionTime = -1; // built at once, for 10 coins
			build.actionCost.mainCosts.Add(new ProductAmount(coins, 10));
			takeaway = Building("takeaway", 2, 2, build, counter);
			AddComponent<BuildingComponentAsset_Move>(takeaway, "move");
			takeaway.hud = Prefabs.Takeaway();
			buildingCategory.buildingList.Add(takeaway);

			// A card's visitor is a guest's body: his clips as he shows up, and as he takes his order or is sent off and leaves.
			RuntimeAnimatorController body = guest.animator.runtimeAnimatorController;
			foreach (string clip in new[] { "Show", "Collect", "Dismiss", "Hide" })
			{
				body.AddState(clip, Clips.Length);
				body.AddTransition(null, clip, clip);
				body.AddTransition(clip, null, "Idle");
			}
		}
	}

	public static partial class Prefabs
	{
		/// <summary>The notice board: the selected order's details (goods asked, rewards, deliver and discard) and the
		/// discarded order's cooldown with its speed-up.</summary>
		public static NoticeBoardWindowContent NoticeBoard()
		{
			GameObject go = Prefab("NoticeBoard");
			go.AddComponent<Gfx2DRect>();
			FitToScreen(go);
			var board = go.AddComponent<NoticeBoardWindowContent>();
			board.backArrow = Area(Rect<Gfx2DRect>("Back", go.transform), 0f, 0.4f, 0.1f, 0.2f);
			GameButton("Button", board.backArrow.transform, board, "BackVisitorQuest");
			board.forwardArrow = Area(Rect<Gfx2DRect>("Forward", go.transform), 0.9f, 0.4f, 0.1f, 0.2f);
			GameButton("Button", board.forwardArrow.transform, board, "NextVisitorQuest");
			go.AddComponent<Animator>();
			go.AddComponent<BoardSlide>();
			var details = board.detailsPanel = Area(Rect<NoticeBoardDetailsPanel>("Details", go.transform), 0.15f, 0.1f, 0.7f, 0.8f);
			details.noticeBoardWindow = board;
			details.requirementsList = Area(List<Gfx2DListCtrl>("Requirements", details.transform), 0.05f, 0.5f, 0.9f, 0.4f);
			details.requirementsList.templateItem = AmountRow(details.requirementsList.templateItem); // goods held / asked
			details.requirementsList.contentRect.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
			details.rewardsList = Area(List<Gfx2DListCtrlLite>("Rewards", details.transform), 0.05f, 0.25f, 0.9f, 0.2f);
			details.rewardsList.templateItem = AmountRow(details.rewardsList.templateItem, true); // the reward's amount
			details.rewardsList.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
			details.questIndex = Text("Index", details.transform);
			// A tap on an asked product opens the kitchen that cooks it; the visitor button brings the camera to the order's visitor.
			PersistentCalls.Add(go, details.requirementsList, "onTap", board, "OnProductSelectFocus");
			Area(GameButton("Visitor", details.transform, details, "FocusOnVisitor"), 0.8f, 0.9f, 0.15f, 0.1f);
			details.completeQuestButton = Area(GameButton("Deliver", details.transform, details, "OnCollect"), 0.55f, 0.05f, 0.3f, 0.15f);
			details.skipButton = Area(GameButton("Discard", details.transform, details, "OnDiscard"), 0.15f, 0.05f, 0.3f, 0.15f);
			var discarded = board.discardedPanel = Area(Rect<NoticeBoardDiscardedPanel>("Discarded", go.transform), 0.15f, 0.1f, 0.7f, 0.8f);
			discarded.noticeBoardWindow = board;
			discarded.cooldownText = Text("Cooldown", discarded.transform);
			discarded.costText = Text("Cost", discarded.transform);
			discarded.costIcon = Sprite(Obj("CostIcon", discarded.transform));
			discarded.speedUpButton = Area(GameButton("SpeedUp", discarded.transform, discarded, "OnSpeedUp"), 0.35f, 0.05f, 0.3f, 0.15f);
			return board;
		}

		/// <summary>Stands in for the notice board's paging clips: the order slides out, and once off screen the board shows
		/// the newly selected order and its arrows again; and for its close clip, whose end hides the board.</summary>
		public class BoardSlide : MonoBehaviour
		{
			void Awake()
			{
				var board = GetComponent<NoticeBoardWindowContent>();
				UnityEngine.Events.UnityAction slide = () => StartCoroutine(Clips.After(Clips.Length, () => { board.OutOfScreenRefresh(); board.UpdateNavigationArrows(); }));
				board.exitLeft.AddListener(slide);
				board.exitRight.AddListener(slide);
				board.closeEvent.AddListener(() => StartCoroutine(Clips.After(Clips.Length, board.OnCloseComplete)));
			}
		}

		/// <summary>
		/// The card's inspector entries for its visitor's clips, which the AnimationCoordinator it gives the visitor calls as each
		/// clip ends: the show clip's end shows the order, the collect clip's end asks for the next order and sends the visitor
		/// off, the dismiss clip's end sends him off, and the hide clip's end hides him.
		/// </summary>
		public class VisitorCalls : MonoBehaviour
		{
			void Awake()
			{
				var card = GetComponent<TakeAwayOrderListItem>();
				card.visitorStateDatas = new List<AnimationCoordinator.StateData>
				{
					AtEnd("Show", card.SetVisitorIdle), AtEnd("Collect", card.SetVisitorCollect, card.SetVisitorToHide),
					AtEnd("Dismiss", card.SetVisitorToHide), AtEnd("Hide", card.HideVisitor),
				};
			}

			static AnimationCoordinator.StateData AtEnd(string clip, params UnityEngine.Events.UnityAction[] calls)
			{
				var state = new AnimationCoordinator.StateData { data = clip, exitStateEvent = new UnityEngine.Events.UnityEvent() };
				foreach (UnityEngine.Events.UnityAction call in calls) state.exitStateEvent.AddListener(call);
				return state;
			}
		}

		/// <summary>The 3D models shown in huds (the takeaway's visitors) and the camera that draws them.</summary>
		public static void Hud3D(GameObject managers)
		{
			managers.AddComponent<Hud3DManager>().hudCamera = Cam("Hud3DCamera", managers.transform, false);
		}

		/// <summary>The takeaway's hud: a scrolled row of order cards, four to a page.</summary>
		public static TakeawayHud Takeaway()
		{
			GameObject go = Prefab("TakeawayHud");
			go.AddComponent<Gfx2DRect>();
			FitToScreen(go);
			var hud = go.AddComponent<TakeawayHud>();
			var orders = hud.orders = Area(Rect<Gfx2DListCtrl>("Orders", go.transform), 0.15f, 0.15f, 0.7f, 0.7f);
			orders.maskRect = Mask(orders.transform);
			orders.contentRect = Rect<Gfx2DRect>("Content", orders.maskRect.transform);
			hud.listlayout = orders.contentRect.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
			var arrows = hud.listArrows = orders.gameObject.AddComponent<Gfx2DListCtrl_ScrollHelper>();
			arrows.scrollCurve = arrows.adjustCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			// The arrows and the close button stand clear of the park's HUD buttons, which stay at the screen's sides.
			arrows.leftArrowButton = Area(Button("Left", go.transform, arrows, "ScrollUp"), 0.075f, 0.15f, 0.05f, 0.1f);
			arrows.rightArrowButton = Area(Button("Right", go.transform, arrows, "ScrollDown"), 0.875f, 0.15f, 0.05f, 0.1f);
			Area(Button("Close", go.transform, hud, "Back"), 0.8f, 0.88f, 0.08f, 0.1f);
			go.AddComponent<HudCloseClip>();
			orders.templateItem = OrderCard();
			return hud;
		}

		/// <summary>An order card: the visitor, the goods asked and the reward, deliver/discard/speed-up buttons, a container
		/// per state and a trigger per visitor animation.</summary>
		static TakeAwayOrderListItem OrderCard()
		{
			GameObject go = Prefab("TakeawayOrder");
			go.AddComponent<Gfx2DRect>();
			var card = go.AddComponent<TakeAwayOrderListItem>();
			Transform t = go.transform;
			card.visitorPivot = Rect<Gfx2DRect>("Visitor", t);
			card.requiredProductsList = Area(List<Gfx2DListCtrlLite>("Asked", t), 0.05f, 0.5f, 0.9f, 0.2f);
			card.requiredProductsList.templateItem = ProductRow(card.requiredProductsList, false); // goods held / asked
			card.rewardProductsList = Area(List<Gfx2DListCtrlLite>("Reward", t), 0.05f, 0.25f, 0.9f, 0.2f);
			card.rewardProductsList.templateItem = ProductRow(card.rewardProductsList, true); // the reward's amount
			card.onOpenBubbles = new List<Gfx2DRect> { Rect<Gfx2DRect>("Bubble", t) };
			card.visitorIdles = 2;
			card.visitorIdleRandomID = "idle";
			card.statePresets = new List<TakeAwayOrderListItem.OrderStatusData>();
			foreach (TakeAwayOrderListItem.TakeAwayOrderState state in System.Enum.GetValues(typeof(TakeAwayOrderListItem.TakeAwayOrderState)))
				card.statePresets.Add(new TakeAwayOrderListItem.OrderStatusData { state = state, containers = new List<Gfx2DRect> { Rect<Gfx2DRect>(state.ToString(), t) } });
			card.visitorStates = new List<TakeAwayOrderListItem.VisitorState>();
			foreach (TakeAwayOrderListItem.VisitorAnimState state in System.Enum.GetValues(typeof(TakeAwayOrderListItem.VisitorAnimState)))
				card.visitorStates.Add(new TakeAwayOrderListItem.VisitorState { state = state, animTrigger = state.ToString() });
			// Deliver stands while the order is asked (the missing goods are bought) and once it is ready.
			foreach (TakeAwayOrderListItem.OrderStatusData asked in card.statePresets.FindAll(p => p.state == TakeAwayOrderListItem.TakeAwayOrderState.RequestProducts || p.state == TakeAwayOrderListItem.TakeAwayOrderState.Fullfilled))
				Area(GameButton("Deliver", asked.containers[0].transform, card, "OnCollect"), 0.55f, 0.05f, 0.4f, 0.15f);
			Transform dismissed = card.statePresets.Find(p => p.state == TakeAwayOrderListItem.TakeAwayOrderState.Dismised).containers[0].transform;
			// The cooldown's timer and speed-up price show only on a discarded order (the code sets them only then).
			card.dismissTimer = Text("Timer", dismissed);
			card.speedUpCost = Rect<DorlaBex.UI.UICost>("SpeedUpCost", dismissed);
			card.speedUpCost.costIcon = Sprite(Obj("Icon", card.speedUpCost.transform));
			card.speedUpCost.costValue = Text("Value", card.speedUpCost.transform);
			Area(GameButton("SpeedUp", dismissed, card, "SpeedUpDiscard"), 0.55f, 0.05f, 0.4f, 0.15f);
			Area(GameButton("Discard", t, card, "DiscardOrder"), 0.05f, 0.05f, 0.4f, 0.15f);
			go.AddComponent<VisitorCalls>();
			return card;
		}

		/// <summary>A card's row of a product and its amount, side by side in its list.</summary>
		static ProductListItem ProductRow(Gfx2DListCtrlLite list, bool amountOnly)
		{
			list.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
			var row = Template<ProductListItem>(list.templateItem);
			row.simpleItem = amountOnly;
			row.productIcon = Sprite(row.gameObject);
			row.productCount = Text("Count", row.transform);
			if (!amountOnly) Button("Tap", row.transform, row, "OnProductSelectFocus"); // to where the goods are made
			return row;
		}
	}
}
