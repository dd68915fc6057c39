using UnityEngine;
using DorlaBex.Utils;

namespace DorlaBex.UI
{
    /// <summary>
    /// Text-entry settings of an editable label, read when the on-screen keyboard is opened for it.
    /// A tap on the label calls OpenKeyboard; the finished text is shown on the label and handed
    /// to onFinishInput, a cancelled entry changes nothing.
    /// </summary>
    public class KeyboardControllerComponent : MonoBehaviour
    {
        /// <summary>
        /// Longest text the keyboard accepts; 0 or less means no limit.
        /// </summary>
        public int maxLength;

        public StringEvent onFinishInput;

        TouchScreenKeyboard m_keyboard;

        public void OpenKeyboard()
        {
            m_keyboard = TouchScreenKeyboard.Open(GetComponent<Gfx2DMesh_Text>().text, TouchScreenKeyboardType.Default, false, false, false, false, string.Empty, Mathf.Max(0, maxLength));
        }

        void Update()
        {
            if (m_keyboard == null || m_keyboard.status == TouchScreenKeyboard.Status.Visible)
            {
                return;
            }

            if (m_keyboard.status == TouchScreenKeyboard.Status.Done)
            {
                GetComponent<Gfx2DMesh_Text>().SetText(m_keyboard.text);
                onFinishInput.Invoke(m_keyboard.text);
            }
            m_keyboard = null;
        }
    }
}
