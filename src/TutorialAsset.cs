/*
 * Defines a designer-created asset that describes one tutorial as an ordered list of pages. Each
 * page holds its text, target ids, expected input, widget layout vectors, narrator art, helper
 * prefabs and flags. The asset also lists other tutorial assets it depends on and the event id
 * tied to finishing it. It holds only serialized data and no logic.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Adds a Tutorial/TutorialAsset entry to the Unity Create asset menu.
/// </summary>
[CreateAssetMenu(fileName = "TutorialAsset", menuName = "Tutorial/TutorialAsset", order = 0)]
public class TutorialAsset : ScriptableObject
{
    /// <summary>
    /// Unity serializes enum fields by their numeric value, so these explicit numbers must stay
    /// fixed or saved pages change input type.
    /// </summary>
    public enum InputType
    {
        click = 0,
        hold = 1,
        drag = 2,
        drop = 3,
        acceptBuilding = 4,
        selectBuilding = 5,
        unselectBuilding = 6,
        down = 7,
        dropBuilding = 8,
        dropProduct = 9,
        selectGuest = 10,
        prodLongPress = 11,
        buttonPressed = 12,
        guestEntered = 13,
        guestArrived = 14,
        selectHero = 15,
        prodLongPressUp = 16,
        timerComplete = 17,
    }

    /// <summary>
    /// There are no explicit values, so inserting a member before the end shifts the stored meaning
    /// of the later ones.
    /// </summary>
    public enum SpecificDataTypeEnum
    {
        zoomFactor,
        cameraSpeedMultiplier,
    }

    [System.Serializable]
    public class CustomContentData
    {
        public Gfx2DRect customContent;
        public float textHeight;
    }

    [System.Serializable]
    public class HelperData
    {
        public Gfx2DRect helperPrefab;
        public TutorialItemIdEnum parentId;
        public int pagesToLive;
    }

    [System.Serializable]
    public class ExtraItemData
    {
        public TutorialItemIdEnum item;
        public bool isInteractive;
        public bool isHighlighted;
    }

    /// <summary>
    /// Pairs an id with one int, one float and one string slot; which slot a given id uses is left
    /// to the code that reads it.
    /// </summary>
    [System.Serializable]
    public class SpecificData
    {
        public SpecificDataTypeEnum id;
        public int intData;
        public float floatData;
        public string textData;
    }

    /// <summary>
    /// One tutorial step. The icon, label, pointer and skip-button positions each come as a
    /// relative and an absolute Vector2, and the page stores both without choosing between them.
    /// </summary>
    [System.Serializable]
    public class TutorialPage
    {
        [TextArea]
        public string text;
        public TutorialBuildingIdEnum buildingId;
        public TutorialItemIdEnum itemId;
        public TutorialItemIdEnum dropTargetId;
        public TutorialEventIdEnum onLoadEventId;
        public List<ExtraItemData> extraItems;
        public InputType inputType;
        public TutorialItemIdEnum anchorItemId;
        public Vector2 pivot;
        public Vector2 alignment;
        public Vector2 holderSize;
        public Vector2 holderAbsolutePosition;
        public Vector2 textPadding;
        public Sprite narratorIcon;
        public Vector2 iconPivot;
        public Vector2 iconSize;
        public Vector2 iconRelativePosition;
        public Vector2 iconAbsolutePosition;
        public Vector2 labelPivot;
        public Vector2 labelSize;
        public Vector2 labelRelativePosition;
        public Vector2 labelAbsolutePosition;
        public string narratorName;
        public CustomContentData customContentData;
        public List<HelperData> helperList;
        public bool narrativeOnly;
        public bool logicTrigger;
        public bool useAllItems;
        public TutorialEventIdEnum gameplayEventId;
        public Color fadeColor;
        public TutorialWidget.PointerModeEnum pointerMode;
        public Vector2 pointerRelativePosition;
        public Vector2 pointerAbsolutePosition;
        public Vector2 skipButtonRelativePosition;
        public Vector2 skipButtonAbsolutePosition;
        public bool savePoint;
        public bool skipOnResume;
        public List<SpecificData> specificData;
    }

    [System.Serializable]
    public class TutorialDependecy
    {
        public TutorialAsset TutorialAsset;
        public bool isCompleted;
    }

    public TutorialEventIdEnum nullEventId;

    public TutorialAssetIdEnum id;

    public List<TutorialPage> pageList;

    public List<TutorialDependecy> otherDependencies;

    public TutorialEventIdEnum OnFinishTutorial;
}
