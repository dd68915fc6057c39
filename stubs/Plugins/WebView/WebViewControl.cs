// Stands in for the in-app web view plug-in (WebView.WebViewControl): shows nothing, keeps the message or address it was asked to show.
using UnityEngine;

namespace WebView
{
    public class WebViewControl : MonoBehaviour
    {
        /// <summary>The address last given to Navigate (null before).</summary>
        public string url;
        /// <summary>The text shown in place of a page since the last Activate (null once a page is asked for).</summary>
        public string message;

        /// <summary>Shows the view with a message and no page.</summary>
        public void Activate(string text)
        {
            gameObject.SetActive(true);
            message = text;
        }

        /// <summary>Asks for the page at address.</summary>
        public void Navigate(string address)
        {
            url = address;
            message = null;
        }
    }
}
