/*
 * Holds, in one ScriptableObject asset, the allowed strings and the fallback value for each kind
 * of dynamic enum. Every data object is a DynamicEnumData<T> subclass whose constructor stores it
 * in a static slot for its T. This lets DynamicEnum<T> fields anywhere reach their data through
 * Instance without holding a reference to this asset. The type argument serves only to keep those
 * slots apart, while values and defaultValue are plain serialized fields edited on the asset. A
 * single string is checked through GetValidString, which DynamicEnum<T> calls on assignment and on
 * its first read.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Adds a Create menu entry in the Unity editor so the asset can be made from the project view.
/// </summary>
[CreateAssetMenu(fileName = "GlobalValues", menuName = "Builder/GlobalValues", order = 0)]
public class GlobalValues : ScriptableObject
{
    //--------------------------------------------------------------------
    // A DynamicEnumData stores all "valid" values at a given moment.
    //--------------------------------------------------------------------
    [System.Serializable]
    public class DynamicEnumData<T> where T:TEnumBase
    {
        // single instance
        static DynamicEnumData<T> ms_instance;

        // all valid values defined so far
        public List<string> values; 

        // default value in case of a associated DynamicEnum register a don't found value 
        public string defaultValue;

        /// <summary>
        /// Each construction overwrites the single static slot for this T. The most recently
        /// constructed DynamicEnumData&lt;T&gt; is therefore the one every DynamicEnum&lt;T&gt;
        /// consults, and a second GlobalValues asset loaded later would take over the slot.
        /// </summary>
        public DynamicEnumData() {
            ms_instance = this;
        }

        /// <summary>
        /// Null until some instance for this T has been constructed; DynamicEnum&lt;T&gt;.GetValue
        /// waits for it to be non-null before validating a loaded value.
        /// </summary>
        public static DynamicEnumData<T> Instance {get {return ms_instance;}}
        /// <summary>
        /// Exact, case-sensitive match against values: a listed string is returned unchanged, and
        /// anything else yields defaultValue. That includes null, unless the list holds a null
        /// entry. A null values list also yields defaultValue.
        /// </summary>
        public string GetValidString(string str) {
            if (values != null) {
                int index = values.FindIndex(x => x == str);
                return index >= 0 ? str : defaultValue;
            }
            else
                return defaultValue;
        }
    }
   

    //--------------------------------------------------------------------
    // The DynamicEnums
    //--------------------------------------------------------------------
    public DED_TerrainType     terrainTypeEnumData;

    /// <summary>
    /// Each data field uses a concrete non-generic subclass, matching the wrappers in
    /// DynamicEnum.cs. Constructing it while the asset's fields are built is what fills Instance
    /// for the matching T.
    /// </summary>
    [System.Serializable]
    public class DED_TerrainType : DynamicEnumData<TEnumTypeTerrainType> {}


    public DED_Resource     resourceEnumData;

    [System.Serializable]
    public class DED_Resource : DynamicEnumData<TEnumTypeResource> {}


    public DED_Usage        usageEnumData;

    [System.Serializable]
    public class DED_Usage : DynamicEnumData<TEnumTypeUsage> {}


    public DED_MenuItemId   menuItemIdEnumData;

    [System.Serializable]
    public class DED_MenuItemId : DynamicEnumData<TEnumTypeMenuItemId> {}


    public DED_AudioEventId     audioEventIdEnumData;

    [System.Serializable]
    public class DED_AudioEventId : DynamicEnumData<TEnumTypeAudioEventId> {}

    public DED_MapId     mapIdEnumData;

    [System.Serializable]
    public class DED_MapId : DynamicEnumData<TEnumTypeMapId> {}

    public DED_BuildingState buildingStateEnumData;

    [System.Serializable]
    public class DED_BuildingState : DynamicEnumData<TEnumTypeBuildingState> {}

    public DED_PlaceholderId placeholderIdEnumData;

    [System.Serializable]
    public class DED_PlaceholderId : DynamicEnumData<TEnumTypePlaceholderId> {}

    public DED_CombatHealthBarId combatHealthBarIdEnumData;

    [System.Serializable]
    public class DED_CombatHealthBarId : DynamicEnumData<TEnumTypeCombatHealthBarId> {}

    public DED_ModalWinIconId modalWindowIconIdEnumData;

    [System.Serializable]
    public class DED_ModalWinIconId : DynamicEnumData<TEnumTypeModalWinIconId> {}

    public DED_ProgressBarId progressBarIdEnumData;

    [System.Serializable]
    public class DED_ProgressBarId : DynamicEnumData<TEnumTypeProgressBarId> {}

    public DED_TutorialItemId tutorialItemIdEnumData;

    [System.Serializable]
    public class DED_TutorialItemId : DynamicEnumData<TEnumTypeTutorialItemId> {}

    public DED_BlendSpriteId blendSpriteIdEnumData;

    [System.Serializable]
    public class DED_BlendSpriteId : DynamicEnumData<TEnumTypeBlendSpriteId> {}

    public DED_WindowId windowIdEnumData;

    [System.Serializable]
    public class DED_WindowId : DynamicEnumData<TEnumTypeWindowId> {}

    public DED_StoryId storyIdEnumData;

    [System.Serializable]
    public class DED_StoryId : DynamicEnumData<TEnumTypeStoryId> {}

    public DED_ColorId colorIdEnumData;

    [System.Serializable]
    public class DED_ColorId : DynamicEnumData<TEnumTypeColorId> {}

    public DED_CollectibleId collectibleIdEnumData;

    [System.Serializable]
    public class DED_CollectibleId : DynamicEnumData<TEnumTypeCollectibleId> {}

    public DED_MusicCategId musicCategIdEnumData;

    [System.Serializable]
    public class DED_MusicCategId : DynamicEnumData<TEnumTypeMusicCategId> {}

    public DED_ModifiableComponentId modifiableComponentIdEnumData;

    [System.Serializable]
    public class DED_ModifiableComponentId : DynamicEnumData<TEnumTypeModifiableComponentId> {}

    public DED_HeroId heroIdEnumData;

    [System.Serializable]
    public class DED_HeroId : DynamicEnumData<TEnumTypeHeroId> {}

    public DED_CharacterAnimId characterAnimIdEnumData;

    [System.Serializable]
    public class DED_CharacterAnimId : DynamicEnumData<TEnumCharacterAnimId> {}

    public DED_TutorialEventId tutorialEventEnumData;

    [System.Serializable]
    public class DED_TutorialEventId : DynamicEnumData<TEnumTutorialEventId> {}

    public DED_TutorialAssetId tutorialAssetIdEnumData;

    /// <summary>
    /// Uses TEnumAssetEventId, the same tag type as TutorialAssetIdEnum, so both share one instance
    /// slot.
    /// </summary>
    [System.Serializable]
    public class DED_TutorialAssetId : DynamicEnumData<TEnumAssetEventId> {}

    public DED_TutorialBuildingId tutorialBuildingEnumData;

    [System.Serializable]
    public class DED_TutorialBuildingId : DynamicEnumData<TEnumTutorialBuildingId> {}

    public DED_LinkId linkEnumData;

    [System.Serializable]
    public class DED_LinkId : DynamicEnumData<TEnumLinkId> {}

    public DED_RoadId roadEnumData;

    [System.Serializable]
    public class DED_RoadId : DynamicEnumData<TEnumRoadId> {}

    public DED_BuildingSubCategory buildingSubCategoryData;

    [System.Serializable]
    public class DED_BuildingSubCategory : DynamicEnumData<TEnumBuildingSubCategoryId> {}

    public DED_MinigameId minigameIdData;

    [System.Serializable]
    public class DED_MinigameId : DynamicEnumData<TEnumMinigameId> {}


    /// <summary>
    /// Header only adds a label above the following fields in the Inspector; it does not change
    /// what is serialized.
    /// </summary>
    [UnityEngine.Header("DDDNA Analytics data")]
    public DED_DDNAProductCategory ddnaProductsCategoryData;

    [System.Serializable]
    public class DED_DDNAProductCategory : DynamicEnumData<TEnumDDNAProductCategoryId>
    { }

    public DED_DDNAProductType ddnaProductsTypeData;
    [System.Serializable]
    public class DED_DDNAProductType : DynamicEnumData<TEnumDDNAProductTypeId>
    { }

    [UnityEngine.Header("Server routes ids")]
    public DED_ServerRouteId serverRouteIdData;

    /// <summary>
    /// Pairs with ServerRoutesIdEnum, which reads this data through
    /// DynamicEnumData&lt;TEnumServerRouteId&gt;.Instance.
    /// </summary>
    [System.Serializable]
    public class DED_ServerRouteId : DynamicEnumData<TEnumServerRouteId> { }
    
} // class GlobalValues
