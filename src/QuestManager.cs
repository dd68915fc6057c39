/*
 * Tracks the player's quests on the current map: story-line quest trees, procedurally generated
 * side quests and leveled achievements. It mirrors their state changes into the Quests and Event
 * tables of a SQLite save through SQL scripts built as strings. OnLoadMap walks the configured
 * quest trees into an id dictionary, then either seeds start-up quests and achievements for a new
 * save or reloads the stored rows. Level, hero, population, event and parent-completion triggers
 * all go through UnlockQuest, which appends insert statements to a script that its caller runs
 * once. Each frame, Update tops up side quests, resyncs the special guests that carry them and,
 * one second after RefreshQuestStatus, rechecks completions.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Data;
using System;

/// <summary>
/// Singleton component: the constructor stores the instance, and Start disables the component so
/// Update only runs once OnLoadMap has built the quest state and set enabled.
/// </summary>
public class QuestManager : MonoBehaviour
{
    /// <summary>
    /// These values are cast to int and stored in the QuestType column, so reordering them changes
    /// the meaning of saved rows.
    /// </summary>
    public enum QuestType
	{
		storyQuest,
		sideQuest,
		achievement
	}
	/// <summary>
	/// Stored as the OpType column. GetQuestStartTime selects rows with OpType &gt;= started, so
	/// its result relies on opened, finished, cancelled and skipped all coming after started in
	/// this order.
	/// </summary>
	public enum QuestStatus
	{
		unlocked,
		started,	// UI may be opened but not guaranteed (speaking to guest, elevator pitch...)
		opened,		// opened handled by player delivery or elevator pitch
		finished,
		cancelled,	// side quest
		skipped,
	}
    public enum FilterModeEnum {
        _general,
        _hero,
        _event
    }

    /// <summary>
    /// Identifies the quest window; nothing in this class reads it.
    /// </summary>
    public WindowIdEnum questsWindowId;
    public QuestManagerAsset questManagerAsset;
    /// <summary>
    /// Incremented for each side quest generated or loaded, and copied into that quest's
    /// visualQuestID; OnLoadMap does not reset it.
    /// </summary>
    public int currentSideQuestVisualIndex;
    /// <summary>
    /// Filter selection held here; nothing in this class reads it.
    /// </summary>
    public FilterModeEnum filterMode;
    public SideQuestData currentSideQuestData;

    /// <summary>
    /// One procedural side quest. Init fills its required and reward lists for a fresh quest, and
    /// SetParams refills them from a saved row. bDiscarded switches it to the cooldown state, where
    /// it still occupies a side-quest slot.
    /// </summary>
    public class SideQuestData
    {
        /// <summary>
        /// Float accumulator, so fractional contributions from several required items add up before
        /// the total is rounded.
        /// </summary>
        private class RewardItem
        {
            public ProductAsset product;
            public float amount;
        }

        public ProceduralQuestAsset questAsset;
        public bool bDiscarded;
        /// <summary>
        /// UTC time at which RefreshSideQuests drops a discarded quest; set by OnDiscardSideQuest
        /// or read back by SetParams.
        /// </summary>
        public double discardTime;
        /// <summary>
        /// Cost of skipping the discard cooldown; only set on discarded quests and used by
        /// OnSkipSideQuest.
        /// </summary>
        public ProductAsset speedUpProduct;
        public int speedUpAmount;
        /// <summary>
        /// Template questId plus "_" plus a numeric suffix; AddSideQuest splits on "_" to find the
        /// template again.
        /// </summary>
        public string questId;

        public List<ProductAmount> requiredProducts = new List<ProductAmount>();
        public List<ProductAmount> rewardProducts = new List<ProductAmount>();

        // runtime info
        public int takeawayIdx = -1;
        /// <summary>
        /// Both indices use -1 for "none" and fall back to -1 when a saved Params string is too
        /// short to hold them.
        /// </summary>
        public int visitormodelID = -1;

        // for player view
        public int visualQuestID = -1;

        /// <summary>
        /// Fields are filled later, either by Init or by SetParams.
        /// </summary>
        public SideQuestData(){
        }

        /// <summary>
        /// Reports whether a product is unlocked; Init does the same check inline.
        /// </summary>
        private bool CheckCanPrepareProduct(ProductAsset prod)
        {
            return !prod.IsLocked();
        }

        /// <summary>
        /// Picks nItems distinct unlocked products from the template and builds the required
        /// amounts and the rewards derived from them. It returns the chosen indices into itemList.
        /// The id argument becomes the questId suffix; GenerateSideQuest passes the map's
        /// side-quest row count.
        /// </summary>
        public List<int> Init(ProceduralQuestAsset _questAsset, int iPlayerLevel, int id)
		{
			questAsset = _questAsset;
			questId = questAsset.questId + "_" + id;
			// nItems comes from the template's per-level value at this player level.
			var nItems = questAsset.itemNumber.GetNewValue(iPlayerLevel);

			var availableProductIndices = new List<int>();
			for (var j = 0; j < questAsset.itemList.Count; j++)
			{
				var prod = questAsset.itemList[j].product;
				if (!prod.IsLocked())
				{
					availableProductIndices.Add(j);
				}
			}
			// Fewer unlocked products than requested shrinks the quest: asking for 3 with 2
			// unlocked gives 2 items. With none unlocked the quest ends up with no requirements,
			// and GenerateSideQuest rejects it.
			if (availableProductIndices.Count < nItems)
			{
				nItems = availableProductIndices.Count;
			}

            var productIndexList = new List<int>();
            for(var j = 0; j < nItems; j++)
            {
				// Removing the drawn entry right away means each product is picked at most once.
				var r = Util.RandomRange(0, availableProductIndices.Count);
				productIndexList.Add(availableProductIndices[r]);
				availableProductIndices.RemoveAt(r);
            }

            var list = new List<RewardItem>();
            var strMultipliers = "Multipliers:\n";
            var multiAmountList = new List<ProductAmountF>();
            // Resolves each reward multiplier at the player level once, before the per-item loop
            // that looks them up.
            foreach(var multiplier in questAsset.rewardMultiplier)
            {
                var prodAmount = new ProductAmountF(multiplier.product, multiplier.amount.GetNewValueF(iPlayerLevel));
                multiAmountList.Add(prodAmount);
                strMultipliers += prodAmount.product.id + ": " + prodAmount.amount + "\n";
            }
            for(var j = 0; j < nItems; j++)
            {
                // The item's requested amount comes from the template curve at this level.
                var itemInfo = questAsset.itemList[productIndexList[j]];
                var zz = new ProductAmount();
                zz.amount = itemInfo.requestedProduct.GetNewValue(iPlayerLevel);
                zz.product = itemInfo.product;
                requiredProducts.Add(zz);
                var rewardList = itemInfo.product.baseReward;
                foreach(var rewardInfo in rewardList)
                {
                    // Rewards of several items are merged per product id. Each contributes base
                    // reward × requested amount × multiplier; for example, 2 coins per unit × 5
                    // requested × 1.5 gives 15. A reward product with no multiplier entry adds 0.
                    var rewardItem = list.Find(x => x.product.id == rewardInfo.product.id);
                    if (rewardItem == null)
                    {
                        rewardItem = new RewardItem();
                        rewardItem.product = rewardInfo.product;
                        list.Add(rewardItem);
                        rewardItem.amount = 0;
                    }
                    var multiplier = multiAmountList.Find(x => x.product.id == rewardInfo.product.id);
                    rewardItem.amount += rewardInfo.amount * zz.amount * (multiplier == null ? 0 : multiplier.amount);
                }
            }
            foreach(var item in list)
            {
                var zz = new ProductAmount();
                zz.product = item.product;
                // Rounds the merged total and keeps it only if it is positive; a product worth 0.4
                // rounds to 0 and is left out.
                zz.amount = Mathf.RoundToInt(item.amount);
                if (zz.amount > 0)
                {
                    rewardProducts.Add(zz);
                }
            }
            // Marks the quest active and clears any cooldown, since Init is used for fresh quests.
            bDiscarded = false;
            discardTime = 0;

			return productIndexList;
		}

        /// <summary>
        /// Serializes the quest as a comma-separated list: required count, id/amount pairs, reward
        /// count, id/amount pairs, takeawayIdx, visitormodelID, with a trailing comma. For example,
        /// 1 wood ×5 with 1 coins ×15, takeaway -1 and model 3 gives "1,wood,5,1,coins,15,-1,3,".
        /// SetParams splits on commas, so this layout relies on product ids without commas.
        /// </summary>
        public string GetParams()
        {
            var str = requiredProducts.Count.ToString() + ",";
            foreach(var m in requiredProducts)
            {
                str += m.product.id + "," + m.amount + ",";
            }
            str += rewardProducts.Count + ",";
            foreach(var m in rewardProducts)
            {
                str += m.product.id + "," + m.amount + ",";
            }
            str += takeawayIdx + ",";
            str += visitormodelID + ",";
            return str;
        }

        /// <summary>
        /// Parses one of two layouts chosen by bDiscarded, so the caller must set bDiscarded first,
        /// as AddSideQuest does. Discarded rows hold the cooldown data written by
        /// OnDiscardSideQuest. Active rows hold the GetParams layout. Product ids are resolved
        /// through the level's builder asset.
        /// </summary>
        public void SetParams(string strParams)
        {
            var builderAsset = LevelManager.Instance.builderAsset;
            var splits = strParams.Split(',');
            // yes, it is hadrcoded
            if (bDiscarded)
            {
                // Layout: discardTime, speed-up product id, speed-up amount, then optional
                // takeawayIdx and visitormodelID.
                discardTime = Util.ParseDouble(splits[0]);
                speedUpProduct = builderAsset.GetProductById(splits[1]);
                speedUpAmount = Util.ParseInt(splits[2]);
                // Rows holding only the first three fields still load, with both indices set to
                // -1.
                if (splits.Length > 3)
                {
                    takeawayIdx = Util.ParseInt(splits[3]);
                }
                else
                {
                    takeawayIdx = -1;
                }
                if (splits.Length > 4)
                {
                    visitormodelID = Util.ParseInt(splits[4]);
                }
                else
                {
                    visitormodelID = -1;
                }
            }
            else
            {
                // Clearing first keeps a repeated call from appending the same products twice.
                requiredProducts.Clear();
                rewardProducts.Clear();
                var reqSize = Util.ParseInt(splits[0]);
                for(var i = 0; i < reqSize; i++)
                {
                    var prodAmount = new ProductAmount();
                    prodAmount.product = builderAsset.GetProductById(splits[1 + 2 * i]);
                    prodAmount.amount = Util.ParseInt(splits[2 + 2 * i]);
                    requiredProducts.Add(prodAmount);
                }
                // The reward count sits right after the required pairs. For
                // "1,wood,5,1,coins,15,-1,3," reqSize is 1, the reward count at index 3 is 1, and
                // the rewards start at index 4.
                var nextIdx = Util.ParseInt(splits[1 + 2 * reqSize]);
                var rewardStart = 2 + 2 * reqSize;
                for(var i = 0; i < nextIdx; i++)
                {
                    var prodAmount = new ProductAmount();
                    prodAmount.product = builderAsset.GetProductById(splits[rewardStart++]);
                    prodAmount.amount = Util.ParseInt(splits[rewardStart++]);
                    rewardProducts.Add(prodAmount);
                }
                // The trailing index follows both pair lists. In the example it is 1*2 + 1*2 + 2 =
                // 6, which reads -1, and the model id at 7 reads 3. The empty element after the
                // final comma only adds to the length.
                if (splits.Length > reqSize * 2 + nextIdx * 2 + 2)
                {
                    takeawayIdx = Util.ParseInt(splits[reqSize * 2 + nextIdx * 2 + 2]);
                }
                else
                {
                    takeawayIdx = -1;
                }
                if (splits.Length > reqSize * 2 + nextIdx * 2 + 3)
                {
                    visitormodelID = Util.ParseInt(splits[reqSize * 2 + nextIdx * 2 + 3]);
                }
                else
                {
                    visitormodelID = -1;
                }
            }
        }
    }

    /// <summary>
    /// level indexes the next entry of AchiLevelQuest to complete; once it equals that list's
    /// count, the achievement is done and RefreshQuestStatusImpl skips it.
    /// </summary>
    public class AchievementData
    {
        public QuestManagerAsset.AchievementData questData;
        public int level;
    }
    /// <summary>
    /// An unlocked story quest together with the end time of the event it belongs to.
    /// </summary>
    public class StoryQuestData
    {
        public SimpleQuestAsset questAsset;
        public double endTime; // time at which it should be unlocked -1 if not applicable
        public StoryQuestData()
        {
        }

        public StoryQuestData(SimpleQuestAsset _questAsset, double _endTime)
        {
            questAsset = _questAsset;
            endTime = _endTime;
        }
    }

    /// <summary>
    /// Light id/end-time pair used for the new, completable and achievement lists handed to the UI.
    /// </summary>
    public class DbQuestData
    {
        public string questId;
        public double endTime;  // time when the event expires, or -1 if not applicable

        public DbQuestData()
        {
        }

        public DbQuestData(string _questId, double _endTime)
        {
            questId = _questId;
            endTime = _endTime;
        }
    }


	/// <summary>
	/// Quests unlocked while their forceLockedUntilLevel is above the player level; stored as
	/// unlocked rows and moved to m_storyLineQuests by UpdateQuestsOnLevelUp.
	/// </summary>
	private List<StoryQuestData> m_storyLineQuestsNotStarted = new List<StoryQuestData>();
	/// <summary>
	/// Active story quests; CheckForCompletion runs on these, and event grouping searches them by
	/// startQuest id.
	/// </summary>
	private List<StoryQuestData> m_storyLineQuests = new List<StoryQuestData>();
	private List<AchievementData> m_achievements = new List<AchievementData>();
	private List<SideQuestData> m_sideQuests = new List<SideQuestData>();
	private GoToActions questActions = new GoToActions();

	/// <summary>
	/// Active quests with a started row that have not been shown yet; entries are removed by
	/// OnVisualizeQuest or once the quest becomes completable.
	/// </summary>
	private List<DbQuestData> m_newQuests = new List<DbQuestData>();
	/// <summary>
	/// Filled by RefreshQuestStatusImpl and emptied per quest by DoFinishQuest; a non-empty list
	/// turns on the HUD quest star button.
	/// </summary>
	private List<DbQuestData> m_completableQuests = new List<DbQuestData>();
    private List<DbQuestData> m_completableAchievements = new List<DbQuestData>();
    /// <summary>
    /// Built by MakeStoryLineQuest. LoadStoryLineQuests maps saved ids through it, so rows whose id
    /// isn't reachable from the configured trees are ignored.
    /// </summary>
    private Dictionary<string, SimpleQuestAsset> m_storyLineQuestDic;
    private static QuestManager ms_instance;
    // used for completed by original index in list
    public int currentSideQuestIdx = -1;
    /// <summary>
    /// Actors that present side quests; each one's procQuestDataIdx is an index for
    /// GetActiveSideQuest. CharacterManager resizes this list.
    /// </summary>
    public List<TestActor> specialGuestList = new List<TestActor>();

    /// <summary>
    /// Doubles single quotes so a value can sit inside a single-quoted SQL literal. Null passes
    /// through, and string concatenation then adds it as an empty string.
    /// </summary>
    private static string SqlEscape(string value)
    {
        if (value == null)
        {
            return null;
        }
        return value.Replace("'", "''");
    }

    /// <summary>
    /// Rewrites the Params column of each non-discarded side quest in one script. If no quest
    /// qualifies, the script stays empty and no database is opened.
    /// </summary>
    public void UpdateSideQuestsParams()
    {
        var sqlQuery = string.Empty;
        foreach(var x in SideQuests)
        {
            if (x.bDiscarded)
            {
                continue;
            }
            sqlQuery += "UPDATE Quests SET Params = '" + SqlEscape(x.GetParams()) + "' where QuestId = '" + SqlEscape(x.questId) + "';\n";
        }
        
        if (string.IsNullOrEmpty(sqlQuery))
        {
            return;
        }
        // Each write opens its own SqliteDatabase on the statistics file. On SqliteException the
        // error is logged and the database closed, and in-memory state already changed stays as it
        // is.
        var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			database.ExecuteScript(sqlQuery);
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 
    }
    /// <summary>
    /// Returns the live list, so callers that modify it change the manager's side quests.
    /// </summary>
    public List<SideQuestData> SideQuests
    {
        get
        {
            return m_sideQuests;
        }
    }
    public static QuestManager Instance
    {
        get
        {
            return ms_instance;
        }
    }
    public List<AchievementData> Achievements
    {
        get
        {
            return m_achievements;
        }
    }
	public VehicleController_Quest eventVehicleController { get; set; }
	public HeroActor currentHero { get; set; }

    void Start()
    {
        // Keeps Update from running against empty state before OnLoadMap enables the component.
        enabled = false;
    }

	public QuestManager()
	{
		// The most recently constructed manager becomes Instance.
		ms_instance = this;
	}

	/// <summary>
	/// Queues a quest for the tree walk unless it is null or its questId is already indexed; it
	/// returns false and logs in those cases. The same asset seen again is reported as a repeated
	/// visit, while a different asset with the same id is reported as a duplicate id.
	/// parentQuestAsset is only used for messages.
	/// </summary>
	private bool EnqueueQuest(Queue<SimpleQuestAsset> questQueue, SimpleQuestAsset questAsset, SimpleQuestAsset parentQuestAsset, bool bUnlock)
	{
		if (questAsset == null)
		{
			if (bUnlock)
			{
				Debug.LogError("Quest " + parentQuestAsset.name + " unlocks null quest");
			}
			else
			{
				Debug.LogError("Quest " + parentQuestAsset.name + " has null sub-quest");
			}
			return false;
		}
		else if (m_storyLineQuestDic.ContainsKey(questAsset.questId))
		{
			if (!object.ReferenceEquals(m_storyLineQuestDic[questAsset.questId], questAsset))
			{
				Debug.LogError("Duplicate Quest ID: " + questAsset.name + " <-> " + m_storyLineQuestDic[questAsset.questId].name);
			}
			else if (bUnlock)
			{
				Debug.LogError("Quest " + questAsset.name + " unlocked by " + parentQuestAsset.name + " already processed: from " + (questAsset.sourceQuest == null ? "null" : questAsset.sourceQuest.name) + " (" + questAsset.source + ")");
			}
			else
			{
				Debug.LogError("SubQuest " + questAsset.name + " of multi-quest " + parentQuestAsset.name + " already processed: from " + (questAsset.sourceQuest == null ? "null" : questAsset.sourceQuest.name) + " (" + questAsset.source + ")");
			}
			return false;
		}
		questQueue.Enqueue(questAsset);
		return true;
	}
	/// <summary>
	/// Breadth-first walk from each story tree's start quest and each event quest. It stamps every
	/// reached asset with its debug source, its parent and its tree's root (startQuest), and
	/// indexes it by questId. Later code groups the quests of one event by startQuest.questId, so
	/// these stamps must be in place before quests are loaded or unlocked.
	/// </summary>
	private void MakeStoryLineQuest()
	{
		if (questManagerAsset == null)
		{
			return;
		}

		m_storyLineQuestDic = new Dictionary<string, SimpleQuestAsset>();
		var questQueue = new Queue<SimpleQuestAsset>();

		foreach (var questTreeRoot in questManagerAsset.storyQuests)
		{
			if (questTreeRoot.startQuest == null)
			{
				Debug.LogError("Null quest in start triggers");
				continue;
			}
			questTreeRoot.startQuest.source = DbgSourceEnum.trigger;
			questTreeRoot.startQuest.sourceQuest = null;
			// A root is its own startQuest, which lets descendants inherit it.
			questTreeRoot.startQuest.startQuest = questTreeRoot.startQuest;

			EnqueueQuest(questQueue, questTreeRoot.startQuest, null, false);
		}

		foreach (var questTreeRoot in questManagerAsset.eventQuests)
		{
			questTreeRoot.source = DbgSourceEnum._event;
			questTreeRoot.sourceQuest = null;
			// Event quests are roots as well, so StartEvent and the event-vehicle calls can use
			// their own id as the tree id.
			questTreeRoot.startQuest = questTreeRoot;

			EnqueueQuest(questQueue, questTreeRoot, null, false);
		}

		while (questQueue.Count > 0)
		{
			var rootQuestAsset = questQueue.Dequeue();

			if (rootQuestAsset == null)
			{
				continue;
			}

			// Indexed on dequeue, so EnqueueQuest's duplicate check sees only quests already
			// processed.
			m_storyLineQuestDic[rootQuestAsset.questId] = rootQuestAsset;
			foreach (SimpleQuestAsset unlockQuestAsset in rootQuestAsset.unlockQuests)
			{
				if (unlockQuestAsset != null)
				{
					// Stamps only the first time, so a quest reachable from two parents keeps the
					// source and root of whichever parent is processed first.
					if (unlockQuestAsset.sourceQuest == null) // multi-quest sub-quests are unlock quests too
					{
						unlockQuestAsset.source = DbgSourceEnum.unlock;
						unlockQuestAsset.sourceQuest = rootQuestAsset;
						unlockQuestAsset.startQuest = rootQuestAsset.startQuest;
					}
				}
				EnqueueQuest(questQueue, unlockQuestAsset, rootQuestAsset, true);
			}
			// Sub-quests of a multi-quest are walked as well, so they get dictionary entries and
			// root stamps.
			var multiQuestAsset = rootQuestAsset as MultiQuestAsset;
			if (multiQuestAsset != null)
			{
				foreach (var subQuestAsset in multiQuestAsset.subQuests)
				{
					if (subQuestAsset != null)
					{
						if (subQuestAsset.sourceQuest == null) // multi-quest sub-quests are unlock quests too
						{
							subQuestAsset.source = DbgSourceEnum.subquest;
							subQuestAsset.sourceQuest = multiQuestAsset;
							subQuestAsset.startQuest = multiQuestAsset.startQuest;
						}
					}
					EnqueueQuest(questQueue, subQuestAsset, multiQuestAsset, false);
				}
			}
		}
	}

    /// <summary>
    /// Rebuilds all quest state for the loaded map. The order matters: the lists are cleared, then
    /// the dictionary is built because loading needs it, then quests are seeded or loaded, then
    /// side quests are generated and guests synced. Setting enabled last starts Update.
    /// </summary>
    public void OnLoadMap()
    {
        m_storyLineQuestsNotStarted.Clear();
        m_storyLineQuests.Clear();
        m_achievements.Clear();
        m_sideQuests.Clear();
		MakeStoryLineQuest();
        if (IsNewGame())
        {
            InitStartUpQuests();
        }
        else
        {
            LoadActiveQuests();
        }
        UpdateSpecialGuestList(true);
        enabled = true;
    }

    public bool CanExecuteGotAction(QuestAsset asset)
    {
		// The quest's goToAction is checked and run by the shared GoToActions instance.
		return questActions.CanExecute(asset.goToAction);
	}

    public void StartGoToAction(QuestAsset asset)
    {
        // Runs the action as a coroutine on this component, so it stops if the component's
        // GameObject is destroyed.
        StartCoroutine(questActions.ExecuteAction(asset.goToAction));
    }

    private void InitStartUpQuests()
    {
        InitStoryLineQuests();
		InitAchievements();
    }

    /// <summary>
    /// Appends the inserts for one quest and returns the extended script; the caller runs it. With
    /// forceLockedUntilLevel 10 at player level 8, the quest waits in the not-started list with an
    /// unlocked row. Otherwise it becomes active and new, gets a started row and fires the
    /// analytics event. Multi-quests recurse so each sub-quest gets its own row with the same
    /// endTime.
    /// </summary>
    private string UnlockQuest(SimpleQuestAsset quest, string queryScript, double endTime)
    {
        // this happens a lot
        if (quest.forceLockedUntilLevel > GameplayManager.Instance.player.CurrentLevel)
        {
            m_storyLineQuestsNotStarted.Add(new StoryQuestData(quest, endTime));
			queryScript += QuestsInsertHelper.ConstructInsertQuery(quest.questId, (int)QuestType.storyQuest, (int)QuestStatus.unlocked, LevelManager.Instance.CurrentMapId, endTime);
		}
        else
		{
			if (NWPDDNA.Instance)
			{
				NWPDDNA.Instance.SendMainQuestAvailableEvent(quest);
			}
			m_storyLineQuests.Add(new StoryQuestData(quest, endTime));
			m_newQuests.Add(new DbQuestData(quest.questId, endTime));
			queryScript += QuestsInsertHelper.ConstructInsertQuery(quest.questId, (int)QuestType.storyQuest, (int)QuestStatus.started, LevelManager.Instance.CurrentMapId, endTime);
		}

		var multiQuestAsset = quest as MultiQuestAsset;
		if (multiQuestAsset != null)
		{
			foreach (var subQuest in multiQuestAsset.subQuests)
			{
				queryScript = UnlockQuest(subQuest, queryScript, endTime);
			}
		}

		if (quest.category == QuestCategoryEnum.character)
		{
			// Refreshes the hero's plate now that the hero may have a character quest.
			UpdateHeroPlate(quest.heroId.Value);
		}

		return queryScript;
    }

    /// <summary>
    /// Unlocks story trees whose trigger is this hero. Stats and analytics are sent even when no
    /// quest asset is set. The script starts with one playerStart Event insert followed by the
    /// quest inserts, and it is only run when at least one tree matched, so no lone event row is
    /// written.
    /// </summary>
    public void OnUnlockHero(HeroActor hero)
    {
		if (NWPDDNA.Instance)
		{
			NWPDDNA.Instance.SendUnlockHeroEvent(hero.heroAsset);
		}
		Statistics.OnEventHeroUnlock(hero.heroAsset);

		if (questManagerAsset == null)
		{
			return;
		}

		int nToUnlock = 0;

		var strInsertQuery = EventInsertHelper.ConstructInsertQuery((int)Statistics.EventOpType.playerStart, LevelManager.Instance.CurrentMapId, TimeManager.UtcTime);
		foreach (var questTreeRoot in questManagerAsset.storyQuests)
		{
			if (questTreeRoot.questTrigger.triggerMode == QuestTrigger.TriggerMode.character &&
				questTreeRoot.questTrigger.id == hero.id.Value)
			{
				nToUnlock++;
				// -1 marks a quest without a deadline; a positive eventDuration sets now +
				// duration, so UtcTime 1000 with duration 3600 gives 4600.
				double endTime = -1;
				if (questTreeRoot.startQuest.eventDuration > 0)
				{
					endTime = TimeManager.UtcTime + questTreeRoot.startQuest.eventDuration;
				}
				strInsertQuery = UnlockQuest(questTreeRoot.startQuest, strInsertQuery, endTime);
			}
		}

        if (nToUnlock <= 0)
        {
            return;
        }
		var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			database.ExecuteScript(strInsertQuery);
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 
    }

    // this is really inefficient but is called at most once a frame....
    public void CheckSideQuests()
    {
        foreach(var t in specialGuestList)
        {
            var data = GetActiveSideQuest(t.procQuestDataIdx);
            if (data == null)
            {
                return;
            }
            if (CheckSideQuest(data))
            {
                t.plate.SetIcon(questManagerAsset.proceduralQuestsData.spriteReady);
            }
            else
            {
                t.plate.SetIcon(questManagerAsset.proceduralQuestsData.sprite);
            }
        }
    }
    

    /// <summary>
    /// A quest is ready only if storage holds every required amount and has room for every reward;
    /// null counts as not ready.
    /// </summary>
    public bool CheckSideQuest(SideQuestData questData)
    {
        if (questData == null)
        {
            return false;
        }
        if (CanDeliver(questData) && CanCollect(questData))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Checks every required product against stored amounts; an empty requirement list passes.
    /// </summary>
    private bool CanDeliver(SideQuestData quest)
	{
        var bCanDeliver = true;
        foreach(var st in quest.requiredProducts)
        {
            if (st.amount > StorageManager.Instance.GetStoredAmount(st.product))
            {
                bCanDeliver = false;
            }
        }
		return bCanDeliver;
	}

    /// <summary>
    /// Asks storage for each reward product separately; a quest with no rewards passes.
    /// </summary>
    private bool CanCollect(SideQuestData quest)
    {
        var bCanCollect = true;
        foreach(var st in quest.rewardProducts)
        {
            if (!StorageManager.Instance.CanStoreProduct(st.product, st.amount))
            {
                bCanCollect = false;
            }
        }
        return bCanCollect;
    }

    /// <summary>
    /// Promotes level-locked quests whose lock level equals the new player level and inserts
    /// started rows for them with end time 0. They are collected first and moved afterwards because
    /// removing from a list during foreach throws.
    /// </summary>
    private void UpdateQuestsOnLevelUp()
    {
        var questInsertQuery = string.Empty;
        var unlockThisRound = new List<StoryQuestData>();
        foreach(var qd in m_storyLineQuestsNotStarted)
        {
            if (qd.questAsset.forceLockedUntilLevel == GameplayManager.Instance.player.CurrentLevel)
            {
                if (NWPDDNA.Instance)
                {
                    NWPDDNA.Instance.SendMainQuestAvailableEvent(qd.questAsset);
                }
                questInsertQuery += QuestsInsertHelper.ConstructInsertQuery(qd.questAsset.questId, (int)QuestType.storyQuest, (int)QuestStatus.started, LevelManager.Instance.CurrentMapId, 0);
                unlockThisRound.Add(qd);
            }
        }

        // NOTE: DO NOT ADD TO THE QUESTS, NEW QUESTS IS TO SEND TO PLAYER, SENDING NOW WILL LEAD TO FIREWORKS SHOWING UP BEFORE LEVEL UP BAR REACHED
        foreach(var qd in unlockThisRound)
        {
            m_storyLineQuestsNotStarted.Remove(qd);
            m_storyLineQuests.Add(qd);
        }
        if (questInsertQuery.Length > 0)
        {
            // The playerStart Event insert is prepended only when there are quest inserts to
            // write.
            questInsertQuery = EventInsertHelper.ConstructInsertQuery((int)Statistics.EventOpType.playerStart, LevelManager.Instance.CurrentMapId, TimeManager.UtcTime) +
                                       questInsertQuery;
            var database = new SqliteDatabase(Statistics.databaseFileName);
            try
            {
                database.ExecuteScript(questInsertQuery);
            }
            catch(SqliteException e)
            {
                Debug.LogError("[DB Exception]: " + e);
                database.Close();
            } 
        }
    }
    /// <summary>
    /// Promotes level-locked quests first, then unlocks trees whose level trigger equals the new
    /// level. Equality means a tree fires only on the level-up that reaches its value.
    /// </summary>
    public void OnLevelUp()
    {
		if (questManagerAsset == null)
		{
			return;
		}
        UpdateQuestsOnLevelUp();

		int nToUnlock = 0;

		var strInsertQuery = EventInsertHelper.ConstructInsertQuery((int)Statistics.EventOpType.playerStart, LevelManager.Instance.CurrentMapId, TimeManager.UtcTime);
		foreach (var questTreeRoot in questManagerAsset.storyQuests)
		{
			if (questTreeRoot.questTrigger.triggerMode == QuestTrigger.TriggerMode.level &&
				questTreeRoot.questTrigger.value == GameplayManager.Instance.player.CurrentLevel)
			{
				nToUnlock++;
				double endTime = -1;
				if (questTreeRoot.startQuest.eventDuration > 0)
				{
					endTime = TimeManager.UtcTime + questTreeRoot.startQuest.eventDuration;
				}
				strInsertQuery = UnlockQuest(questTreeRoot.startQuest, strInsertQuery, endTime);
			}
		}

		if (nToUnlock <= 0)
		{
			return;
		}

		var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			database.ExecuteScript(strInsertQuery);
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 
	}

    /// <summary>
    /// Unlocks the startUp-triggered trees of a new game. Unlike the other triggers, the script
    /// runs even when it holds only the Event insert.
    /// </summary>
    void InitStoryLineQuests()
    {
		if (questManagerAsset == null)
		{
			return;
		}
		var strInsertQuery = EventInsertHelper.ConstructInsertQuery((int)Statistics.EventOpType.playerStart, LevelManager.Instance.CurrentMapId, TimeManager.UtcTime);
		foreach (var questTreeRoot in questManagerAsset.storyQuests)
		{
			if (questTreeRoot.questTrigger.triggerMode == QuestTrigger.TriggerMode.startUp)
			{
				double endTime = -1;
				if (questTreeRoot.startQuest.eventDuration > 0)
				{
					endTime = TimeManager.UtcTime + questTreeRoot.startQuest.eventDuration;
				}
				strInsertQuery = UnlockQuest(questTreeRoot.startQuest, strInsertQuery, endTime);
			}
		}

		var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			database.ExecuteScript(strInsertQuery);
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 
    }

    /// <summary>
    /// Unlocks every follow-up of a finished quest with the given end time, so quests of an event
    /// keep the event's deadline, and writes them in one script.
    /// </summary>
    private void UnlockNextQuests(SimpleQuestAsset quest, double endTime)
    {
		var questInsertQuery = EventInsertHelper.ConstructInsertQuery((int)Statistics.EventOpType.playerStart, LevelManager.Instance.CurrentMapId, TimeManager.UtcTime);
		foreach (SimpleQuestAsset unlockQuestAsset in quest.unlockQuests)
		{
			questInsertQuery = UnlockQuest(unlockQuestAsset, questInsertQuery, endTime);
		}

		var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			database.ExecuteScript(questInsertQuery);
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 
	}

	/// <summary>
	/// Creates every achievement at level 0 and saves one row each with Params "0". The map id
	/// passed is null, which matches LoadAchievements reading achievement rows without a map
	/// filter.
	/// </summary>
	void InitAchievements()
	{
		if (questManagerAsset == null)
		{
			return;
		}

		var questInsertQuery = EventInsertHelper.ConstructInsertQuery((int)Statistics.EventOpType.start, LevelManager.Instance.CurrentMapId, TimeManager.UtcTime);
		foreach (var questData in questManagerAsset.achievements)
		{
			var achievementData = new AchievementData();
			achievementData.level = 0;
			achievementData.questData = questData;
			m_achievements.Add(achievementData);

			questInsertQuery += QuestsInsertHelper.ConstructInsertQuery(questData.achievementId, (int)QuestType.achievement, (int)QuestStatus.started, null, 0, "0");
		}

		var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			database.ExecuteScript(questInsertQuery);
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 
	}

	/// <summary>
	/// Reloads story quests, then side quests (AreSideQuestsEnabled returns true), then
	/// achievements, which schedules a status refresh.
	/// </summary>
	void LoadActiveQuests()
    {
        LoadStoryLineQuests();
        if (AreSideQuestsEnabled())
        {
            LoadSideQuests();
        }
        LoadAchievements();
    }
	/// <summary>
	/// Reads the row count and the largest EventEndTime of this story quest's rows on the current
	/// map. It returns that maximum when rows exist and -1 when there are none or the query fails.
	/// The aggregate query yields one row, so the method returns inside the loop.
	/// </summary>
	double LoadQuestEndTime(string questId)
	{
		var sqlQuery = "SELECT COUNT(*) a, MAX(EventEndTime) b FROM QUESTS where QuestType = " + (int)QuestType.storyQuest + 
													" AND MapId = '" + SqlEscape(LevelManager.Instance.CurrentMapId) + 
													"' AND QuestId = '" + SqlEscape(questId) + "';";
		var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			var tRes = database.ExecuteQuery(sqlQuery);
			foreach (DataRow row in tRes.Rows)
			{
				var nAnswers = (int)row["a"];
				var endTime = (object)row["b"];
				if (nAnswers > 0)
				{
					return (double)row["b"];
				}
				return -1;
			}
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 
		return -1;
	}

	/// <summary>
	/// Rebuilds the story lists from saved rows. Unlocked rows go to the not-started list, while
	/// started and opened rows become active. Started rows are also new because they have not been
	/// shown. Afterwards the hero plates are refreshed, and every active quest with a positive end
	/// time sets the event vehicle of its tree root.
	/// </summary>
	private void LoadStoryLineQuests()
	{
		var storyLineQuestQuery = "SELECT QuestId, OpType, EventEndTime FROM QUESTS where QuestType = " + (int)QuestType.storyQuest +
			" AND ( OpType = " + (int)QuestStatus.started + " OR OpType = " + (int)QuestStatus.opened + " OR OpType = " + (int)QuestStatus.unlocked + " )"+
			" AND MapId = '" + SqlEscape(LevelManager.Instance.CurrentMapId) + "';";
		var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			var tRes = database.ExecuteQuery(storyLineQuestQuery);
			foreach (DataRow row in tRes.Rows)
			{
				var questId = (string)row["QuestId"];
				var questStatus = (object)row["OpType"];
				var endTime = (object)row["EventEndTime"];
				// Ids not found in the tree dictionary are skipped.
				if (questId != null && !string.IsNullOrEmpty(questId) && m_storyLineQuestDic.ContainsKey(questId))
				{
					if ((int)questStatus == (int)QuestStatus.unlocked)
					{
						m_storyLineQuestsNotStarted.Add(new StoryQuestData(m_storyLineQuestDic[questId], (double)endTime));
					}
					else
					{
						m_storyLineQuests.Add(new StoryQuestData(m_storyLineQuestDic[questId], (double)endTime));
						if ((int)questStatus == (int)QuestStatus.started) // not visualized yet
						{
							m_newQuests.Add(new DbQuestData(questId, (double)endTime));
						}
					}
				}
			}
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 
        CharacterManager.Instance.UpdateHeroPlates();
		foreach (var qd in m_storyLineQuests)
		{
			if (qd.endTime > 0)
			{
				eventVehicleController.SetVehicle(qd.questAsset.startQuest.questId, false);
			}
		}
	}
    /// <summary>
    /// Reloads side quests from started, opened and cancelled rows; cancelled ones come back as
    /// discarded and keep their cooldown. Rows missing an id or Params are skipped.
    /// </summary>
    void LoadSideQuests()
    {
        var sideQuestQuery = "SELECT QuestId, Params, OpType FROM QUESTS where QuestType = " + (int)QuestType.sideQuest +
                                " AND ( OpType = " + (int)QuestStatus.started + " OR OpType = " + (int)QuestStatus.opened + " OR OpType = " + (int)QuestStatus.cancelled + " )"+
                                " AND MapId = '" + SqlEscape(LevelManager.Instance.CurrentMapId) + "';";
        var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
            m_sideQuests.Clear();
			var tRes = database.ExecuteQuery(sideQuestQuery);
			foreach (DataRow row in tRes.Rows)
			{
				var questIdVal = (object)row["QuestId"];
				var paramsVal = (object)row["Params"];
                var statusVal = (object)row["OpType"];
				if (questIdVal != null && paramsVal != null && statusVal != null)
				{
					var questId = (string)questIdVal;
					var strParams = (string)paramsVal;
					var questStatus = (QuestStatus)statusVal;
					if (!string.IsNullOrEmpty(questId) && !string.IsNullOrEmpty(strParams))
					{
	                    AddSideQuest(questId, strParams, questStatus);
					}
				}
			}
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 
    }
    /// <summary>
    /// Counts every side-quest row on this map, whatever its status; GenerateSideQuest uses the
    /// count as the next id suffix. Returns 0 on a null count or a failed query.
    /// </summary>
    int CountSideQuests()
    {
        var countQuery = "SELECT COUNT(*) Value FROM Quests where MapId = '" + SqlEscape(LevelManager.Instance.CurrentMapId) + "' AND QuestType = " + (int)QuestType.sideQuest;
        var database = new SqliteDatabase(Statistics.databaseFileName);
        try
        {
            var tRes = database.ExecuteQuery(countQuery);
            var row = tRes.Rows[0];
            var countVal = (object)row["Value"];
            if (countVal == null)
            {
                return 0;
            }
            else
            {
                return (int)countVal;
            }
        }
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 
        return 0;
    }

    /// <summary>
    /// Target number of side quests for the current player level.
    /// </summary>
    int GetSideQuestCount()
    {
        var questData = questManagerAsset.proceduralQuestsData;
        var playerLevel = GameplayManager.Instance.player.CurrentLevel;
        return questData.numberOfActiveQuests.GetNewValue(playerLevel);
    }

    /// <summary>
    /// Picks a random template allowed at the player level, instantiates it, saves a started row
    /// with its Params and returns it. Returns null when no template fits or the instance has no
    /// required products; in both cases nothing is written.
    /// </summary>
    SideQuestData GenerateSideQuest()
    {
        var playerLevel = GameplayManager.Instance.player.CurrentLevel;
        var availIndices = new List<int>();
        var questData = questManagerAsset.proceduralQuestsData;
        for(var i = 0; i < questData.templateQuestList.Count; i++)
        {
            var templateAsset = questData.templateQuestList[i];
            var minQuestLevel = templateAsset.MinPlayerLevel;
            var maxQuestLevel = templateAsset.MaxPlayerLevel;
            // MinPlayerLevel must not exceed the level. A MaxPlayerLevel below the minimum means
            // no upper limit: min 5 and max 0 accepts level 12, while min 5 and max 10 rejects it.
            if (minQuestLevel > playerLevel || (maxQuestLevel >= minQuestLevel && maxQuestLevel < playerLevel))
            {
                continue;
            }
            availIndices.Add(i);
        }
        if (availIndices.Count < 1)
        {
            // no quests available
            return null;
        }
        var randomIdx = Util.RandomRange(0, availIndices.Count);
        var questAssetIdx = availIndices[randomIdx];

        var questAsset = questData.templateQuestList[questAssetIdx];

        // create the quest
        var questInstance = new SideQuestData();
        // The suffix is the current row count, so the first side quest on a map gets _0 and the
        // next saved one _1.
        questInstance.Init(questAsset, playerLevel, CountSideQuests());
        if (questInstance.requiredProducts.Count == 0)
        {
            // we could not produce proper products, skip this quest
            return null;
        }

        var strParams = questInstance.GetParams();

        var questInsertQuery = EventInsertHelper.ConstructInsertQuery((int)Statistics.EventOpType.sideQuestStart, LevelManager.Instance.CurrentMapId, TimeManager.UtcTime);
        questInsertQuery += QuestsInsertHelper.ConstructInsertQuery(questInstance.questId, (int)QuestType.sideQuest, (int)QuestStatus.started, LevelManager.Instance.CurrentMapId, 0, strParams);
		var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			database.ExecuteScript(questInsertQuery);
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		}

        return questInstance;
    }

    /// <summary>
    /// Does nothing below the unlock level. It drops discarded quests whose cooldown has passed,
    /// from memory only, without touching their rows. Then it generates quests until the target
    /// count is reached. Discarded quests still in cooldown count against the target: with a target
    /// of 3 and three quests, one of them discarded, no quest is generated until that cooldown
    /// ends. Failed generations leave the gap for a later frame.
    /// </summary>
    public void RefreshSideQuests()
    {
		if (GameplayManager.Instance.player.CurrentLevel < questManagerAsset.proceduralQuestsData.unlockLevel)
		{
			return;
		}
		// remove out-of-time discarded quests
		var timestamp = TimeManager.UtcTime;
		// Collected first because removing from m_sideQuests inside its own foreach would throw.
		var discardedQuests = new List<SideQuestData>();
		foreach(var x in m_sideQuests)
		{
			if (x.bDiscarded && timestamp >= x.discardTime)
			{
				discardedQuests.Add(x);
			}
		}
		foreach (var x in discardedQuests)
		{
			m_sideQuests.Remove(x);
        }

        var tgtActiveQuests = GetSideQuestCount();
        var nQuestsToMake = tgtActiveQuests - m_sideQuests.Count;
        for(var i = 0; i < nQuestsToMake; i++)
        {
            var newSideQuest = GenerateSideQuest();
            if (newSideQuest != null)
            {
                currentSideQuestVisualIndex++;
                newSideQuest.visualQuestID = currentSideQuestVisualIndex;
                m_sideQuests.Add(newSideQuest);
            }
        }
    }

    /// <summary>
    /// Rebuilds a saved side quest. The template is looked up by the text before the first "_" in
    /// questId, so template ids must not contain underscores.
    /// </summary>
    private void AddSideQuest(string questId, string strParams, QuestStatus questStatus)
    {
        currentSideQuestVisualIndex++;
        var questInstance = new SideQuestData();
        questInstance.visualQuestID = currentSideQuestVisualIndex;
        var parts = questId.Split('_');
        questInstance.questId = questId;
        questInstance.questAsset = questManagerAsset.GetSideQuestAsset(parts[0]);
        // Must be set before SetParams, which picks its layout from it.
        questInstance.bDiscarded = questStatus == QuestManager.QuestStatus.cancelled;
        questInstance.SetParams(strParams);
        m_sideQuests.Add(questInstance);
    }

    /// <summary>
    /// Starts every configured achievement at level 0, then overwrites levels from saved rows
    /// matched by achievementId; rows for unknown ids are ignored. Ends by scheduling a status
    /// refresh.
    /// </summary>
    private void LoadAchievements()
    {
        foreach(var questData in questManagerAsset.achievements)
        {
            var achievementData = new AchievementData();
            achievementData.level = 0;
            achievementData.questData = questData;
            m_achievements.Add(achievementData);
        }


        var achievementQuery = "SELECT QuestId, Params FROM QUESTS where QuestType = " + (int)QuestType.achievement + ";";
        var database = new SqliteDatabase(Statistics.databaseFileName);
        try
        {
            var tRes = database.ExecuteQuery(achievementQuery);
            foreach (DataRow row in tRes.Rows)
            {
                var questId = (string)row["QuestId"];
                var level = (string)row["Params"];
                if (level != null && !string.IsNullOrEmpty(questId))
                {
                    foreach(var ach in m_achievements)
                    {
                        if (ach.questData.achievementId == questId)
                        {
                            ach.level = Util.ParseInt(level);
                            break;
                        }
                    }
                }
            }
        }
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 
        RefreshQuestStatus();
    }

    void Update()
    {
        // Counting before and after the refresh shows whether side quests were added or removed
        // this frame; a guest count that doesn't match also triggers a resync.
        var nActiveSideQuests = GetActiveSideQuestCount();
        RefreshSideQuests();

        var bShouldUpdateVisitors = nActiveSideQuests != GetActiveSideQuestCount() || nActiveSideQuests != specialGuestList.Count;
        if (bShouldUpdateVisitors)
        {
            UpdateSpecialGuestList(false);
        }
        CheckSideQuests();
        // A positive timestamp means a refresh is pending. It runs once on the first frame more
        // than questStatusDelay after the request: requested at 10 s, it runs on the first frame
        // past 11 s, then resets to -1.
        if (tsQuestStatus > 0 && tsQuestStatus + questStatusDelay < Time.time)
        {
            tsQuestStatus = -1;
            RefreshQuestStatusImpl();
        }
    }
    /// <summary>
    /// A map with no Quests rows is treated as a new game. A null count or a failed query also
    /// reports a new game.
    /// </summary>
    private bool IsNewGame()
    {
        // if there are no quests for this map save, this is a new game
		var sqlQuery = "SELECT COUNT(*) Value FROM Quests where MapId = '" + SqlEscape(LevelManager.Instance.CurrentMapId) + "';";
		var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			var tRes = database.ExecuteQuery(sqlQuery);
			var row = tRes.Rows[0];
			var countVal = (object)row["Value"];
			if (countVal == null)
			{
				return true;
			}
			return (int) countVal == 0;
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 
		return true;
    }

    bool AreSideQuestsEnabled()
    {
        return true;
    }

    /// <summary>
    /// -1 when idle; otherwise the Time.time of the latest RefreshQuestStatus request.
    /// </summary>
    float tsQuestStatus = -1;
    float questStatusDelay { get { return 1f; }}
	/// <summary>
	/// Defers the completion scan to Update. Each call restarts the one-second wait, so bursts of
	/// calls lead to a single scan.
	/// </summary>
	public void RefreshQuestStatus()
	{
		tsQuestStatus = Time.time;
	}
    /// <summary>
    /// Moves active story quests that report completion out of the new list and into the
    /// completable list, adding each id once and carrying its end time, and updates the HUD star
    /// button. Then, for each achievement below its top level, it tests the quest of its current
    /// level and lists the achievement once. Entries are only added here; they are removed by the
    /// collect paths.
    /// </summary>
    public void RefreshQuestStatusImpl()
	{
		foreach (var questData in m_storyLineQuests)
		{
			if (questData.questAsset.CheckForCompletion())
			{
				var idx = 
					m_newQuests.FindIndex(x => x.questId == questData.questAsset.questId);
				if (idx >= 0)
				{
					m_newQuests.RemoveAt(idx);
				}
				if (m_completableQuests.Find(x => x.questId == questData.questAsset.questId) == null)
				{
					m_completableQuests.Add(new DbQuestData(questData.questAsset.questId, questData.endTime));
				}
			}
		}
        if (MainGameObject.Instance != null && MainGameObject.Instance.hudObject != null)
        {
            MainGameObject.Instance.hudObject.SetQuestStarButton(m_completableQuests.Count > 0 ? true : false);
        }

		foreach (var achievement in m_achievements)
		{
            if (achievement.level >= achievement.questData.AchiLevelQuest.Count)
            {
                continue;
            }
            var questData = achievement.questData.AchiLevelQuest[achievement.level];
            if (questData.CheckForCompletion() && m_completableAchievements.Find(x => x.questId == achievement.questData.achievementId) == null)
            {
                m_completableAchievements.Add(
                    new DbQuestData(achievement.questData.achievementId, -1));
            }
		}
	}

    public void OnOpenWindow()
    {
    }

	/// <summary>
	/// These getters return the live lists, so callers that edit them change the manager's state.
	/// </summary>
	public List<DbQuestData> GetNewQuests()
	{
		return m_newQuests;
	}


	public List<DbQuestData> GetCompletableQuests()
	{
		return m_completableQuests;
	}
    public List<DbQuestData> GetAvailableAchievements()
    {
        return m_completableAchievements;
    }
	public List<StoryQuestData> GetActiveStoryQuests()
	{
		return m_storyLineQuests;
	}


	/// <summary>
	/// Counts the product through Statistics for the quest's source event and operation, on this
	/// map from startTime onward.
	/// </summary>
	int GetProductCount(ProductQuestAsset productQuestAsset, QuestAsset.ProductInfo productInfo, double startTime)
	{
		var productCount = Statistics.GetProductCount(productInfo.product.id, productQuestAsset.sourceEvent, productQuestAsset.productOperation, startTime, -1, LevelManager.Instance.CurrentMapId);
		return productCount;
	}

    int GetWorkshopOrderGivenRequirements(double startTime)
    {
		var productCount = Statistics.GetWorkshopOrderGivenRequirements(startTime, -1, LevelManager.Instance.CurrentMapId);
		return productCount;
    }

    int GetWorkshopOrdersDone(double startTime)
    {
		var productCount = Statistics.GetWorkshopOrdersDone(startTime, -1, LevelManager.Instance.CurrentMapId);
		return productCount;
    }

    int GetVehicleCount(VehicleQuestAsset productQuestAsset, QuestAsset.VehicleProductInfo productInfo, double startTime)
	{
		// Vehicles are counted through the same product query, keyed by the vehicle id as text.
		var vehicleId = productInfo.product.vehicleId.ToString();
		var productCount = Statistics.GetProductCount(vehicleId, productQuestAsset.sourceEvent, productQuestAsset.operation, startTime, -1, LevelManager.Instance.CurrentMapId);
		return productCount;
	}

	int GetHeroCount(HeroQuestAsset questAsset, QuestAsset.HeroInfo heroInfo, double startTime)
	{
		// With no hero configured, an empty hero id is passed to the count.
		var heroId = string.Empty;
		if (heroInfo != null && heroInfo.hero != null)
		{
			heroId = heroInfo.hero.id.Value;
		}
		var heroCount = Statistics.GetHeroCount(heroId, (int)questAsset.operation, startTime, -1, LevelManager.Instance.CurrentMapId);
		return heroCount;
	}

	int GetHeroTaskCount(HeroTaskQuestAsset questAsset, QuestAsset.HeroTaskInfo heroInfo, double startTime)
	{
		// Either id falls back to empty when its hero or task is not set.
		var heroId = string.Empty;
        var heroTaskId = string.Empty;
		if (heroInfo != null && heroInfo.hero != null)
		{
			heroId = heroInfo.hero.id.Value;
		}
        if (heroInfo != null && heroInfo.task != null)
        {
            heroTaskId = heroInfo.task.id;
        }
		var heroCount = Statistics.GetHeroCount(heroId, (int)questAsset.operation, startTime, -1, LevelManager.Instance.CurrentMapId, heroTaskId);
		return heroCount;
	}

    /// <summary>
    /// Returns the OpDate of the Event row linked by OpId to this quest's row on the current map,
    /// taking the first matching row whose OpType is started or later. Returns 0 when there is no
    /// row, a null date or a failed query, and the counters then count from time 0.
    /// </summary>
    double GetQuestStartTime(SimpleQuestAsset quest)
    {
        var questQuery = "SELECT Event.OpDate Value from Event INNER JOIN Quests on Event.OpId = Quests.OpId " + 
						"WHERE Quests.MapId = '" + SqlEscape(LevelManager.Instance.CurrentMapId) + "' " +
						" AND Quests.QuestId = '" + SqlEscape(quest.questId) + "' " + 
						" AND Quests.OpType >= " + (int)QuestStatus.started + "; ";
		var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			var tRes = database.ExecuteQuery(questQuery);
			if (tRes.Rows.Count < 1)
            {
                return 0;
            }
			var row = tRes.Rows[0];
			var val = (object)row["Value"];
			if (val == null)
			{
				return 0;
			}
            return (double) val;
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 
		return 0;
    }

    /// <summary>
    /// Counts by building when one is set, else by category, else by sub-category. Any exception
    /// from the building query counts as 0.
    /// </summary>
    private int GetBuildingCount(double startTime, BuildingQuestAsset.BuildingInfo buildingInfo,
					Statistics.BuildingOpType buildingEvent = Statistics.BuildingOpType.finish)
	{
		if (buildingInfo.building != null)
		{
            try
            {
			    var count = Statistics.GetBuildingCount(buildingInfo.building.id, startTime, -1, LevelManager.Instance.CurrentMapId, buildingEvent);
			    return count;
            }
            catch
            {
                return 0;
            }
		}
		if (buildingInfo.category != null)
		{
			var count = Statistics.GetBuildingCountInCategory(buildingInfo.category.id, startTime, -1, LevelManager.Instance.CurrentMapId, buildingEvent);
			return count;
		}
		{
			var count = Statistics.GetBuildingCountInSubCategory(buildingInfo.subCategory.Value, startTime, -1, LevelManager.Instance.CurrentMapId, buildingEvent);
			return count;
		}
	}

	/// <summary>
	/// Storyline-mode quests count products since their own start; other modes pass 0 and count
	/// over the whole history. Each row pairs the required amount with the current count.
	/// </summary>
	public List<ProductAmountListItemData> GetQuestStatus(ProductQuestAsset productQuestAsset)
	{
		var retList = new List<ProductAmountListItemData>();

        var startTime = 0.0;
        if ((int)productQuestAsset.mode == (int)QuestMode.storyline)
        {
            startTime = GetQuestStartTime(productQuestAsset);
        }

        foreach(var productInfo in productQuestAsset.productList)
        {
            var questItemData = new ProductAmountListItemData();
            questItemData.product = productInfo.product;
            questItemData.reqAmount = productInfo.amount.GetValue();
            questItemData.amount = GetProductCount(productQuestAsset, productInfo,  startTime);
            retList.Add(questItemData);
        }
        return retList;
		
	}

    public WorkshopQuestItemData GetQuestStatus(WorkshopQuestAsset workshopQuestAsset)
    {
        var itemData = new WorkshopQuestItemData();
        var startTime = 0.0;
        if ((int)workshopQuestAsset.mode == (int)QuestMode.storyline)
        {
            startTime = GetQuestStartTime(workshopQuestAsset);
        }
        // Only counters with a positive target are queried; the others keep the defaults of the
        // new item.
        if (workshopQuestAsset.ordersToFullfill > 0)
        {
            itemData.fullfilledOrders = GetWorkshopOrdersDone(startTime);
        }
        if (workshopQuestAsset.requirementsToGive > 0)
        {
            itemData.givenRequests = GetWorkshopOrderGivenRequirements(startTime);
        }
        return itemData;
    }

	public List<QuestMinigameItemData> GetQuestStatus(MinigameQuestAsset minigameQuestAsset)
    {
        var retList = new List<QuestMinigameItemData>();
        var startTime = 0.0;
        if ((int)minigameQuestAsset.mode == (int)QuestMode.storyline)
        {
            startTime = GetQuestStartTime(minigameQuestAsset);
        }
        foreach(var productInfo in minigameQuestAsset.eventList)
        {
            var questItemData = new QuestMinigameItemData();
            var bDone = false;
            int currentCount = 0;
            // Collect events are filtered by the stars needed; other event types pass 0 stars.
            if (productInfo.eventType == Statistics.EventOpType.minigameCollect)
            {
                currentCount = Statistics.GetMinigameCount(productInfo.minigameId.Value, startTime, -1, LevelManager.Instance.CurrentMapId, productInfo.eventType, productInfo.starsNeeded);
                
            }
            else
            {
                currentCount = Statistics.GetMinigameCount(productInfo.minigameId.Value, startTime, -1, LevelManager.Instance.CurrentMapId, productInfo.eventType, 0);
            }
            // An entry is done once the count reaches the required number.
            bDone = productInfo.count <= currentCount;
            questItemData.bDone = bDone;
            questItemData.count = currentCount;
            questItemData.total = productInfo.count;
            questItemData.image = productInfo.minigameSprite;
            retList.Add(questItemData);
        }
        return retList;
    }
    
	/// <summary>
	/// One row per building requirement, counting the quest's configured building event since the
	/// applicable start time.
	/// </summary>
	public List<QuestBuildingItemData> GetQuestStatus(BuildingQuestAsset buildingQuestAsset)
	{
		var retList = new List<QuestBuildingItemData>();
		double startTime = 0;
		if ((int)buildingQuestAsset.mode == (int)QuestMode.storyline)
		{
			startTime = GetQuestStartTime(buildingQuestAsset);
		}
		foreach(var buildingInfo in buildingQuestAsset.buildingList)
		{
			var questItemData = new QuestBuildingItemData();
			questItemData.buildingAsset = buildingInfo.building;
			questItemData.category = buildingInfo.category;
			questItemData.subCategory = buildingInfo.subCategory;
			questItemData.totalCount = buildingInfo.count;
			questItemData.currentCount = GetBuildingCount(startTime, buildingInfo, buildingQuestAsset.buildingEvent);
			questItemData.image = buildingInfo.image;
			retList.Add(questItemData);
		}
		return retList;
	}
	public List<QuestVehicleItemData> GetQuestStatus(VehicleQuestAsset vehicleQuestAsset)
	{
		var retList = new List<QuestVehicleItemData>();
        var questStartTime = 0.0;
        if ((int)vehicleQuestAsset.mode == (int)QuestMode.storyline)
        {
            questStartTime = GetQuestStartTime(vehicleQuestAsset);
        }
        foreach(var productInfo in vehicleQuestAsset.productList)
        {
            var questItemData = new QuestVehicleItemData();
            questItemData.vehicleAsset = productInfo.product;
            questItemData.totalCount = productInfo.amount.GetValue();
            questItemData.currentCount = GetVehicleCount(vehicleQuestAsset, productInfo, questStartTime);
            retList.Add(questItemData);
        }
        return retList;
	}

	public List<QuestHeroItemData> GetQuestStatus(HeroQuestAsset heroQuestAsset)
	{
		var retList = new List<QuestHeroItemData>();
        var questStartTime = 0.0;
        if ((int)heroQuestAsset.mode == (int)QuestMode.storyline)
        {
            questStartTime = GetQuestStartTime(heroQuestAsset);
        }
        foreach(var heroInfo in heroQuestAsset.heroList)
        {
            var questItemData = new QuestHeroItemData();
            questItemData.heroAsset = heroInfo.hero;
            questItemData.totalCount = heroInfo.amount.GetValue();
		    questItemData.currentCount = GetHeroCount(heroQuestAsset, heroInfo, questStartTime);
            questItemData.defaultSprite = heroQuestAsset.questImage;
            retList.Add(questItemData);
        }
        return retList;
	}

	public List<QuestHeroTaskItemData> GetQuestStatus(HeroTaskQuestAsset heroTaskQuestAsset)
	{
		var retList = new List<QuestHeroTaskItemData>();
        double questStartTime = 0;
        if ((int)heroTaskQuestAsset.mode == (int)QuestMode.storyline)
        {
            questStartTime = GetQuestStartTime(heroTaskQuestAsset);
        }
        foreach(var heroInfo in heroTaskQuestAsset.heroTasksList)
        {
            var questItemData = new QuestHeroTaskItemData();
            questItemData.heroAsset = heroInfo.hero;
            questItemData.heroTaskAsset = heroInfo.task;
            questItemData.totalCount = heroInfo.amount.GetValue();
		    questItemData.currentCount = GetHeroTaskCount(heroTaskQuestAsset, heroInfo, questStartTime);
            questItemData.defaultSprite = heroTaskQuestAsset.questImage;
            retList.Add(questItemData);
        }
        return retList;
	}

	/// <summary>
	/// True only if this story quest has a finished row on the map; a skipped row does not count as
	/// done here.
	/// </summary>
	bool IsQuestDone(SimpleQuestAsset questAsset)
	{
		var eventQuery = "SELECT COUNT(*) Value FROM Quests where MapId = '" + SqlEscape(LevelManager.Instance.CurrentMapId) + 
						"' AND QuestType = " + (int)QuestType.storyQuest + 
						" AND QuestId = '" + SqlEscape(questAsset.questId) + 
						"' AND OpType = " + (int)QuestStatus.finished;
		var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			var tRes = database.ExecuteQuery(eventQuery);
			var row = tRes.Rows[0];
			var val = (object)row["Value"];
			if (val == null)
			{
				return false;
			}
			return (int)val > 0;
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 
		return false;
	}

	/// <summary>
	/// Lists each sub-quest's title with whether its row is finished.
	/// </summary>
	public List<QuestTextItemData> GetQuestStatus(MultiQuestAsset multiQuestAsset)
	{
		var retList = new List<QuestTextItemData>();
		foreach(var subquest in multiQuestAsset.subQuests)
		{
			var x = new QuestTextItemData();
			x.text = subquest.questTitle;
			x.bDone = IsQuestDone(subquest);
			retList.Add(x);
		}
		return retList;
	}

	int GetEventCount(EventQuestAsset eventQuestAsset, EventQuestAsset.EventData eventData, double startTime)
	{
		var productCount = Statistics.GetEventsCount(eventData.eventType, startTime, -1, LevelManager.Instance.CurrentMapId);
		return productCount;
	}

	public List<QuestTextItemData> GetQuestStatus(EventQuestAsset eventQuestAsset)
	{
		var retList = new List<QuestTextItemData>();
		// The start time is read once. Each entry then uses it only if its own mode is storyline,
		// and otherwise counts from 0.
		var startTime = GetQuestStartTime(eventQuestAsset);
		foreach(var eventData in eventQuestAsset.eventList)
		{
			var x = new QuestTextItemData();
			var currentCount = GetEventCount(eventQuestAsset, eventData, (int)eventData.mode == (int)QuestMode.storyline ? startTime : 0);
			// Label such as "title: 3 / 5"; the entry is done when the count reaches the target.
			x.text = eventData.title + ": " + currentCount + " / " + eventData.count;
			x.bDone = currentCount >= eventData.count;
			x.image = eventData.eventSprite;
			retList.Add(x);
		}
		return retList;
	}


	/// <summary>
	/// Marks a shown quest as no longer new, both in memory and by moving its row from started to
	/// opened, so a reload doesn't list it as new again. Rows in other states are left untouched.
	/// </summary>
	public void OnVisualizeQuest(SimpleQuestAsset quest)
	{
		m_newQuests.RemoveAll(x => x.questId == quest.questId);	// removeall works like remove if the argument is a single 
		var updateQuery = "UPDATE Quests SET OpType = " + (int)QuestStatus.opened + 
							" where QuestId = '" + SqlEscape(quest.questId) + "' and OpType = " + (int)QuestStatus.started + ";\n";
		var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			database.ExecuteScript(updateQuery);
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 
	}

	/// <summary>
	/// Logs the rewards to Statistics, stores each one without a capacity check and sends the
	/// analytics event.
	/// </summary>
	private void CollectQuestRewards(SimpleQuestAsset quest)
	{
		Statistics.OnEventQuestFinish(null, quest.reward);

		foreach (var zrew in quest.reward)
		{
			StorageManager.Instance.StoreProduct(zrew.product, zrew.amount);
		}
		if (NWPDDNA.Instance)
		{
			NWPDDNA.Instance.SendCompleteMainQuestEvent(quest);
		}
	}
    /// <summary>
    /// Ends a discarded quest's cooldown early. Its cancelled row becomes skipped, and the speed-up
    /// cost is logged as a speedup event product, so speedUpProduct must already be set. The quest
    /// then leaves memory and RefreshSideQuests fills the freed slot right away.
    /// </summary>
    public void OnSkipSideQuest(SideQuestData sideQuestData)
    {
        var sqlQuery = EventInsertHelper.ConstructInsertQuery((int)Statistics.EventOpType.sideQuestSkip, LevelManager.Instance.CurrentMapId, TimeManager.UtcTime);
        sqlQuery += "UPDATE Quests SET OpType = " + (int)QuestStatus.skipped + " where QuestId = '" + SqlEscape(sideQuestData.questId) + "' and ( OpType = " + (int)QuestStatus.cancelled + " );\n";

        sqlQuery += EventProductInsertHelper.ConstructInsertQuery((int)Statistics.EventProductType.speedup, sideQuestData.speedUpProduct.id, sideQuestData.speedUpAmount);
		var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			database.ExecuteScript(sqlQuery);
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 

        m_sideQuests.Remove(sideQuestData);
        RefreshSideQuests();
    }

	/// <summary>
	/// Here currentSideQuestIdx is used as a position in specialGuestList. The selected guest's
	/// plate is disposed and the guest removed, the selection is cleared, and the guest list is
	/// resynced without generating quests.
	/// </summary>
	private void RemoveCurrentGuest()
	{
        if (currentSideQuestIdx >= 0 && currentSideQuestIdx < specialGuestList.Count)
        {
            specialGuestList[currentSideQuestIdx].DisposeBuildingPlate();
            specialGuestList.RemoveAt(currentSideQuestIdx);
        }
        currentSideQuestIdx = -1;
        UpdateSpecialGuestList(false);
	}
    /// <summary>
    /// Puts a side quest into cooldown: its row becomes cancelled and its Params switch to the
    /// discarded layout. The quest stays in m_sideQuests as discarded, so it keeps its slot until
    /// the cooldown passes. The database is flushed and the selected guest removed afterwards.
    /// </summary>
    public void OnDiscardSideQuest(SideQuestData sideQuestData)
    {
        if (NWPDDNA.Instance)
    	{
            NWPDDNA.Instance.SendDiscardSideQuestEvent(sideQuestData);
    	}

        var sqlQuery = EventInsertHelper.ConstructInsertQuery((int)Statistics.EventOpType.sideQuestDiscard, LevelManager.Instance.CurrentMapId, TimeManager.UtcTime);
        var waitTime = questManagerAsset.proceduralQuestsData.discardCooldown.GetNewValue();
        // Example: a discard at UtcTime 1000 with a 600-second cooldown frees the slot once the
        // time reaches 1600.
        var timestamp = TimeManager.UtcTime + waitTime;
        sideQuestData.bDiscarded = true;
        sideQuestData.discardTime = timestamp;
        sideQuestData.speedUpAmount = questManagerAsset.proceduralQuestsData.speedUpCost.amount.GetNewValue();
        sideQuestData.speedUpProduct = questManagerAsset.proceduralQuestsData.speedUpCost.product;
        // Params order matches SetParams' discarded branch, and the time is written with the
        // invariant culture. OpId points at the newest Event row, which is the discard event
        // inserted earlier in the same script.
        sqlQuery += "UPDATE Quests SET OpType = " + (int)QuestStatus.cancelled + ", Params = '" + timestamp.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + SqlEscape(sideQuestData.speedUpProduct.id) + "," + sideQuestData.speedUpAmount + "," + sideQuestData.takeawayIdx + "," + sideQuestData.visitormodelID + "', OpId = ( SELECT MAX(OpId) FROM Event ) WHERE QuestId = '" + SqlEscape(sideQuestData.questId) + "' ;\n";
		var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			database.ExecuteScript(sqlQuery);
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 

        SqliteDatabase.Flush(true);

        RemoveCurrentGuest();
    }

    /// <summary>
    /// Consumes the required products, stores the rewards and logs both as event products. The row
    /// moves from started or opened to finished, linked to the new completion event. No
    /// availability check happens here; CheckSideQuest is the test that covers both directions.
    /// Always returns true.
    /// </summary>
    public bool OnCollectSideQuest(SideQuestData sideQuestData, bool alternate)
    {
        var sqlQuery = EventInsertHelper.ConstructInsertQuery((int)Statistics.EventOpType.sideQuestComplete, LevelManager.Instance.CurrentMapId, TimeManager.UtcTime);
        sqlQuery += "UPDATE Quests SET OpType = " + (int)QuestStatus.finished + ", OpId = ( SELECT MAX(OpId) FROM Event ) WHERE QuestId = '" + SqlEscape(sideQuestData.questId) + "' and ( OpType = " + (int)QuestStatus.started + " OR OpType = " + (int)QuestStatus.opened + " );\n";
        foreach(var st in sideQuestData.requiredProducts)
        {
            sqlQuery += EventProductInsertHelper.ConstructInsertQuery((int)Statistics.EventProductType.sideQuestDone, st.product.id, st.amount);
            StorageManager.Instance.ConsumeProduct(st.product, st.amount);
        }
        foreach(var st in sideQuestData.rewardProducts)
        {
            sqlQuery += EventProductInsertHelper.ConstructInsertQuery((int)Statistics.EventProductType.sideQuestReward, st.product.id, st.amount);
            StorageManager.Instance.StoreProduct(st.product, st.amount);
        }

        if (NWPDDNA.Instance != null)
    	{
            NWPDDNA.Instance.SendCompleteSideQuestEvent(sideQuestData, alternate);
    	}

		var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			database.ExecuteScript(sqlQuery);
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 

        m_sideQuests.Remove(sideQuestData);
        RemoveCurrentGuest();

        return true;
    }

    /// <summary>
    /// Moves a story quest's row from started or opened to the given status and removes the quest
    /// from the active and completable lists. Then it unlocks its follow-ups, refreshes the hero
    /// plate and closes the event once no quest of the tree stays active.
    /// </summary>
    private void DoFinishQuest(SimpleQuestAsset quest, QuestStatus questStatus)
	{
		// Read while the quest is still in m_storyLineQuests, so the tree's in-memory end time is
		// found before the lists are pruned; otherwise it falls back to the database.
		var endTime = GetEndTimestamp(quest.startQuest.questId);
        var sqlQuery = "UPDATE Quests SET OpType = " + (int)questStatus + ", OpId = (SELECT MAX(OpId) FROM Event) where QuestId = '" + SqlEscape(quest.questId) + "' and ( OpType = " + (int)QuestStatus.started + " OR OpType = " + (int)QuestStatus.opened + " );\n";

		var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			database.ExecuteScript(sqlQuery);
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 

		var idx = m_completableQuests.FindIndex( x => x.questId == quest.questId);
		// A skipped quest need not be completable; it keeps the end time its event had.
		var dbdata = idx >= 0 ? m_completableQuests[idx] : new DbQuestData(quest.questId, endTime);
		m_completableQuests.RemoveAll( x => x.questId == quest.questId);
		// obsoleted quests will be handled some other day
		m_storyLineQuests.RemoveAll( x => x.questAsset.questId == quest.questId);

		// Follow-up quests inherit the end time stored when the quest became completable, or,
		// skipped, the one of its event.
		UnlockNextQuests(quest, dbdata.endTime);

		if (quest.category == QuestCategoryEnum.character)
		{
			UpdateHeroPlate(quest.heroId.Value);
		}

		// A positive end time before and no quest of this event still running after means the
		// event is closed (its stored end time stays, so the end time read now is never negative).
		if (endTime > 0 && IsEventCompleted(quest.startQuest.questId)) // event ended
		{
			eventVehicleController.OnCompleteEvent(quest.startQuest.questId);
		}
	}

	/// <summary>
	/// The status scan runs immediately rather than after the usual delay, so the completable list
	/// and star button update at once.
	/// </summary>
	public void OnCollectQuest(SimpleQuestAsset quest)
	{
		CollectQuestRewards(quest);
		DoFinishQuest(quest, QuestStatus.finished);
		RefreshQuestStatusImpl();
	}

	public void OnSkipQuest(SimpleQuestAsset quest)
	{
		// Rewards are granted on a skip too; the skip cost is logged, deducted from storage, and
		// the quest is then finished as skipped.
		CollectQuestRewards(quest);

	    var zGem = quest.skipCost;
        var sqlQuery = EventProductInsertHelper.ConstructInsertQuery((int)Statistics.EventProductType.sideQuestDone, zGem.product.id, zGem.amount);
		var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			database.ExecuteScript(sqlQuery);
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 
        StorageManager.Instance.DeductCost(zGem);

		DoFinishQuest(quest, QuestStatus.skipped);
	}

	/// <summary>
	/// Rewards the quest of the achievement's current level, advances the level and saves it in
	/// Params. It drops the completable entry, and the delayed scan adds it again if the next level
	/// is already complete. The level must be below the AchiLevelQuest count.
	/// </summary>
	public void OnCollectAchievement(AchievementData achievementData)
	{
		var quest = achievementData.questData.AchiLevelQuest[achievementData.level];
		CollectQuestRewards(quest);
        achievementData.level++;
        var updateQuery = "UPDATE Quests SET Params = '" + achievementData.level + "' where QuestId = '" + SqlEscape(achievementData.questData.achievementId) + "';\n";

		var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			database.ExecuteScript(updateQuery);
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 


        m_completableAchievements.RemoveAll(x => x.questId == achievementData.questData.achievementId);
		RefreshQuestStatus();
	}

    /// <summary>
    /// Counts non-discarded side quests, but reports 0 below the unlock level even if quests remain
    /// in the list.
    /// </summary>
    public int GetActiveSideQuestCount()
    {
		if (GameplayManager.Instance.player.CurrentLevel < questManagerAsset.proceduralQuestsData.unlockLevel)
		{
			return 0;
		}
        var ct = 0;
        foreach(var x in m_sideQuests)
        {
            if (!x.bDiscarded)
            {
                ct++;
            }
        }
        return ct;
    }
    /// <summary>
    /// The index counts only non-discarded quests: in [A, B discarded, C], index 1 returns C. An
    /// out-of-range or negative index returns null.
    /// </summary>
    public SideQuestData GetActiveSideQuest(int idx)
    {
        var ct = 0;
        foreach(var x in m_sideQuests)
        {
            if (!x.bDiscarded)
            {
                if (ct == idx)
                {
                    return x;
                }
                ct++;
                continue;
            }
        }
        return null;
    }
	/// <summary>
	/// Optionally regenerates side quests first, then has CharacterManager size the guest list to
	/// the active count.
	/// </summary>
	public void UpdateSpecialGuestList(bool bRefresh)
	{
		if (bRefresh)
		{
			RefreshSideQuests();
		}
		CharacterManager.Instance.UpdateSpecialGuestList(specialGuestList, GetActiveSideQuestCount());
	}

    public SideQuestData GetCurrentSideQuest()
    {
        // Returns null while no quest is selected (-1).
        return GetActiveSideQuest(currentSideQuestIdx);
    }

    /// <summary>
    /// True if any story row exists for the quest on this map, whatever its status, including
    /// unlocked.
    /// </summary>
    public bool QuestHasStarted(SimpleQuestAsset quest)
    {
		var questQuery = "SELECT COUNT(*) Value FROM Quests where MapId = '" + SqlEscape(LevelManager.Instance.CurrentMapId) + 
						"' AND QuestType = " + (int)QuestType.storyQuest + 
						" AND QuestId = '" + SqlEscape(quest.questId) + "'";
		var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			var tRes = database.ExecuteQuery(questQuery);
			var row = tRes.Rows[0];
			var val = (object)row["Value"];
			if (val == null)
			{
				return false;
			}
			return (int) val > 0;
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 
		return false;
    }

	/// <summary>
	/// Unlocks population-triggered trees whose threshold has been reached and that have no row
	/// yet. Because it uses &lt;= plus the row check, a jump from 40 to 60 still fires a threshold
	/// of 50 exactly once.
	/// </summary>
	public void OnPopulationChange(int population)
	{
		if (questManagerAsset == null)
		{
			return;
		}

		int nToUnlock = 0;

		var strInsertQuery = EventInsertHelper.ConstructInsertQuery((int)Statistics.EventOpType.playerStart, LevelManager.Instance.CurrentMapId, TimeManager.UtcTime);
		foreach (var questTreeRoot in questManagerAsset.storyQuests)
		{
			if (questTreeRoot.questTrigger.triggerMode == QuestTrigger.TriggerMode.population &&  
				questTreeRoot.questTrigger.value <= population && !QuestHasStarted(questTreeRoot.startQuest))
			{
				nToUnlock++;
				double endTime = -1;
				if (questTreeRoot.startQuest.eventDuration > 0)
				{
					endTime = TimeManager.UtcTime + questTreeRoot.startQuest.eventDuration;
				}
				strInsertQuery = UnlockQuest(questTreeRoot.startQuest, strInsertQuery, endTime);
			}
		}

		if (nToUnlock <= 0)
		{
			return;
		}

		var database = new SqliteDatabase(Statistics.databaseFileName);
		try
		{
			database.ExecuteScript(strInsertQuery);
		}
		catch(SqliteException e)
		{
			Debug.LogError("[DB Exception]: " + e);
			database.Close();
		} 
	}

	public HeroActor GetQuestActor(SimpleQuestAsset questAsset)
	{
		// The quest's heroId is assumed set; it looks the hero up by that id's Value.
		var hero = CharacterManager.Instance.GetHero(questAsset.heroId.Value);
		return hero;
	}

	public void UpdateHeroPlate(string heroId)
	{
		// The plate is shown while the hero has at least one active character quest and hidden
		// otherwise; a hero not found is ignored.
		var hero = CharacterManager.Instance.GetHero(heroId);
		if (hero != null)
		{
			hero.ShowPlate(HasHeroQuests(heroId));
		}
	}

	public bool HasHeroQuests(string heroId)
	{
		return m_storyLineQuests.Find(x => x.questAsset.category == QuestCategoryEnum.character && x.questAsset.heroId.Value == heroId) != null;
	}

	/// <summary>
	/// End time of the event tree with this root id: taken from an active quest of the tree,
	/// otherwise from the root's saved rows, and -1 when there are none.
	/// </summary>
	public double GetEndTimestamp(string startQuestId)
	{
		var quest = m_storyLineQuests.Find(x => x.questAsset.startQuest.questId == startQuestId);
		if (quest != null)
		{
			return quest.endTime;
		}

		return LoadQuestEndTime(startQuestId);
	}
	/// <summary>
	/// An event counts as completed only when no quest of its tree is active and the root's saved
	/// rows carry a positive end time.
	/// </summary>
	public bool IsEventCompleted(string startQuestId)
	{
		var quest = m_storyLineQuests.Find(x => x.questAsset.startQuest.questId == startQuestId);
		if (quest != null)
		{
			return false;
		}

		return LoadQuestEndTime(startQuestId) > 0;
	}

	public void StartEvent(SimpleQuestAsset questAsset)
	{
		// multiple time events are possible
		if (GetEndTimestamp(questAsset.questId) < 0)
		{
			var strInsertQuery = EventInsertHelper.ConstructInsertQuery((int)Statistics.EventOpType.playerStart, LevelManager.Instance.CurrentMapId, TimeManager.UtcTime);
			// The deadline is now plus the quest's eventDuration, and the whole tree inherits it
			// through UnlockNextQuests.
			strInsertQuery = UnlockQuest(questAsset, strInsertQuery, TimeManager.UtcTime + questAsset.eventDuration);

			var database = new SqliteDatabase(Statistics.databaseFileName);
			try
			{
				database.ExecuteScript(strInsertQuery);
			}
			catch(SqliteException e)
			{
				Debug.LogError("[DB Exception]: " + e);
				database.Close();
			} 

			eventVehicleController.SetVehicle(questAsset.startQuest.questId, true);
		}
	}

	/// <summary>
	/// An unknown id gives -1, which is clamped to 0; the result ranges from 0 to the event count.
	/// </summary>
	public int GetEventIndex(string questId)
	{
		var idx = questManagerAsset.eventQuests.FindIndex(x => x.questId == questId);
		return Mathf.Clamp(idx, 0, questManagerAsset.eventQuests.Count);
	}

    /// <summary>
    /// Moves the selection to the guest `direction` steps from the one holding the current quest
    /// and wraps once. With 3 guests, +1 from position 2 lands on 0 and -1 from 0 lands on 2. If no
    /// guest holds the current quest, position 0 is chosen without applying the step.
    /// </summary>
    public void SetNewProceduralQuestSelected(int direction)
    {
        var curActiveIdx = 0;
        for(var i = 0; i < specialGuestList.Count; i++)
        {
            if (specialGuestList[i].procQuestDataIdx == currentSideQuestIdx)
            {
                curActiveIdx = i + direction;
            }
        }
        if (curActiveIdx > specialGuestList.Count - 1)
        {
            curActiveIdx -= specialGuestList.Count;
        }
        else if (curActiveIdx < 0)
        {
            curActiveIdx = specialGuestList.Count + curActiveIdx;
        }
        currentSideQuestIdx = specialGuestList[curActiveIdx].procQuestDataIdx;
    }
    /// <summary>
    /// Returns the guest showing the selected side quest, or null if none does.
    /// </summary>
    public TestActor GetCurrentVisitorWithQuest()
    {
        for(var i = 0; i < specialGuestList.Count; i++)
        {
            if (specialGuestList[i].procQuestDataIdx == currentSideQuestIdx)
            {
                return specialGuestList[i];
            }
        }
        return null;
    }
}
