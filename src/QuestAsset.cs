/*
 * Base ScriptableObject for all quest assets, holding the id, category, hero and go-to actions,
 * plus the level-scaled value types the quest assets share. LevelValue grows a number linearly
 * with player level; QuestValue interpolates between two LevelValues, rounds and caps the result.
 * Cloning makes a runtime copy whose questId is the copy's object name.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestAsset : ScriptableObject
{
    [System.Serializable]
    public class LevelValue
    {
        public float incrementPerUserLevel = 0;
        public float value = 1f;
        /// <summary>
        /// Floors value plus increment times level: value 1, increment 0.5, level 5 gives 3.5,
        /// floored to 3.
        /// </summary>
        public int GetValue(int iLevel)
        {
            return Mathf.FloorToInt(value + incrementPerUserLevel * iLevel);
        }

        /// <summary>
        /// Uses the player's current level from GameplayManager, so that instance and its player
        /// must exist.
        /// </summary>
        public int GetValue()
        {
            return GetValue(GameplayManager.Instance.player.CurrentLevel);
        }

        /// <summary>
        /// Same formula without flooring, so the level 5 example returns 3.5.
        /// </summary>
        public float GetValueF(int iLevel)
        {
            return value + incrementPerUserLevel * iLevel;
        }

        public float GetValueF()
        {
            return GetValueF(GameplayManager.Instance.player.CurrentLevel);
        }
    }

    [System.Serializable]
    public class QuestValue
    {
        public enum IntRoundFunc
        {
            Use_Round,
            Use_Ceil,
            Use_Floor
        }
        public LevelValue minValue;
        public LevelValue maxValue;
        public float m_factor;
        [Tooltip("If greater than zero, it won't let generated value exceed this cap.")]
        public int cap=-1;
        public IntRoundFunc roundFunc = IntRoundFunc.Use_Round;

        /// <summary>
        /// Any roundFunc other than floor or ceil uses Mathf.RoundToInt, which sends an exact .5 to
        /// the even neighbour.
        /// </summary>
        int CallRoundFunc(float val)
        {
            int ret = 0;
            switch (roundFunc)
            {
                case IntRoundFunc.Use_Floor: ret = Mathf.FloorToInt(val); break;
                case IntRoundFunc.Use_Ceil: ret = Mathf.CeilToInt(val); break;
                default: ret = Mathf.RoundToInt(val); break;
            }
            return ret;
        }

        public int GetValue(int iLevel)
        {
            // Each bound is value plus increment times level, without LevelValue's flooring. With
            // min 2 plus 1 per level, max 10 plus 2 per level, level 3 and m_factor 0.5, the
            // bounds are 5 and 16 and the lerp 10.5, which rounds to 10, ceils to 11 and floors to
            // 10.
            int iVal = CallRoundFunc(Mathf.Lerp(minValue.value + minValue.incrementPerUserLevel * iLevel, maxValue.value + maxValue.incrementPerUserLevel * iLevel, m_factor));
            // The cap applies only when positive, so the default -1 or 0 leaves values uncapped;
            // with cap 8 the example above returns 8.
            if (cap > 0 && iVal > cap)
                iVal = cap;
            return iVal;
        }
        public int GetValue()
        {
            return GetValue(GameplayManager.Instance.player.CurrentLevel);
        }
        /// <summary>
        /// Draws a fresh factor for this call only; m_factor is left unchanged, so GetValue keeps
        /// returning the stored result.
        /// </summary>
        public int GetNewValue(int iLevel)
        {
            float newFactor = Util.RandomRange(0.0f, 1.0f);
            int iVal = CallRoundFunc(Mathf.Lerp(minValue.value + minValue.incrementPerUserLevel * iLevel, maxValue.value + maxValue.incrementPerUserLevel * iLevel, newFactor));
            if (cap > 0 && iVal > cap)
                iVal = cap;
            return iVal;
        }
        /// <summary>
        /// Returns the unrounded interpolation, though a positive cap still limits it.
        /// </summary>
        public float GetNewValueF(int iLevel)
        {
            float newFactor = Util.RandomRange(0.0f, 1.0f);
            float ret = Mathf.Lerp(minValue.value + minValue.incrementPerUserLevel * iLevel, maxValue.value + maxValue.incrementPerUserLevel * iLevel, newFactor);
            if (cap > 0 && ret > cap)
                ret = cap;
            return ret;
        }
        public float GetNewValueF()
        {
            return GetNewValueF(GameplayManager.Instance.player.CurrentLevel);
        }
        public int GetNewValue()
        {
            return GetNewValue(GameplayManager.Instance.player.CurrentLevel);
        }
        /// <summary>
        /// Stores a new random factor, so later GetValue calls give a different result for the same
        /// level.
        /// </summary>
        public void SetNewValue()
        {
            m_factor = Util.RandomRange(0.0f, 1.0f);
        }
    }

    [System.Serializable]
    public class ProductInfo
    {
        [ReadOnly]
        public int database_id;
        public ProductAsset product;
        public QuestValue amount;

        public ProductAmount GetNewValue()
        {
            return GetNewValue(GameplayManager.Instance.player.CurrentLevel);
        }

        /// <summary>
        /// Pairs this product with a freshly rolled amount for the given level; each call rolls
        /// again.
        /// </summary>
        public ProductAmount GetNewValue(int playerLevel)
        {
            ProductAmount ret = new ProductAmount();
            ret.product = product;
            ret.amount = amount.GetNewValue(playerLevel);
            return ret;
        }
    }

    [System.Serializable]
    public class VehicleProductInfo
    {
        [ReadOnly]
        public int database_id;
        public VehicleAsset product;
        public QuestValue amount;
    }

    [System.Serializable]
    public class HeroInfo
    {
        [ReadOnly]
        public int database_id;
        public HeroAsset hero;
        public QuestValue amount;
    }

    [System.Serializable]
    public class HeroTaskInfo : HeroInfo
    {
        public TaskAsset task = null;
    }


    [Header("Quest Asset")]
    public string questId = null;

    public QuestCategoryEnum category;

    public HeroIdEnum heroId;

    public List<GoToActions.ActionData> goToAction = null;

    /// <summary>
    /// Unity's Instantiate copies the asset under the source's name with "(Clone)" appended, and
    /// questId takes that name, so the copy's id differs from the source's. Subclasses extend this
    /// to clear references to other quests.
    /// </summary>
    public virtual QuestAsset CloneWithLinkBroken()
    {
        var ret = Instantiate(this) as QuestAsset;
        ret.questId = ret.name;
        return ret;
    }
}
