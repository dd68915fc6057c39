/*
 * Tracks a hero's product counts that regenerate over time. Each Item stores a committed amount
 * and a timestamp. The current amount is worked out from the time since that timestamp, one unit
 * per genTime seconds up to capacity, and a timestamp of -1 means no regeneration is running.
 * Store and AdjustRechargeTime first commit pending regeneration through UpdateTimeStamp, then
 * change the item; Store also restarts the timer when the item falls below capacity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Inventory
{
    public List<Item> prodList;

    public HeroActor hero;

    // SERIALIZED PROPERTIES

    [Serializable]
    public class Item
    {
        public string id;
        public int amount;
        /// <summary>
        /// UtcTime when the current regeneration interval began, or -1 when the item is full or not
        /// regenerating.
        /// </summary>
        public double timestamp;

        /// <summary>
        /// Capacity and genTime are not part of saved data; Init and the adjust methods set them.
        /// </summary>
        [NonSerialized]
        public int capacity;

        [NonSerialized]
        public int genTime;

        // OPERATIONS

        public int GetCurrentAmount()
        {
            // Adds the whole intervals elapsed since timestamp, capped at capacity, without
            // changing state; e.g. amount 2, capacity 5, genTime 60 and 150 s elapsed give 2 + 2 =
            // 4.
            return timestamp > 0 && genTime > 0 ? Mathf.Min(capacity, amount
                + Mathf.FloorToInt((float)(TimeManager.UtcTime - timestamp) / genTime)) : amount;
        }

        public void UpdateTimeStamp()
        {
            // Commits regenerated units and advances timestamp only by the whole intervals used,
            // so in the example above the leftover 30 s still counts toward the next unit.
            // Reaching capacity sets amount to capacity and stops the timer.
            if (timestamp > 0 && genTime > 0)
            {
                int additional = Mathf.FloorToInt((float)(TimeManager.UtcTime - timestamp) / genTime);
                if (amount + additional < capacity)
                {
                    amount += additional;
                    timestamp += additional * genTime;
                }
                else
                {
                    amount = capacity;
                    timestamp = -1;
                }
            }
        }

        public int GetSpeedUpTime()
        {
            // Seconds until full are the time for the missing units minus the time already
            // elapsed; with the same example, 3 × 60 − 150 = 30. The result never goes below 0,
            // and items that do not regenerate or are already full return 0.
            if (genTime > 0 && amount < capacity)
            {
                int speedUpTime = Mathf.RoundToInt((float)((capacity - amount) * genTime + timestamp - TimeManager.UtcTime));
                if (speedUpTime < 0)
                    speedUpTime = 0;
                return speedUpTime;
            }
            return 0;
        }

        public void FullRegen()
        {
            amount = capacity;
            timestamp = -1;
        }
    }

    // OPERATIONS

    public enum StoreModeEnum
    {
        set, add, remove
    }

    public void Init(HeroActor _hero)
    {
        hero = _hero;
        prodList = new List<Item>();
        foreach (HeroInventoryAsset.Item itemAsset in hero.inventoryAsset.itemList)
        {
            Item item = new Item();
            item.id = itemAsset.product.id;
            item.amount = itemAsset.defaultAmount;
            item.capacity = itemAsset.defaultCapacity;
            item.genTime = itemAsset.defaultGenTime;
            // A timer starts only when genTime is positive and the amount is below a positive
            // capacity or the capacity is negative.
            if (((item.capacity > 0 && item.amount < item.capacity) || item.capacity < 0) && item.genTime > 0)
                item.timestamp = TimeManager.UtcTime;
            else
                item.timestamp = -1;
            prodList.Add(item);
        }
    }

    public void Store(ProductAsset product, int amount, StoreModeEnum storeMode)
    {
        // Unknown product ids are ignored.
        int index = prodList.FindIndex(x => x.id == product.id);
        if (index >= 0)
        {
            // Pending regeneration is committed first so the change applies to the up-to-date
            // amount.
            prodList[index].UpdateTimeStamp();
            switch (storeMode)
            {
                case StoreModeEnum.add: prodList[index].amount += amount; break;
                case StoreModeEnum.set: prodList[index].amount = amount; break;
                case StoreModeEnum.remove: prodList[index].amount -= amount; break;
            }
            // Results at or above a positive capacity are capped and stop the timer; negative
            // results become 0.
            if (prodList[index].amount >= prodList[index].capacity && prodList[index].capacity > 0)
            {
                prodList[index].amount = prodList[index].capacity;
                prodList[index].timestamp = -1;
            }
            else if (prodList[index].amount < 0)
                prodList[index].amount = 0;

            // Restarts the timer when the item is below capacity and none is running, e.g. after
            // removing from a full stack.
            if (prodList[index].genTime > 0 && prodList[index].amount < prodList[index].capacity && prodList[index].timestamp < 0)
                prodList[index].timestamp = TimeManager.UtcTime;
        }
    }

    public int GetAmount(ProductAsset product)
    {
        int index = prodList.FindIndex(x => x.id == product.id);
        if (index >= 0)
            return prodList[index].GetCurrentAmount();
        return 0;
    }

    public List<Item> Save()
    {
        // Returns the live list, so later changes to items show through it.
        return prodList;
    }

    public void Load(List<Item> helperList)
    {
        // Items are used as given, keeping whatever capacity and genTime the passed objects carry.
        prodList = helperList;
    }

    public void AdjustRechargeTime(ProductAsset product, int value)
    {
        int index = prodList.FindIndex(x => x.id == product.id);
        if (index >= 0)
        {
            // Elapsed time is committed at the old rate before genTime becomes the asset default
            // minus value.
            prodList[index].UpdateTimeStamp();
            prodList[index].genTime = hero.inventoryAsset.GetItem(prodList[index].id).defaultGenTime - value;
        }
    }

    public void AdjustCapacity(ProductAsset product, int value)
    {
        int index = prodList.FindIndex(x => x.id == product.id);
        if (index >= 0)
        {
            int capacity = hero.inventoryAsset.GetItem(prodList[index].id).defaultCapacity + value;
            // Capacity only grows: a default of 10 with value 5 raises 12 to 15, but value -3,
            // giving 7, is ignored.
            if (capacity > prodList[index].capacity)
            {
                prodList[index].capacity = capacity;
            }
        }
    }

    public Item GetItem(int iItem)
    {
        // Out-of-range indexes return null instead of throwing.
        return (iItem < 0 || iItem >= prodList.Count) ? null : prodList[iItem];
    }

    public Item GetItem(string productId)
    {
        // Returns null when no item has this id.
        return prodList.Find(x => x.id == productId);
    }

    public int GetItemCount()
    {
        return prodList.Count;
    }
}
