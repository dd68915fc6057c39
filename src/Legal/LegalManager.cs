/*
 * Drives the legal-agreement screen: it shows either a logo or a legal panel, fills the EULA texts
 * from legalHandler.tempHelper one agreement at a time, and once the player steps past the last
 * one asks legalHandler to complete the agreement. When confirmation arrives through
 * OnGetConfirmation, it queues an analytics event, sets the accepted flag, writes the helper to
 * the EULA file and loads the main scene. The static Instance is set in Awake, so it stays null
 * until this component has awoken. Links open either in the embedded web view or through
 * Application.OpenURL, depending on useEmbeddedWebView.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Legal
{
    /// <summary>
    /// Awake and Start also run in the editor, which is why Start loads data only when
    /// Application.isPlaying is true.
    /// </summary>
    [ExecuteInEditMode]
    public class LegalManager : MonoBehaviour
    {
        private static LegalManager ms_instance = null;
        public static LegalManager Instance
        {
            get
            {
                return ms_instance;
            }
        }

        public float splashScreenDuration = 2.0f;

        public Object mainGameScene;
        public string mainGameSceneName;

        public RectTransform legalPanel;
        public RectTransform logoPanel;
        public RectTransform loadingPanel;

        public Scrollbar eulaScrollbar;
        public Text eulaText;
        public Text checkText;
        public HyperText agreeText;

        public List<Text> playTextList;
        public List<Button> playButtonList;

        public Text httpDebugText;

        public GameObject errorPanel;
        public Text errorText;

        public WebView.WebViewControl webViewControl;
        public bool useEmbeddedWebView = false;
        public bool useWebView { get { return useEmbeddedWebView; } set { useEmbeddedWebView = value; } }
        /// <summary>
        /// Write-only: assigning a URL navigates to it at once.
        /// </summary>
        public string targetUrl { set { OnNavigate(value); } }

        public ToggleHelper toggleHelper;
        public Toggle httpDebugToggle;
        public ScrollRect httpDebugScrollView;

        [TextArea]
        public string debugText;

        [Header("Debug")]
        public bool startDebugMode = true;
        public bool debugEncode = false;
        public bool debugDecode = false;
        public bool debugReset = false;
        public bool debugLoadLocal = false;

        /// <summary>
        /// Index of the agreement being shown; -1 means none yet, and SetData and OnPlay keep it in
        /// step with the displayed texts.
        /// </summary>
        private int crtData = -1;

        public LegalHandler legalHandler;
        public GameObject mainGameObjectPrefab;

        void Awake()
        {
            ms_instance = this;
        }

        /// <summary>
        /// Debug mode shows the legal panel and the HTTP log instead of the logo panel; turning it
        /// off does the reverse.
        /// </summary>
        void SetDebugMode(bool bEnable)
        {
            legalPanel.gameObject.SetActive(bEnable);
            logoPanel.gameObject.SetActive(!bEnable);

            httpDebugToggle.isOn = bEnable;
            httpDebugScrollView.gameObject.SetActive(bEnable);
        }

        void Start()
        {
            SetDebugMode(startDebugMode);
            httpDebugText.text = "Http Log\n\n##########\n";

            if (Application.isPlaying)
            {
                // Load saved data and EULA data
                legalHandler.LoadSavedData();
                legalHandler.LoadEULAData();
            }
        }

        public void SaveData()
        {
            File.WriteAllText(LegalHandler.EulaFileName, legalHandler.tempHelper.SaveToString());
        }

        public void OnCompleteAgreement()
        {
            legalHandler.RequestCompleteAgreement();
        }

        public void OnGetConfirmation()
        {
            AdjustSettings.pendingEvents.Add
                (new AdjustSettings.TrackEventData(Statistics.AdjustEventType.EULAAccepted));
            NWPDDNA.eulaAccepted = true;
            SaveData();
            LoadGame();
        }

        public void OnPlay()
        {
            // With two agreements, ActivateLegalScreen shows index 0, and the first OnPlay moves
            // to 1 and shows it. The second OnPlay reaches 2, which is not below Count, so the
            // panel closes and completion is requested.
            crtData++;

            if (crtData >= legalHandler.tempHelper.collection.Count)
            {
                legalPanel.gameObject.SetActive(false);
                OnCompleteAgreement();
            }
            else
            {
                // loading up next agreement
                SetData(legalHandler.tempHelper, crtData);
            }
        }

        public void OnRetry()
        {
            legalHandler.OnRetry();
        }

        /// <summary>
        /// Out-of-range indexes are ignored, leaving the texts and crtData as they were.
        /// </summary>
        void SetData(HelperOpenBeta helper, int iData)
        {
            if (iData >= 0 && iData < helper.collection.Count)
            {
                eulaText.text = helper.collection[iData].texts.short_eula;
                checkText.text = helper.collection[iData].texts.agree;
                agreeText.text = helper.collection[iData].texts.agreement;

                foreach (Text playText in playTextList)
                    playText.text = helper.collection[iData].texts.play;

                // Resets the scrollbar to value 1 so every agreement starts at the same scroll
                // position.
                eulaScrollbar.value = 1;
                crtData = iData;
            }
        }

        public void OnNavigate(string url)
        {
            Debug.Log("Navigate: " + url);

            if (useEmbeddedWebView)
            {
                webViewControl.gameObject.SetActive(true);
                webViewControl.Navigate(url);
            }
            else
            {
                Application.OpenURL(url);
            }
        }

        public void ActivateLegalScreen()
        {
            logoPanel.gameObject.SetActive(false);
            legalPanel.gameObject.SetActive(true);
            SetData(legalHandler.tempHelper, 0);
        }

        public void LoadGame()
        {
            LoadGameImpl();
        }

        public void LoadGameImpl()
        {
            // A scene object assigned in the inspector wins over the name string; with neither
            // set, nothing loads.
            if (mainGameScene != null)
                SceneManager.LoadScene(mainGameScene.name);
            else if (!string.IsNullOrEmpty(mainGameSceneName))
                SceneManager.LoadScene(mainGameSceneName);
        }

        public void AddDebugText(string text)
        {
        }

        public void DisplayError(string errorMessage)
        {
            errorPanel.SetActive(true);
            errorText.text = errorMessage;
        }
    }
}
