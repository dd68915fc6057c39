/*
 * Defines a template for generated quests: a player level range, how many items to request, reward
 * multipliers, and per-product request amounts drawn from QuestValue ranges.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "NewProceduralQuestAsset", menuName = "Quest/ProceduralQuestAsset", order = 1)]
public class ProceduralQuestAsset : QuestAsset
{
    [Header("Procedural Quest Asset")]
    [Header("MinPlayerLevel must be greater or equal to min requiredLevel from itemList's products!")]
    public int minPlayerLevel = 0;
    public int maxPlayerLevel = -1; //unlimited if negative
    private int _minPlayerLevel = -1;
    public QuestValue itemNumber = null;
    public List<ProductInfo> rewardMultiplier = null;
    public List<ItemInfo> itemList = null;

    [System.Serializable]
    public class ItemInfo
    {
        public ProductAsset product = null;

        public QuestValue requestedProduct = null;
    }

    /// <summary>
    /// The first read fills _minPlayerLevel, with -1 as the not-yet-computed marker, using the
    /// smaller of minPlayerLevel and the lowest unlock level among the listed products.
    /// </summary>
    public int MinPlayerLevel { get {
            if (_minPlayerLevel == -1)
                _minPlayerLevel = Mathf.Min(minPlayerLevel, GetMinProductRequiredLevel());
            return minPlayerLevel; } }
    public int MaxPlayerLevel { get { return maxPlayerLevel; } }

    /// <summary>
    /// Starts at int.MaxValue and lowers it per qualifying product; items with unlock levels 5 and
    /// 3 give 3, and no qualifying item leaves int.MaxValue, so Mathf.Min keeps minPlayerLevel.
    /// </summary>
    int GetMinProductRequiredLevel()
    {
        int minPlayerLevel = int.MaxValue;
        foreach (var i in itemList)
        {
            // Null products are skipped, and only products for which IsUnlockedBy(Park_Level) is
            // true count.
            if (i.product != null && i.product.IsUnlockedBy(ProductUnlockCondition.UnlockCondition.Park_Level))
                minPlayerLevel = Mathf.Min(minPlayerLevel, i.product.GetUnlockCharacterLevel());
        }
        return minPlayerLevel;
    }
}
