/*
 * Describes one hero as an asset: its tasks, level XP table, universe, id, sprites, texts,
 * tutorial, inventory and analytics category data.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "HeroAsset", menuName = "Characters/HeroAsset", order = 2)]
public class HeroAsset : ScriptableObject {

    public List<TaskAsset> taskList;    
    public List<HeroLevelData> heroLevelList;
    
    public HeroUniverseAsset universe;

    public HeroIdEnum id;

    public Sprite icon;
    public Sprite iconUnavailable;
    public Sprite portraintIcon;
    public Sprite taskDoneSprite;
    public Sprite taskAvailableSprite;

    public string displayName;
    public string unlockDescritionSprite;
    public Sprite unlockBuildingSprite;
    //unique within its universe group - to be uised as building identifier

    public int databaseId;

    public TutorialItemIdEnum tutorialId;
    public TutorialAsset tutorialAsset;

    public HeroInventoryAsset inventoryAsset;

    [Header("Analytics Data")]
    public DDNAProductCategoryIdEnum ddnaProductCategory;
    public DDNAProductTypeIdEnum ddnaProductType;

    /// <summary>
    /// Unity calls this when the asset loads, so totalXp is recomputed from xp each time instead of
    /// being kept by hand.
    /// </summary>
    public void OnEnable()
    {
        CalcTotalXP();
    }

    /// <summary>
    /// Running sum: level xp 50, 70 gives totalXp 50, 120.
    /// </summary>
    void CalcTotalXP()
    {
        //total xp rewrite on change page
        int totalXp = 0;
        for (int i = 0; i < heroLevelList.Count; i++)
        {
            totalXp += heroLevelList[i].xp;
            heroLevelList[i].totalXp = totalXp;
        }
    }
}
