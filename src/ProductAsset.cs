/*
 * Editor asset describing one product: identity, display data, unlock conditions, producing
 * building, behaviour, cost and reward colours. The lock queries walk unlockConditions.
 * HasBuilding checks BuildingManager's shop buildings for one in the normal state, and
 * CanBeProduce combines both checks.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

[System.Serializable]
[CreateAssetMenu(fileName = "ProductAsset", menuName = "Builder/Buildings/ProductAsset", order = 3)]
public class ProductAsset : ScriptableObject
{
	[ReadOnly]
	public int databaseId;

	public string id;

	public string displayName;

	public Sprite uiSprite;

	public bool populationCurrency;

	[Tooltip("Witch building produces this product")]
	public BuildingAsset buildingForProduction;

	[Tooltip("Product is not locked if any of the condition is fulfilled")]
	public List<ProductUnlockCondition> unlockConditions;

	public SubclassPropertyProductBehavior behavior;

	public Cost cost;

	[Header("Analytics Data")]
	public DDNAProductCategoryIdEnum ddnaProductCategory;
	public DDNAProductTypeIdEnum ddnaProductType;

	public List<ProductAmount> baseReward;
	public TutorialItemIdEnum tutorialID;


	[Header("Sfx")]
	public AudioEventIdEnum collectSfxId;

    public bool consumable = true;

	public Color rewardTextEdgeColor = Color.black;
	public Color rewardTextFillColor1= Color.white;

	public Color rewardTextFillColor2 = Color.white;

	/// <summary>
	/// NonSerialized keeps this value out of the saved asset, so it starts at 0 each time the asset
	/// loads.
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public long unlockedTime;

	public bool IsHeroProduct()
    {
		// Delegates to the behaviour object chosen in the inspector.
		return behavior.GetObject().IsHeroProduct();
    }

	/// <summary>
	/// Conditions are alternatives: the first one that reports unlocked returns false. An empty
	/// list stays locked. A currentLevel of -1 means the player's current level is used, so -1
	/// itself cannot be passed as a real level.
	/// </summary>
	public bool IsLocked(int currentLevel = -1)
    {
		bool locked = true;
		foreach (var unlockCond in unlockConditions)
        {
			locked = unlockCond.IsLocked(this, currentLevel != -1? currentLevel: GameplayManager.Instance.player.CurrentLevel);
			if (!locked)
				return false;
		}
		return locked;
    }

	/// <summary>
	/// True only when a condition unlocks the product and a producing building exists or none is
	/// needed.
	/// </summary>
	public bool CanBeProduce(int currentLevel = -1)
	{
		return (!IsLocked(currentLevel) && (HasBuilding()));
	}

	public bool HasBuilding()
	{
        // products that don't reference to any building are either default/start products or heroes products
		if (buildingForProduction == null)
			return true;

        var shopBuildings = BuildingManager.Instance.ShopBuildings;
        for (int i = 0; i < shopBuildings.Count; i++)
        {
            // Matches on the shop's base building asset, so upgraded variants of the building also
            // count, but only while in the normal state.
            if (buildingForProduction.Equals(shopBuildings[i].buildingAsset.baseBuildingAsset)
                && shopBuildings[i].currentState == BuildingManager.Instance.buildingStates.normalState.stateId.Value)
            {
                return true;
            }
        }

		return false;
	}

	/// <summary>
	/// Requires an exact level match for this shop; a condition at level 3 does not count for
	/// cook_level 4.
	/// </summary>
	public bool IsUnlockedAtCookLevel(BuildingAsset shop, int cook_level)
    {
		foreach (var unlockCond in unlockConditions)
		{
			if (unlockCond.unlockCondition == ProductUnlockCondition.UnlockCondition.Cook_Level 
				&& unlockCond.building==shop && unlockCond.level == cook_level)
			{
				return true;
			}
		}

		return false;
    }

	/// <summary>
	/// Returns the level of the first Character_Level condition, or -1 if none exists.
	/// </summary>
	public int GetUnlockCharacterLevel()
    {
		int level = -1;
		foreach (var unlockCond in unlockConditions)
		{
			if (unlockCond.unlockCondition == ProductUnlockCondition.UnlockCondition.Character_Level)
			{
				level = unlockCond.level;
				break;
			}
		}

		return level;
	}

	/// <summary>
	/// A Character_Level condition takes precedence over any cook level. With conditions
	/// [Cook_Level shop A level 3, Character_Level 5], asking for shop A returns 5. Only when no
	/// character level exists is the first Cook_Level for this shop used, else -1.
	/// </summary>
	public int GetUnlockCookLevel(BuildingAsset shop)
	{
		int level = -1;
		foreach (var unlockCond in unlockConditions)
		{
			if (unlockCond.unlockCondition == ProductUnlockCondition.UnlockCondition.Character_Level)
			{
				level = unlockCond.level;
				break;
            }
		}

		if (level==-1)
		{ 
		foreach (var unlockCond in unlockConditions)
		{
			if (unlockCond.unlockCondition == ProductUnlockCondition.UnlockCondition.Cook_Level && unlockCond.building==shop)
			{
				level = unlockCond.level;
				break;
			}
		}
		}

		return level;
	}

	/// <summary>
	/// True if any condition uses the given kind, whatever its level or building.
	/// </summary>
	public bool IsUnlockedBy(ProductUnlockCondition.UnlockCondition condition)
    {
		foreach (var unlockCond in unlockConditions)
		{
			if (unlockCond.unlockCondition == condition)
			{
				return true;
            }
		}

		return false;
	}
}
