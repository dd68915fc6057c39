using UnityEngine;

[CreateAssetMenu(fileName ="DefaultSfx", menuName ="Builder/Audio/DefaultSfx", order = 0)]
public class DefaultSfx : ScriptableObject
{
    /// <summary>
    /// Both nested classes need Serializable; without it Unity neither saves nor shows their event
    /// choices in the asset.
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
}
