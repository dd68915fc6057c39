/*
 * Shows one reward of a task, chosen by the row's index. Indices below the guaranteed count show
 * that guaranteed product and amount. Higher indices are random rewards: their product comes from
 * the hero, and their amount is shown only once the task has finished. Before that, a row shows
 * "?" for a high drop chance and "???" otherwise.
 */
using UnityEngine;

public class HeroTaskRewardListItemData :Gfx2DListItemData
{
    public TaskAsset    task;
    public HeroActor    actor;
}

public class HeroTaskRewardListItem : Gfx2DListItem
{
    public Gfx2DMesh_Sprite currencyIcon;
    public Gfx2DMesh_Text   amountText;
    public Gfx2DMesh_Sprite statusIcon;

    [System.Serializable]
    public class BkgData
    {
        public Sprite   currencyBkg;    //The image under the currency icon
        public Sprite   amountBkg;  //The back ground of the amount text
        public Sprite   statusSprite;

        [Tooltip ("Luminosity/Contrast/GrayScale")]
        public Vector3  lcgCurrency = Vector3.zero; //apply Luminosity and brightness to the bkg for currency
        public Vector3  lcgAmount = Vector3.zero;   //apply Luminosity and brightness to the bkg for amounts
    };

    public BkgData  guaranteedBkgData;
    public BkgData  medChanceBkgData;
    public BkgData  lowChanceBkgData;
    public BkgData  lostBkgData;
 
    public override void SetItem (Gfx2DListItemData itemData)
    {
        base.SetItem (itemData);
        RefreshContent ();
    }

    public override void RefreshContent ()
    {
        HeroTaskRewardListItemData  rewardData = data as HeroTaskRewardListItemData;
    
        BkgData bkgData = guaranteedBkgData;
        // For example, with 2 guaranteed rewards, indices 0 and 1 are guaranteed. Index 3 is a
        // random reward, and its drop chance is checked at random index 1.
        if (rewardData.itemIndex >= rewardData.task.guaranteedReward.Count)
        {        
            ProductAmount   rewardAmount = rewardData.actor.GetRewardAmount (rewardData.task, rewardData.itemIndex);
            currencyIcon.SetSprite(rewardAmount.product.uiSprite);
            if (rewardData.actor.GetTaskStatus(rewardData.task) == TaskStatusEnum.finished)
            {
                // After the task finishes, a random reward with an amount of zero or less shows
                // "-".
                if (rewardAmount.amount > 0)
                {
                    amountText.SetText (rewardAmount.amount.ToString());
                }else{
                    amountText.SetText ("-");
                }
            }else{
                if (rewardData.task.HasHighDropChance(rewardData.itemIndex-rewardData.task.guaranteedReward.Count))
                {
                    amountText.SetText ("?");
                }else{
                    amountText.SetText ("???");
                }
            }
        }else{
            ProductAmount   productAmount = rewardData.task.guaranteedReward[data.itemIndex];
            currencyIcon.SetSprite(productAmount.product.uiSprite);
            amountText.SetText ( productAmount.amount.ToString());
        }
        
        Rect2D.RefreshLayout (true);
    }
}
