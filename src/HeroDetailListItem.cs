/*
 * Provides list rows that show details of one hero, taken from the hero stored in
 * HeroDetailListItemData. Ability rows show the name and signed value of the ability at the row's
 * index. Inventory rows show an item's icon, its amount against its capacity, and a countdown to
 * the next generation. Inventory rows redraw every frame from Update so the countdown keeps
 * moving.
 */
using UnityEngine;

public class HeroDetailListItemData :Gfx2DListItemData
{
    public HeroActor    hero;
}

public class HeroAbilityListItem : Gfx2DListItem
{
    public Gfx2DMesh_Text       abilityName;
    public Gfx2DMesh_Text       abilityValue;

    HeroDetailListItemData  itemData {
        get { return data as HeroDetailListItemData; }
    }
    
    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);
        RefreshContent();
    }
    
    public override void RefreshContent()
    {
        // The row's ItemIndex indexes the hero's abilitiesList directly, so each row must sit at
        // an index the list holds.
        HeroActor.HeroAbilityData      abilityData = itemData.hero.abilitiesList  [ ItemIndex ];
        
        abilityName.SetText ( abilityData.ability.GetObject().GetDisplayName () );
        // Only positive values get a plus sign. For example, 3 shows "+3", -2 shows "-2", and 0
        // shows "0".
        abilityValue.SetText ( ( abilityData.abilityValue>0 ? "+" : string.Empty ) + abilityData.abilityValue );
    }
}

public class HeroInventoryListItem : Gfx2DListItem
{
    public Gfx2DMesh_Sprite   itemIcon;
    public Gfx2DMesh_Sprite   timeIcon;
    public Gfx2DMesh_Text     itemAmount;
    public Gfx2DMesh_Text     itemTime;
    
    HeroDetailListItemData  itemData {
        get { return data as HeroDetailListItemData; }
    }

    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);
        RefreshContent();
    }
    
    public override void RefreshContent()
    {
        Inventory.Item  item          = itemData.hero.inventory.GetItem( ItemIndex ) ; 
        
        ProductAsset    productAsset  = LevelManager.Instance.builderAsset.GetProductById(item.id) ;
        
        itemIcon.SetSprite (productAsset.uiSprite) ;
        // A capacity of zero or less prints the amount alone, such as "5", instead of "5/10".
        if (item.capacity > 0)
        {
            itemAmount.SetText (item.GetCurrentAmount ().ToString () + "/" + item.capacity);
        }else{
            itemAmount.SetText (item.GetCurrentAmount ().ToString ());
        }

        // Only items that regenerate (a positive genTime) show the clock icon and time; every
        // other item hides both.
        if (item.genTime > 0)
        {
            timeIcon.gameObject.SetActive (true);
            itemTime.gameObject.SetActive (true);
            
            // A full item shows "MAX" instead of a countdown.
            if (item.GetCurrentAmount() == item.capacity)
            {
                itemTime.SetText ("MAX");
            }else{
                //Update timestamp to match current time
                item.UpdateTimeStamp();

                // The time left is timestamp + genTime - now, rounded. For example, a timestamp of
                // 100, a genTime of 60 and a current time of 130 give 30 seconds. UpdateTimeStamp
                // runs first so the timestamp matches the current time.
                itemTime.SetText (Util.DurationToString(Mathf.RoundToInt((float)(item.timestamp + item.genTime - TimeManager.UtcTime))));
            }
        }else{
            timeIcon.gameObject.SetActive (false);
            itemTime.gameObject.SetActive (false);
        }
    }

    void Update()
    {
        RefreshContent();
    }
}
