/*
 * Gives serializable fields a string value restricted to a data-defined list, with a fallback for
 * anything unlisted. DynamicEnumBase keeps the raw string and routes Value through virtual
 * accessors. DynamicEnum<T> checks strings against DynamicEnumData<T>.Instance via GetValidString,
 * both on assignment and lazily on the first read after deserialization. Equality, hashing and
 * IsNull all work on that checked string, and the empty subclasses fix T for each id kind.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[System.Serializable]
public abstract class DynamicEnumBase
{
    /// <summary>
    /// Serialized raw string that changes only through SetValue or the first validating GetValue,
    /// so until then it can hold any text, including the initial "invalid".
    /// </summary>
    public string   m_value = "invalid";

    protected abstract void SetValue(string value);

    public virtual string GetValue() {
        return m_value;
    }

    /// <summary>
    /// Without an override the current string doubles as the default; DynamicEnum&lt;T&gt; replaces
    /// this with the data's defaultValue.
    /// </summary>
    public virtual string GetDefaultValue() {
        return m_value;
    }
    
    public abstract List<string> GetValueList();

    public override string ToString() {
        return m_value;
    }

    /// <summary>
    /// Both accessors are virtual calls, so reading Value on a DynamicEnum&lt;T&gt; can rewrite
    /// m_value as a side effect of validation.
    /// </summary>
    public string Value {
        get { return GetValue(); }
        set { SetValue(value); }
    }
};

//------------------------------------------------------------------------
[System.Serializable]
public class DynamicEnum<T> : DynamicEnumBase
    where T:TEnumBase
{
    /// <summary>
    /// Records that m_value has been checked against the data. Being private, Unity does not
    /// serialize it, so every deserialized instance starts at false and gets one lazy check.
    /// </summary>
    bool  bSet = false;
    public DynamicEnum() {
    }

    // default value of the associated enum data
    public static string DefaultValue {
        get { return GlobalValues.DynamicEnumData<T>.Instance.defaultValue; }   
    }
    
    protected override void SetValue(string value) {
        bSet = true;
        // Validates at once: with values ["Wood","Stone"] and defaultValue "Wood", assigning
        // "Iron" stores "Wood", while "Stone" is kept unchanged.
        m_value = GlobalValues.DynamicEnumData<T>.Instance.GetValidString(value);
    }

    public override string GetValue() {
        // A read before any data instance exists returns the raw string and leaves bSet false, so
        // validation is retried on the next read. After one check, the stored string is returned
        // without further lookups, even if the data list changes later.
        if (!bSet  
            && GlobalValues.DynamicEnumData<T>.Instance != null
            ) {
            bSet = true;
            m_value = GlobalValues.DynamicEnumData<T>.Instance.GetValidString(m_value);
        }
        return m_value;
    }

    // returns all valids values for the associated enum ScriptableObject data
    public override List<string> GetValueList() {
        // Returns the data's own list rather than a new one, so a caller that modifies it changes
        // the valid set for every DynamicEnum<T>.
        return GlobalValues.DynamicEnumData<T>.Instance.values;
    }

    // returns all valids values for the associated enum ScriptableObject data (= static methods)
    public static List<string> GetValueListS() {
        return GlobalValues.DynamicEnumData<T>.Instance.values;
    }

    // returns the default value for the associated enum ScriptableObject data
    public override string GetDefaultValue() {
        return GlobalValues.DynamicEnumData<T>.Instance.defaultValue;
    }


	/// <summary>
	/// Compares validated strings, so two instances holding different unlisted values both resolve
	/// to defaultValue and compare equal.
	/// </summary>
	public static bool operator ==(DynamicEnum<T> a, DynamicEnum<T> b)
	{
		// If both are null, or both are same instance, return true.
		if (System.Object.ReferenceEquals(a, b))
		{
			return true;
		}

		// If one is null, but not both, return false.
		if (((object)a == null) || ((object)b == null))
		{
			return false;
		}

		// Return true if the fields match:
		return a.Value == b.Value;
	}

	public static bool operator !=(DynamicEnum<T> a, DynamicEnum<T> b)
	{
		return !(a == b);
	}

	public override bool Equals(object obj)
	{
		var p = obj as DynamicEnum<T>;
        // Objects that are not DynamicEnum<T>, and null, are never equal. The Value reads may
        // validate either operand first.
        return p != null ? p.Value == this.Value : false;
	}

	public override int GetHashCode()
	{
		// Hashes the same validated string that equality compares, so equal instances produce
		// equal hash codes.
		string v = this.Value;
		return v != null ? v.GetHashCode() : 0;
	}

    public bool IsNull()
    {
        // True whenever the value resolves to the data's default, including when an unlisted
        // string was replaced by it.
        return Value == GetDefaultValue();
    }
};


//------------------------------------------------------------------------
// Enums below need to have an explicit declaration to be correctly serialized
[System.Serializable]
public class TerrainTypeEnum : DynamicEnum<TEnumTypeTerrainType> {}

[System.Serializable]
public class ResourceEnum : DynamicEnum<TEnumTypeResource> {}

[System.Serializable]
public class UsageEnum : DynamicEnum<TEnumTypeUsage> {}

[System.Serializable]
public class MenuItemIdEnum : DynamicEnum<TEnumTypeMenuItemId> {}

[System.Serializable]
public class AudioEventIdEnum : DynamicEnum<TEnumTypeAudioEventId> { }

[System.Serializable()]
public class MapIdEnum : DynamicEnum<TEnumTypeMapId> { }

[System.Serializable()]
public class BuildingStateEnum : DynamicEnum<TEnumTypeBuildingState> { }

[System.Serializable()]
public class PlaceholderIdEnum : DynamicEnum<TEnumTypePlaceholderId> { }

[System.Serializable()]
public class CombatHealthBarIdEnum : DynamicEnum<TEnumTypeCombatHealthBarId> { }

[System.Serializable()]
public class ModalWinIconIdEnum : DynamicEnum<TEnumTypeModalWinIconId> { }

[System.Serializable()]
public class ProgressBarIdEnum : DynamicEnum<TEnumTypeProgressBarId> { }

[System.Serializable()]
public class TutorialItemIdEnum : DynamicEnum<TEnumTypeTutorialItemId> { }

[System.Serializable()]
public class BlendSpriteIdEnum : DynamicEnum<TEnumTypeBlendSpriteId> { }

[System.Serializable()]
public class WindowIdEnum : DynamicEnum<TEnumTypeWindowId> { }

[System.Serializable()]
public class StoryIdEnum : DynamicEnum<TEnumTypeStoryId> { }

[System.Serializable()]
public class ColorIdEnum : DynamicEnum<TEnumTypeColorId> { }

[System.Serializable()]
public class CollectibleIdEnum : DynamicEnum<TEnumTypeCollectibleId> { }

[System.Serializable()]
public class MusicCategIdEnum : DynamicEnum<TEnumTypeMusicCategId> { }

[System.Serializable()]
public class ModifiableComponentIdEnum : DynamicEnum<TEnumTypeModifiableComponentId> { }

[System.Serializable()]
public class HeroIdEnum : DynamicEnum<TEnumTypeHeroId> { }

[System.Serializable()]
public class CharacterAnimIdEnum : DynamicEnum<TEnumCharacterAnimId> { }

[System.Serializable()]
public class TutorialEventIdEnum : DynamicEnum<TEnumTutorialEventId> { }

[System.Serializable()]
public class TutorialBuildingIdEnum : DynamicEnum<TEnumTutorialBuildingId> { }

[System.Serializable()]
public class TutorialAssetIdEnum : DynamicEnum<TEnumAssetEventId> { }

[System.Serializable()]
public class LinkIdEnum : DynamicEnum<TEnumLinkId> { }

[System.Serializable()]
public class RoadIdEnum : DynamicEnum<TEnumRoadId> { }

[System.Serializable]
public class BuildingSubCategoryIdEnum : DynamicEnum<TEnumBuildingSubCategoryId> { }

[System.Serializable]
public class MinigameIdEnum : DynamicEnum<TEnumMinigameId> { }

[System.Serializable]
public class ServerRoutesIdEnum : DynamicEnum<TEnumServerRouteId> { }


//------------------------------------------------------------------------
[System.Serializable()]
public class DDNAProductCategoryIdEnum : DynamicEnum<TEnumDDNAProductCategoryId>
{ }

[System.Serializable()]
public class DDNAProductTypeIdEnum : DynamicEnum<TEnumDDNAProductTypeId>
{ }
