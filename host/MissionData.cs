// The engine's part for hero missions (made after the characters, whose ranger they need): the missions' team slots,
// costs and rewards, the missions building whose menu button opens the missions window, and that window.
using System.Collections.Generic;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		public const string MissionsWindowId = "missions", MissionsItemId = "missions";

		public BuildingAsset missionsHall;
		public MissionsWindowContent missionsWindow;

		void MakeMissionData()
		{
			AddValues(globalValues.windowIdEnumData, MissionsWindowId);
			AddValues(globalValues.menuItemIdEnumData, MissionsItemId);

			// The scout takes the ranger (a sure win with him) for 10 coins, skipped for 2 gems; the expert takes any one
			// hero, for nothing, and seldom comes back with its win reward.
			scoutMission.requirements = new List<MissionAsset.HeroDetails> { new MissionAsset.HeroDetails { requiredHero = ranger } };
			scoutMission.refProbability = 99;
			scoutMission.startCost = new ProductAmount(coins, 10);
			scoutMission.skipCost = new ProductAmount(gems, 2);
			scoutMission.guaranteedReward = new ProductAmount(xp, 5);
			expertMission.requirements = new List<MissionAsset.HeroDetails> { new MissionAsset.HeroDetails() };
			expertMission.refProbability = 0;
			expertMission.startCost = new ProductAmount(coins, 0);
			expertMission.skipCost = new ProductAmount(gems, 1);
			expertMission.guaranteedReward = new ProductAmount(coins, 3);
			foreach (MissionAsset m in new[] { scoutMission, expertMission })
				m.displayName = m.description = m.id;

			// The hall, built at once for 10 coins: its menu button opens the missions window.
			var build = Asset<BuildingComponentAsset_Build>("hall_build");
			build.actionTime = -1;
			build.actionCost.mainCosts.Add(new ProductAmount(coins, 10));
			var missions = Asset<BuildingComponentAsset_Missions>("hall_missions");
			missions.menuButtonList = new List<MenuButtonData> { ButtonOf(MissionsItemId) };
			missionsHall = Building("hall", 1, 1, build, missions);
			characterCategory.buildingList.Add(missionsHall);

			var menu = mainAppAsset.buildingMenuPrefab.GetComponent<global::BuildingMenu>();
			menu.menuItems.Add(new global::BuildingMenu.MenuItem { itemId = new MenuItemIdEnum { Value = MissionsItemId } });
			MenuCalls.actions[MissionsItemId] = m => m.OnOpenWindow(MissionsWindowId, false);
			missionsWindow = Prefabs.MissionsWindow();
			mainAppAsset.managersPrefab.GetComponent<WindowManager>().windowList.Add(new WindowManager.WindowData { windowId = new WindowIdEnum { Value = MissionsWindowId }, prefab = missionsWindow });
		}
	}

	public static partial class Prefabs
	{
		/// <summary>A mission's panel: icon, name, time, chance (when asked), status and three requirement icons with their checks.</summary>
		static MissionWidget MissionPanel(string name, Transform parent, bool withChance)
		{
			var w = Rect<Gfx2DRect>(name, parent).gameObject.AddComponent<MissionWidget>();
			Transform t = w.transform;
			w.missionIcon = Sprite(Rect<Gfx2DRect>("Icon", t).gameObject);
			w.missionName = Text("Name", t);
			w.missionTime = Text("Time", t);
			if (withChance) w.missionProbability = Text("Chance", t);
			w.statusIcon = Sprite(Rect<Gfx2DRect>("Status", t).gameObject);
			w.busySprite = w.successSprite = w.failureSprite = GameSetup.data.blankSprite;
			w.requirementsList = Rect<Gfx2DRect>("Requirements", t);
			var icons = new Gfx2DMesh_Sprite[6];
			for (int i = 0; i < 3; i++)
			{
				Gfx2DRect req = Rect<Gfx2DRect>("Req" + (i + 1), w.requirementsList.transform);
				icons[i] = Sprite(req.gameObject);
				icons[i + 3] = Sprite(Rect<Gfx2DRect>("Check", req.transform).gameObject);
			}
			w.reqIcon1 = icons[0]; w.reqIcon2 = icons[1]; w.reqIcon3 = icons[2];
			w.checkIcon1 = icons[3]; w.checkIcon2 = icons[4]; w.checkIcon3 = icons[5];
			return w;
		}

		static void HeroRow(HeroListItem row)
		{
			row.characterIcon = Sprite(Rect<Gfx2DRect>("Icon", row.transform).gameObject);
			row.bkgImg = Sprite(Rect<Gfx2DRect>("Background", row.transform).gameObject);
			row.levelText = Text("Level", row.transform);
			row.lockIcon = Sprite(Rect<Gfx2DRect>("Status", row.transform).gameObject);
			row.busySprite = GameData.OwnIcon("busy");
			row.doneSprite = GameData.OwnIcon("done");
		}

		/// <summary>The heroes' roster: a hero's row per hero, stacked down the list.</summary>
		static void HeroRoster(Gfx2DListCtrl list)
		{
			var hero = Template<HeroListItem>(list.templateItem);
			list.templateItem = hero;
			Rows(list, hero, 4f);
			HeroRow(hero);
		}

		/// <summary>A reward's row: its product, its amount once won, else a status icon.</summary>
		static RewardListItem RewardRow(Gfx2DListItem template)
		{
			var reward = Template<RewardListItem>(template);
			reward.productIcon = Sprite(reward.gameObject);
			reward.amountText = Text("Amount", reward.transform);
			reward.statusIcon = Sprite(Rect<Gfx2DRect>("Status", reward.transform).gameObject);
			reward.unknownStatusSprite = reward.acceptedStatusSprite = reward.rejectedStatusSprite = GameSetup.data.blankSprite;
			return reward;
		}

		/// <summary>
		/// The missions window: the mission list, the selected mission's panel, rewards and team slots, the roster of
		/// heroes dragged into the slots, the start, skip and collect buttons and the refresh panel.
		/// </summary>
		public static MissionsWindowContent MissionsWindow()
		{
			var content = (MissionsWindowContent)Content<MissionsWindowContent>("MissionsWindow", "Missions");
			Transform t = content.transform;
			// The mission rows stack down the panel on the left, the roster under it; the selected mission on the right.
			content.missionListPanel = Area(Rect<Gfx2DRect>("MissionListPanel", t), 0.02f, 0.35f, 0.3f, 0.55f);
			content.missionListCtrl = List<Gfx2DListCtrl>("Missions", content.missionListPanel.transform);
			content.missionListCtrl.contentRect.gameObject.AddComponent<Gfx2DLayoutGroupVertical>().paddingSpacing = 4;
			var row = Template<MissionListItem>(content.missionListCtrl.templateItem);
			row.GetComponent<Gfx2DRect>().aspectRatio = 4;
			content.missionListCtrl.templateItem = row;
			row.bkg = Sprite(row.gameObject);
			row.missionWidget = MissionPanel("Mission", row.transform, false);

			content.detailsPanel = Area(Rect<Gfx2DRect>("Details", t), 0.35f, 0.05f, 0.55f, 0.85f);
			Transform d = content.detailsPanel.transform;
			content.missionWidget = Area(MissionPanel("Mission", d, true), 0f, 0.75f, 1f, 0.25f);
			content.description = Area(Text("Description", d), 0f, 0.6f, 1f, 0.15f);
			content.rewardsList = Area(List<Gfx2DListCtrlLite>("Rewards", d), 0f, 0.45f, 1f, 0.15f);
			content.rewardsList.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>(); // the rewards side by side
			content.rewardsList.templateItem = RewardRow(content.rewardsList.templateItem);
			content.teamWidget = Area(Rect<Gfx2DRect>("Team", d), 0f, 0.2f, 1f, 0.25f).gameObject.AddComponent<TeamEditPanel>();
			TeamEditPanel team = content.teamWidget;
			// A tap on a slot (a second one soon after empties it).
			PersistentCalls.Add(team.gameObject, team.gameObject.AddComponent<Gfx2DInputReceiverClick>(), "onPointerClick", content, "OnTapHeroList");
			for (int i = 1; i <= 3; i++)
			{
				Gfx2DRect holder = Rect<Gfx2DRect>("Slot" + i, team.transform);
				typeof(TeamEditPanel).GetField("chr" + i + "Holder").SetValue(team, holder);
				typeof(TeamEditPanel).GetField("chr" + i + "Icon").SetValue(team, Sprite(Rect<Gfx2DRect>("Icon", holder.transform).gameObject));
				typeof(TeamEditPanel).GetField("chr" + i + "Level").SetValue(team, Text("Level", holder.transform));
			}

			content.heroesListCtrl = Area(List<Gfx2DListCtrl>("Heroes", t), 0.02f, 0.05f, 0.3f, 0.25f);
			HeroRoster(content.heroesListCtrl);
			content.heroesListCtrl.dragItem = Rect<HeroListItem>("DragHero", t);
			HeroRow((HeroListItem)content.heroesListCtrl.dragItem);
			content.heroesListCtrl.dragItem.gameObject.SetActive(false);

			content.buttonsHolder = Area(Rect<Gfx2DRect>("Buttons", d), 0f, 0f, 1f, 0.2f);
			Transform b = content.buttonsHolder.transform;
			content.startButton = GameButton("Start", b, content, "OnStartMission");
			content.startCostIcon = Sprite(Rect<Gfx2DRect>("Currency", content.startButton.transform).gameObject);
			content.startCostAmount = Text("Amount", content.startButton.transform);
			content.skipButton = GameButton("Skip", b, content, "OnSkipMission");
			content.skipCostIcon = Sprite(Rect<Gfx2DRect>("Currency", content.skipButton.transform).gameObject);
			content.skipCostValue = Text("Amount", content.skipButton.transform);
			content.collectButton = GameButton("Collect", b, content, "OnCollectMission");

			content.refreshTimerActive = Text("RefreshTimer", t);
			content.refreshCostIconActive = Sprite(Rect<Gfx2DRect>("RefreshCurrency", t).gameObject);
			content.refreshCostAmountActive = Text("RefreshCost", t);
			content.refreshCostHolder = Area(Rect<Gfx2DRect>("Refresh", t), 0.02f, 0.3f, 0.3f, 0.05f);
			Transform r = content.refreshCostHolder.transform;
			content.refreshTimer = Text("Timer", r);
			content.refreshCostIcon = Sprite(Rect<Gfx2DRect>("Currency", r).gameObject);
			content.refreshCostAmount = Text("Amount", r);
			GameButton("RefreshButton", r, content, "OnRefreshMissions");
			Area(Button("Close", t, content, "OnBtnClose"), 0.92f, 0.92f, 0.06f, 0.06f);

			PersistentCalls.Add(content.missionListCtrl.gameObject, content.missionListCtrl, "onSelectionChanged", content, "OnChangeSelection");
			PersistentCalls.Add(content.heroesListCtrl.gameObject, content.heroesListCtrl, "onDrop", content, "OnDropHero");
			return content;
		}
	}
}
