/*
 * Base for quests with a title, description, images, rewards, follow-up quests to unlock and an
 * optional tutorial. Subclasses override CheckForCompletion against QuestManager's status; cloning
 * also clears the follow-up quest links.
 */
using System.Collections.Generic;
using UnityEngine;

public class SimpleQuestAsset : QuestAsset
{
    public enum Mode
    {
        StartingNow,
        TotalInStorage,
        Lifetime
    }

    [Header("Simple Quest Asset")]
    public string questTitle = null;
    public string description = null;
    public Sprite sprite = null;
    [Tooltip("Default sprite for quest")]
    public Sprite questImage = null;
    public Material material = null;
    public List<ProductAmount> reward = null;

    public List<QuestAsset> unlockQuests = null;

    public TutorialAsset tutorialAsset = null;

    public double startEventTime = -1;
    public int eventDuration = -1;

    public Mode mode = Mode.StartingNow;

    public ProductAmount skipCost = null;

    /// <summary>
    /// These three fields are runtime-only: Unity neither saves them in the asset nor shows them in
    /// the Inspector.
    /// </summary>
    [System.NonSerialized]
    [HideInInspector]
    public DbgSourceEnum source;

    [System.NonSerialized]
    [HideInInspector]
    public SimpleQuestAsset sourceQuest = null;

    [System.NonSerialized]
    [HideInInspector]
    public SimpleQuestAsset startQuest = null;

    [Tooltip("If forceLockedUntilLevel is greater than users level the quest will not unlock until we reach that level.")]
    public int forceLockedUntilLevel = -1;



    /// <summary>
    /// Joins questId and questTitle with one space, so id "q1" and title "Build" give "q1 Build".
    /// </summary>
    public string AnalyticsName
    {
        get
        {
            return questId + " " + questTitle;
        }
    }
    /// <summary>
    /// The base version always returns false, so only subclasses can report completion here.
    /// </summary>
    public virtual bool CheckForCompletion()
    {
        return false;
    }

    /// <summary>
    /// Sets each unlockQuests slot to null while keeping the list's count, so the copy no longer
    /// points to follow-up quests.
    /// </summary>
    public override QuestAsset CloneWithLinkBroken()
    {
        QuestAsset ret = base.CloneWithLinkBroken();

        var c = ret as SimpleQuestAsset;

        List<QuestAsset> l = c.unlockQuests;

        for (int i = 0; i < l.Count; ++i)
        {
            l[i] = null;
        }

        return ret;
    }
}
