/*
 * Backs the settings window. On open it shows the normal layer, sets the cheat and debug labels,
 * syncs the music, sound and notification toggles from the saved settings and shows the analytics
 * user ID. The toggle handlers mute audio tracks and save settings. The legal buttons share one
 * web view, and the privacy info link comes from a form POST whose JSON reply supplies the
 * address. Resetting progress wipes saved data and the legal files, then reloads the EULA scene,
 * while debug handlers flip flags on MainGameObject and CHEAT_ methods grant currencies, XP and
 * unlocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using DeltaDNA;
using WebView;
using Legal;

[ExecuteInEditMode()]
public class SettingsWindowContent : NWPWindowContent
{
	/// <summary>
	/// Opened by OnViewFeedback; when it is empty the web view shows an error message instead.
	/// </summary>
	public string feedbackUrl = string.Empty;

    // Refereces
    public Gfx2DRect normalLayer;
    public Gfx2DRect debugLayer;
    public GameObject debugButton;
    public Gfx2DRect aboutLayer;

    public CreditsWidget creditsWidget;

	public Gfx2DMesh_Text cheatModeText;
    public Gfx2DMesh_Text debugModeText;

    /// <summary>
    /// Scene asset whose name takes precedence over eulaSceneName in CoReload.
    /// </summary>
    public UnityEngine.Object eulaScene;
	public string eulaSceneName;

    public WebViewControl webViewPrefab;
	/// <summary>
	/// Created from webViewPrefab by the first legal or feedback button and reused after that.
	/// </summary>
	private WebViewControl webViewInstance;

	public WindowIdEnum testWindowId;

    public ToggleWidget toggleSound;
    public ToggleWidget toggleMusic;
    public ToggleWidget toggleNotifications;

    public Gfx2DMesh_Text userID;

	/// <summary>
	/// Flipped by ToggleAnimals; the first call after this window is created hides the animals.
	/// </summary>
	private bool m_bVisibleAnimals = true;

	public override void OnOpen()
	{
		base.OnOpen();
		normalLayer.gameObject.SetActive(true);
		debugLayer.gameObject.SetActive(false);
		aboutLayer.gameObject.SetActive(false);
			
         // The labels reflect state at open time; each debug toggle closes the window, so they are
         // rebuilt on the next open.
         cheatModeText.SetText("Cheat Mode " + (MainGameObject.Instance.cheatMode ? "On" : "Off"));
 		 debugModeText.SetText("Debug Mode " + (MainGameObject.Instance.IsDebugModeActive() ? "On" : "Off"));
		
         // Each toggle is synced with the saved setting, so the window opens showing the current
         // state.
         if (MainGameObject.Instance.settingsData.music)
         {
             toggleMusic.OnToggleOn();
         }
         else
             toggleMusic.OnToggleOff();
         
         if (MainGameObject.Instance.settingsData.sound)
         {
            toggleSound.OnToggleOn();
         }
         else
            toggleSound.OnToggleOff();
         
         if (MainGameObject.Instance.settingsData.notifications)
         {
             toggleNotifications.OnToggleOn();
         }
         else
             toggleNotifications.OnToggleOff();

         // The Id label is optional in the layout, hence the null check.
         if (this.userID != null)
         {
             this.userID.SetText("Id : " + DDNA.Instance.UserID);
         }
         
        debugButton.gameObject.SetActive(false);	
	}

	private LoadingScreen loadingScreen
	{
		get { return MainGameObject.Instance.loadingScreen; }
	}

	public void OnBtnClose()
	{
		WindowManager.Instance.CloseWindow();
	}

	/// <summary>
	/// Pauses 2 seconds, not 5, before finishing.
	/// </summary>
	public IEnumerator Wait5Sec()
	{
		yield return new WaitForSeconds(2f);
	}

	/// <summary>
	/// Pauses 4 seconds, not 10, before finishing.
	/// </summary>
	public IEnumerator Wait10Sec()
	{
		yield return new WaitForSeconds(4f);
	}
	
	public void EndLoadingDelegate()
	{
	}

	public IEnumerator EndLoading()
	{
		yield return null;
	}

	public bool WaitForFinishSignal()
	{
		return false;
	}

	public IEnumerator ReloadBuildingsCoroutine()
	{
		yield return null;
	}

	public void LoadBuildings()
	{
	}

	private void InitResetSequence()
	{
	}

	public void ResetProgressFadeDelegate()
	{
	}
	
	/// <summary>
	/// Flips m_bVisibleAnimals and applies the new value to every animal actor.
	/// </summary>
	public void ToggleAnimals()
	{
		if( m_bVisibleAnimals )
		{
			m_bVisibleAnimals = false;
			AnimalsManager.Instance.ToggleAnimalActors(false);
		}
		else
		{
			m_bVisibleAnimals = true;
			AnimalsManager.Instance.ToggleAnimalActors(true);
		}
	}	
	
	public void ResetProgressUnfadeDelegate()
	{
	}

	public void OnResetProgress()
	{
        // Saved data is wiped first; the stored EULA and credentials files are then removed along
        // with the progress.
        SerializationManager.ResetData();
        //Clear EULA and CRENDENTIAL FILES
        if(File.Exists(LegalHandler.EulaFileName))
            File.Delete(LegalHandler.EulaFileName);
        
        if (File.Exists(LegalHandler.CredentialsFileName))
            File.Delete(LegalHandler.CredentialsFileName);
        
        // The reload runs as a coroutine, so the scene change happens half a second later instead
        // of during this call.
        StartCoroutine(CoReload());
	}

	public IEnumerator CoReload()
	{
		yield return new WaitForSeconds(0.5f);
		
		string newSceneName = eulaSceneName;
		// The assigned scene object's name wins over eulaSceneName; LoadSceneMode.Single unloads
		// the scenes that are currently open.
		if (eulaScene != null)
			newSceneName = eulaScene.name;
		
		SceneManager.LoadScene(newSceneName, LoadSceneMode.Single);
	}

    [System.Serializable]
	public class LinkHelper
    {
        public string link;
    }

    /// <summary>
    /// Shape of the JSON reply read in OnLegalGetLinkDelegate; JsonUtility matches the field names
    /// to the JSON keys.
    /// </summary>
    [System.Serializable]
    public class LinkHelperOpenBeta
    {
        public string game;
        public string user;
        public string gdpr_link;
        public override string ToString()
        {
            var value = string.Empty;
            value += "game: " + this.game +
                     "\nuser: " + this.user +
                     "\ngdpr_link: " + this.gdpr_link;

            return value;
        }
    }


    public void OnLegalGetLinkDelegate(RequestBase _request)
    {
        LinkHelperOpenBeta link = new LinkHelperOpenBeta();
        // FromJsonOverwrite fills only the keys present in the payload, and only gdpr_link is used
        // from the reply.
        JsonUtility.FromJsonOverwrite(_request.GetResponsePayload(), link);
        webViewInstance.Navigate(link.gdpr_link);
    }

    public void OnCommunicationErrorDelegate()
    {
        // Replaces the "Please wait..." message that OnViewInfo shows.
        webViewInstance.Activate("Communication Error");
    }

	public void OnViewInfo()
	{
		// One web view instance is reused across all the legal and feedback buttons.
		if(webViewInstance == null)
		{
			webViewInstance = Instantiate(webViewPrefab);
		}
		webViewInstance.Activate("Please wait...");

        GeEulaHelperOpenBeta eulaHelper = new GeEulaHelperOpenBeta();
        // The language code comes from LegalHandler's table, indexed by the device's system
        // language.
        eulaHelper.lang = LegalHandler.CountryCodes[Application.systemLanguage];
        eulaHelper.game = MainGameObject.ReqController.GetRequestAsset().androidGameID;
        eulaHelper.platform = "GooglePlay";

        // The credentials saved earlier supply the user uuid that is sent as the user field.
        var authToken = LegalHandler.LoadCredentialsData();
        
        RequestLegalDataOpenBeta requestLegalData = new RequestLegalDataOpenBeta(MainGameObject.ReqManager);
        requestLegalData.legalRequestType = LegalHandler.LegalRequestType.Gdpr_Link;
        // Init sets up a POST with no body; the form fields below carry the data, and the two
        // callbacks handle the reply.
        requestLegalData.Init(RequestBase.MethodEnum.post, null);
        requestLegalData.AddFormField("game", eulaHelper.game);
        requestLegalData.AddFormField("user", authToken.user_id.uuid);
        requestLegalData.AddFormField("platform", eulaHelper.platform);
        requestLegalData.AddFormField("lang", eulaHelper.lang);
        requestLegalData.SetCallbacks(OnLegalGetLinkDelegate, OnCommunicationErrorDelegate);
        // The request is asynchronous, so the web view keeps showing the wait message until one of
        // the callbacks runs.
        MainGameObject.ReqManager.MakeRequest(requestLegalData);
    }

	public void OnViewEula()
	{
		if(webViewInstance == null)
		{
			webViewInstance = Instantiate(webViewPrefab);
		}
		string url = string.Empty;
		url = LegalHandler.GetEulaURLOpenBeta();

		Debug.Log("EULA URL: " + url);
		
		if(!string.IsNullOrEmpty(url))
		{
			webViewInstance.Navigate(url);
		}
		else
		{
			webViewInstance.Activate("Invalid URL!");
		}
	}

	public void OnViewPrivacy()
	{
		if(webViewInstance == null)
		{
			webViewInstance = Instantiate(webViewPrefab);
		}
		string url = string.Empty;
		url = LegalHandler.GetPrivacyURLOpenBeta();

		Debug.Log("Privatecy URL: " + url);
		
		if(!string.IsNullOrEmpty(url))
		{
			webViewInstance.Navigate(url);
		}
		else
		{
			webViewInstance.Activate("Invalid URL!");
		}
	}
	
	public void OnViewFeedback()
	{
		if(webViewInstance == null)
		{
			webViewInstance = Instantiate(webViewPrefab);
		}
		if(!string.IsNullOrEmpty(feedbackUrl))
		{
			webViewInstance.Navigate(feedbackUrl);
		}
		else
		{
			webViewInstance.Activate("Invalid Facebook URL!");
		}
	}

	public void OnTestWindow()
	{
		// Opens whichever window is set in testWindowId.
		WindowManager.Instance.OpenWindow(testWindowId.Value);
	}
	
	public void OnToggleCheatMode()
	{
		// Closing the window after each debug toggle means OnOpen rebuilds the On/Off labels the
		// next time it opens.
		MainGameObject.Instance.cheatMode = !MainGameObject.Instance.cheatMode;
		WindowManager.Instance.CloseWindow();
	}

    public void OnToggleProductionTimeMode()
    {
        MainGameObject.Instance.debugProductionTime = !MainGameObject.Instance.debugProductionTime;
        WindowManager.Instance.CloseWindow();
    }
	
	public void OnTogglePeopleCarier(int type)
	{
		// The same type while active switches populate mode off; any type while inactive switches
		// it on; a different type while active keeps it on. In every case the mode is then set to
		// type and each carrier repopulates.
		if (MainGameObject.Instance.usePopulateMode && type == (int)MainGameObject.Instance.populateMode)
		{
			MainGameObject.Instance.usePopulateMode = false;
		}
		else if (!MainGameObject.Instance.usePopulateMode)
		{
			MainGameObject.Instance.usePopulateMode = true;
		}
		MainGameObject.Instance.populateMode = (PeopleCarrier.PassangersAmount)type;
		
		// FindObjectsOfType returns the active carriers in the loaded scenes, so each one
		// repopulates under the new setting.
		PeopleCarrier[] peopleCarriers = GameObject.FindObjectsOfType<PeopleCarrier>();
		foreach (PeopleCarrier pc in peopleCarriers)
		{
			pc.Populate();
		}
		
		WindowManager.Instance.CloseWindow();
	}
	
	public void OnToggleDebugMode()
	{
		MainGameObject.Instance.ToggleDebugMode();
		WindowManager.Instance.CloseWindow();
	}

    public void OnToggleMusic(bool bSet)
    {
        // Mute takes the inverse flag, so bSet true unmutes the music track; the setting is saved
        // right away.
        AudioManager.Instance.Mute(AudioManager.TrackId.music, !bSet);
        MainGameObject.Instance.settingsData.music = bSet;
        MainGameObject.Instance.settingsData.Save();
    }

    public void OnToggleSound(bool bSet)
    {
        AudioManager.Instance.Mute(AudioManager.TrackId.sfxMain, !bSet);
        MainGameObject.Instance.settingsData.sound = bSet;
        MainGameObject.Instance.settingsData.Save();
    }

    public void OnToggleNotifications(bool bSet)
    {
        MainGameObject.Instance.settingsData.notifications = bSet;
        MainGameObject.Instance.settingsData.Save();
        
        // Turning notifications off also cancels those already scheduled; turning them on
        // schedules nothing here.
        if(!bSet)
            LocalNotificationManager.Instance.CancelAllNotifications();
    }
    

    public void OnAbout()
	{
		aboutLayer.gameObject.SetActive(true);
		normalLayer.gameObject.SetActive(false);
        aboutLayer.RefreshLayout();
	}
	
	public void OnAboutClose()
	{
		aboutLayer.gameObject.SetActive(false);
		normalLayer.gameObject.SetActive(true);
	}

    public void OnCredits()
    {
        creditsWidget.gameObject.SetActive(true);
        WindowManager.Instance.window.Rect2D.RefreshLayout(false);
    }

    /// <summary>
    /// Null when there is no top bar, which the coin cheats check before storing anything.
    /// </summary>
    public ProductAsset coinsProduct
    {
        get
        {
            return (MainGameObject.Instance.topBar == null) ? null : MainGameObject.Instance.topBar.coinsAsset;
        }
    }

    public ProductAsset gemsProduct
    {
        get
        {
            return (MainGameObject.Instance.topBar == null) ? null : MainGameObject.Instance.topBar.gemsAsset;
        }
    }

    public ProductAsset populationProduct
    {
        get { return StorageManager.Instance.builderAsset.populationCurrencyProduct; }
    }

    public void CHEAT_AddSoftCurrency(int _amount)
    {
        if (coinsProduct != null)
        {
            // Adds to the stored amount, whereas the SetTo variants replace it.
            StorageManager.Instance.StoreProduct(new ProductAmount() {product = coinsProduct, amount = _amount});
        }
    }

    public void CHEAT_AddHardCurrency(int _amount)
    {
        if (gemsProduct != null)
        {
            StorageManager.Instance.StoreProduct(new ProductAmount() {product = gemsProduct, amount = _amount});
        }
    }

    public void CHEAT_AddPeepsCurrency(int _amount)
    {
        if (populationProduct != null)
        {
            StorageManager.Instance.StoreProduct(new ProductAmount() {product = populationProduct, amount = _amount});
	        // The population widget is refreshed explicitly after the population currency is
	        // stored.
	        CharacterManager.Instance.UpdatePopulationWidget();
        }
    }

    public void CHEAT_SetSoftCurrencyTo(int _amount)
    {
        if (coinsProduct != null)
        {
            StorageManager.Instance.SetAmountTo(coinsProduct, _amount);
        }
    }

    public void CHEAT_SetHardCurrencyTo(int _amount)
    {
        if (gemsProduct != null)
        {
            StorageManager.Instance.SetAmountTo(gemsProduct, _amount);
        }
    }

    public void CHEAT_AddPlayerLevel(int _amount)
    {
        var player = GameplayManager.Instance.player;
        int currentXP = player.CurrentXP;
        // Grants exactly the XP missing to reach CurrentLevel + _amount: at 120 XP, with 500
        // needed for that level, 380 is stored.
        int requiredXP = player.GetXPNeededForLevel(player.CurrentLevel + _amount);
        var xpReward = GameplayManager.Instance.xpProduct;
        StorageManager.Instance.StoreProduct(new ProductAmount() {product = xpReward, amount = requiredXP - currentXP});
    }

    public void CHEAT_UnlockAllCooks()
    {
        BuildingManager.Instance.ForceUnlockAllCooks();
    }

    public void CHEAT_UnlockAllDrones()
    {
        var building = BuildingManager.Instance.droneBuilding;
        building.ForceUnlockDrones();
        building.ForceUnlockDroneActions();
    }

    public void CHEAT_UnlockAllCouriers()
    {
        SupplyManager.Instance.ForceUnlockVehicles();
    }    
    
}
