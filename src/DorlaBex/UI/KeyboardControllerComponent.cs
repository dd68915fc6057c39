using UnityEngine;

namespace DorlaBex.UI
{
    /// <summary>
    /// Text-entry settings of an editable label, read when the on-screen keyboard is opened for it.
    /// </summary>
    public class KeyboardControllerComponent : MonoBehaviour
    {
        /// <summary>
        /// Longest text the keyboard accepts; 0 or less means no limit.
        /// </summary>
        public int maxLength;
    }
}
