/*
 * Defines a product quest: a product list with amounts, the event and product operation to count,
 * and whether the products are consumed. QuestProductItemData carries current and total amounts
 * for a list row.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "NewProductQuestAsset", menuName = "Quest/ProductQuestAsset", order = 3)]
public class ProductQuestAsset : SimpleQuestAsset
{
    [Header("Product Quest Asset")]
    public List<ProductInfo> productList = null;

    public Statistics.EventOpType sourceEvent;
    public Statistics.ProductOpType productOperation;
    public bool consumeProducts;


    public override bool CheckForCompletion()
    {
        var list = QuestManager.Instance.GetQuestStatus(this);
        foreach (var info in list)
        {
            // Here the status entries compare reqAmount with amount; meeting the requested amount
            // exactly is enough.
            if (info.reqAmount > info.amount)
                return false;
        }
        return true;
    }
}
public class QuestProductItemData : Gfx2DListItemData
{
    public ProductAsset productAsset = null;
    public int currentAmount = 0;
    public int totalAmount = 0;
}
