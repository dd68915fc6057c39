/*
 * Holds the quest configuration in one asset: story quest roots with their triggers, achievement
 * level chains, event quests, procedural quest settings and daily point rewards. DayPointData
 * converts an accumulated point total into the current day and the points earned within it.
 */
using System.Collections.Generic;

using UnityEngine;


[CreateAssetMenuAttribute(fileName = "QuestManagerAsset", menuName = "Quest/QuestManagerAsset", order = 0)]
public class QuestManagerAsset : ScriptableObject
{
    [System.Serializable]
    public class QuestTreeRoot
    {
        public SimpleQuestAsset startQuest;
        public QuestTrigger questTrigger;
    }

    public List<QuestTreeRoot> storyQuests = null;

    public List<AchievementData> achievements = null;

    [System.Serializable]
    public class AchievementData
    {
        public string achievementId = null;
        public List<SimpleQuestAsset> AchiLevelQuest = null;
    }

    [System.Serializable]
    public class ProceduralQuestData
    {
        public int unlockLevel = 2;
        public Sprite sprite = null;
        public Sprite spriteReady = null;
        public BuildingHud hudPrefab = null;
        public QuestAsset.QuestValue discardCooldown = null;
        public QuestAsset.ProductInfo speedUpCost = null;
        public QuestAsset.QuestValue numberOfActiveQuests = null;
        public List<ProceduralQuestAsset> templateQuestList = null;
    }

    public ProceduralQuestData proceduralQuestsData = null;

    /// <summary>
    /// Returns the first template whose questId matches, or null if none does.
    /// </summary>
    public ProceduralQuestAsset GetSideQuestAsset(string questId)
    {
        return proceduralQuestsData.templateQuestList.Find(x => x.questId == questId);
    }

    [System.Serializable]
    public class DayData
    {
        public int dayPoints = 0;
        public List<ProductAmount> rewards = null;
    }

    [System.Serializable]
    public class DayPointData
    {
        public ProductAsset pointProduct = null;
        public List<DayData> dayDataList = null;

        /// <summary>
        /// Walks the days, subtracting each day's points until the remainder falls below a day's
        /// requirement. With dayPoints 10, 20, 30 and 25 points: day 0 fails since 25 is not below
        /// 10, leaving 15, which is below 20, so day is 1 and currentPoints is 15. At 60 points or
        /// more it returns null with day -1 and currentPoints 0.
        /// </summary>
        public DayData GetDayData(int points, out int day, out int currentPoints)
        {
            day = -1;
            currentPoints = 0;
            for (int iDay = 0; iDay < dayDataList.Count; ++iDay)
            {
                // A day needing 0 points can never match here, so it is always passed over.
                if (points < dayDataList[iDay].dayPoints)
                {
                    day = iDay;
                    currentPoints = points;
                    return dayDataList[iDay];
                }
                points -= dayDataList[iDay].dayPoints;
            }
            return null;
        }

        /// <summary>
        /// Same walk as GetDayData, returning only the remainder; 25 points with 10, 20, 30 gives
        /// 15, and a total past every day gives 0.
        /// </summary>
        public int GetCurrentDayPoints(int points)
        {
            for (int iDay = 0; iDay < dayDataList.Count; ++iDay)
            {
                if (points < dayDataList[iDay].dayPoints)
                {
                    return points;
                }
                points -= dayDataList[iDay].dayPoints;
            }
            return 0;
        }
    }

    public List<SimpleQuestAsset> eventQuests = null;

    public DayPointData dayPointData = null;
}
