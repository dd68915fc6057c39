/*
 * A ScriptableObject asset, created from the Builder/Audio/DefaultSfx menu, that holds audio event
 * ids picked in the Unity editor: grouped button and drag-and-drop sounds plus standalone ids.
 */
using UnityEngine;

[CreateAssetMenu(fileName ="DefaultSfx", menuName ="Builder/Audio/DefaultSfx", order = 0)]
public class DefaultSfx : ScriptableObject
{
    /// <summary>
    /// Nested groups are marked Serializable so Unity saves them inside the asset and shows them as
    /// foldouts in the Inspector.
    /// </summary>
    [System.Serializable]
    public class ButtonSfx
    {
        public AudioEventIdEnum buttonDown;
        public AudioEventIdEnum buttonUp;
        public AudioEventIdEnum buttonCancel;
    }

    [System.Serializable]
    public class DragDropSfx
    {
        public AudioEventIdEnum startDrag;
        public AudioEventIdEnum drop;
        public AudioEventIdEnum dragCancel;
    }

    public ButtonSfx buttonSfx;
    public DragDropSfx dragDropSfx;

    /// <summary>
    /// Shared event ids; most stand in for a building or product id left at the default.
    /// </summary>
    public AudioEventIdEnum buttonDown;
    public AudioEventIdEnum loadingSfxId;
    public AudioEventIdEnum collectProductId;
    public AudioEventIdEnum selectBuildingId;
    public AudioEventIdEnum startBuildingId;
    public AudioEventIdEnum stillBuildingId;
    public AudioEventIdEnum finalizeBuildingId;
    public AudioEventIdEnum debrisFinalizeId;
}
