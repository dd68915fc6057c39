/*
 * Turns the state of the Toggle on the same GameObject into one of two UnityEvents when OnToggle
 * is called.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Legal
{
    /// <summary>
    /// Helper class to use toggle with events
    /// </summary>
    public class ToggleHelper : MonoBehaviour
    {
        public UnityEvent checkEvent;
        public UnityEvent uncheckEvent;
        /// <summary>
        /// Not invoked by this class.
        /// </summary>
        public UnityEvent resetPageEvent;

        public void OnToggle()
        {
            if (GetComponent<Toggle>().isOn)
                checkEvent.Invoke();
            else
                uncheckEvent.Invoke();
        }
    }
}
