/*
 * Boots the game: the single MainGameObject creates the request controller and loads settings in
 * Awake, and Start then spawns analytics and picks a loading sequence depending on whether a DLC
 * asset is assigned. StartLoading opens the loading screen that InitLoadingScreen created and runs
 * LoadPrefabs. LoadPrefabs instantiates the manager and UI prefabs over several frames, raises
 * loading progress from 0.05 to 1.0, and then drives every non-suspended manager through
 * OnPreInit, OnInit and OnPostInit in that order. Other members switch cameras, debug tools and
 * the global shader LOD. RequestBase defines the lifecycle of an HTTP request and routes its
 * outcome to success or error callbacks, and HttpRequest_WWW implements it with Unity's WWW class,
 * reporting back to its RequestManager.
 */
using DorlaBex.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene's root object; the static Instance, ReqController and ReqManager give other code
/// access to it and return null before Awake has run.
/// </summary>
public class MainGameObject : MonoBehaviour
{
    [HideInInspector]
    public bool isNewPlayer;

    public MainDlcAssetHolder mainDlcAssetHolder;
    public string mainDlcAssetName;

    public LoadingSequenceAsset releaseLoadingSequence;
    public LoadingSequenceAsset devLoadingSequence;

    public List<GameObjectHolder> objectHolders;

    public Gfx2DFadeToBlack fadeToBlack;

    public Camera gameplayCamera;
    public Camera uiCamera;
    public Camera windowCamera;
    public Camera messageBoxCamera;

    public Camera tutorialCamera;
    public Camera tutorialCamera2;
    public Camera tutorialCamera3;
    public Camera tutorialBuildingCamera;

    public Camera loadingScreenCamera;
    public Camera fadeToBlackCamera;
    public Camera cinematicCamera;

    public Gfx2DRect uiHolder;
    
    public GameLogoScreen gameLogo;
    public DisclaimerScreen disclaimer;

    public Gfx2DRect loadingScreenHolder;

    public MapInputReceiver mapInputReceiver;

    [NonSerialized]
    public LoadingScreen loadingScreen;

    static MainGameObject ms_instance = null;

    GameObject managersObject;

    [NonSerialized]
    public MainHud hudObject;
    [NonSerialized]
    public Gfx2DRect buildingMenuObject;
    [NonSerialized]
    public Gfx2DRect windowObject;
    [NonSerialized]
    public Gfx2DRect messageBoxObject;
    [NonSerialized]
    public Gfx2DRect minigameMessageBoxObject;
    [NonSerialized]
    public Gfx2DRect tutorialWidget;
    [NonSerialized]
    public IngameInfoSystem ingameInfoSystem;
    [NonSerialized]
    public TopBar topBar;

    AudioManager audioManager;

    public RenderTexture renderTexture;
    public Material renderTextureMaterial;

    public bool cheatMode;
    public bool debugProductionTime;

    public bool useDLC = true;

    [HideInInspector]
    public bool usePopulateMode = false;

    [HideInInspector]
    public PeopleCarrier.PassangersAmount populateMode;

    public int forcedLod = -1;

    /// <summary>
    /// UpdateShaderQualityByZoom writes these values directly to Shader.globalMaximumLOD, and its
    /// thresholds of 200 to 600 match them in steps of 100.
    /// </summary>
    public enum ShaderQuality
    {
        Default = 100,
        VeryLow = 200,
        Low = 300,
        Medium = 400,
        High = 500,
        VeryHigh = 600,
    }

    /// <summary>
    /// Last value written to the global shader LOD; because it starts at Default, a zoom that maps
    /// to Default causes no write.
    /// </summary>
    public ShaderQuality shaderMaxLOD = ShaderQuality.Default;

    [NonSerialized]
    public string debugString = string.Empty;

    public static MainGameObject Instance
    {
        get
        {
            return ms_instance;
        }
    }
    
    /// <summary>
    /// Forwards to the holder, so mainDlcAssetHolder must be assigned before any read, including
    /// the null check in LoadApp.
    /// </summary>
    public MainDlcAsset mainDlcAsset
    {
        get
        {
            return mainDlcAssetHolder.asset;
        }
        set
        {
            mainDlcAssetHolder.asset = value;
        }
    }

    public List<Gfx2DRect> testObjectList;

    [NonSerialized]
    public Storyboard storyboard;

    public GameObject debugObject;
    public Camera debugCamera;

    public GameObject analyticsPrefab;

    public RequestManagerController reqManagerControllerPrefab;
    RequestManagerController reqManagerController;

    public static RequestManagerController ReqController
    {
        get
        {
            if (ms_instance == null)
            {
                return null;
            }
            
            return ms_instance.reqManagerController;
        }
    }

    /// <summary>
    /// Also null when the controller exists but its reqManager is unassigned.
    /// </summary>
    public static RequestManager ReqManager
    {
        get
        {
            if (ms_instance == null || ms_instance.reqManagerController == null)
            {
                return null;
            }
            
            return ms_instance.reqManagerController.reqManager;
        }
    }
    
    /// <summary>
    /// Filled by MakeManagersList and null until LoadPrefabs has created the managers object; the
    /// three init phases iterate it.
    /// </summary>
    List<ManagerBase> managerList;

    /// <summary>
    /// A duplicate removes only this component, not its GameObject; the controller prefab is
    /// instantiated and settings are loaded here, before Start, so later code can read
    /// settingsData.
    /// </summary>
    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
        }
        else if (ms_instance != this)
        {
            DestroyImmediate(this, true);
        }
        
        reqManagerController = Instantiate(reqManagerControllerPrefab);

        // load the user's game settings before we start anything else
        settingsData.Load();
    }
    
    public void LoadTestObjects()
    {
        foreach (var prefab in testObjectList)
            LoadPrefab(prefab, uiCamera, true);
    }

    /// <summary>
    /// Created at field initialisation so Awake can call Load on it.
    /// </summary>
    public SettingsData settingsData = new SettingsData();

    void Start()
    {
        GameObject obj = (GameObject)Instantiate(analyticsPrefab);
        // isNewPlayer is read from saved data before LoadApp starts a loading sequence.
        isNewPlayer = SerializationManager.IsNewPlayer();
        LoadApp();

        Log(Application.persistentDataPath);
    }

    /// <summary>
    /// Creates the loading screen once under loadingScreenHolder; later calls do nothing while it
    /// exists. It must run before StartLoading and LoadPrefabs, which use loadingScreen directly.
    /// </summary>
    public void InitLoadingScreen()
    {
        if (loadingScreen == null)
        {
            loadingScreen = Instantiate(mainDlcAsset.loadingScreenPrefab, loadingScreenHolder._transform);
            loadingScreenCamera.gameObject.SetActive(true);
            loadingScreen.gameObject.SetActive(true);
            loadingScreenHolder.RefreshLayout();
        }
    }


    /// <summary>
    /// Compares by reference so the same holder is stored at most once.
    /// </summary>
    public void RegisterHolder(GameObjectHolder holder)
    {
        if (objectHolders.Find(x => object.ReferenceEquals(x, holder)) == null)
            objectHolders.Add(holder);
    }

    /// <summary>
    /// Remove drops only the first match; a holder that is not in the list is ignored.
    /// </summary>
    public void UnregisterHolder(GameObjectHolder holder)
    {
        objectHolders.Remove(holder);
    }

    /// <summary>
    /// Managers keep the order in which GetComponents returns them, and each init phase calls them
    /// in that order.
    /// </summary>
    void MakeManagersList(GameObject mgrObject)
    {
        managerList = new List<ManagerBase>();
        var components = mgrObject.GetComponents<ManagerBase>();
        
        for (int i = 0; i < components.Length; i++)
        {
            managerList.Add(components[i]);
        }
    }

    /// <summary>
    /// Suspended managers skip this phase, and the same filter applies in OnInit and OnPostInit;
    /// each phase finishes for every manager before the next one starts.
    /// </summary>
    public void OnPreInit()
    {
        foreach (var mgr in managerList)
        {
            if (!mgr.suspended)
            {
                mgr.OnPreInit();
            }
        }
    }

    public void OnInit()
    {
        foreach (var mgr in managerList)
        {

            if (!mgr.suspended)
            {
                mgr.OnInit();

            }
        }
    }

    public void OnPostInit()
    {
        foreach (var mgr in managerList)
        {
            if (!mgr.suspended)
            {
                mgr.OnPostInit();
            }
        }

        // Test objects from testObjectList are instantiated under the UI camera only after all
        // managers have finished post-initialisation.
        LoadTestObjects();
    }

    /// <summary>
    /// Turns on the given camera, parents the copy's Gfx2DRect under uiHolder with unit scale and
    /// refreshes its layout while the object is active, and only then applies bActive, so a prefab
    /// loaded hidden still gets a computed layout. The prefab must carry a Gfx2DRect, because
    /// SetParent is called on it before the null check.
    /// </summary>
    T LoadPrefab<T>(T prefab, Camera cam, bool bActive) where T : MonoBehaviour
    {
        var obj = Instantiate(prefab);
        cam.gameObject.SetActive(true);
        obj.gameObject.SetActive(true);
        obj.GetComponent<Gfx2DRect>().SetParent(uiHolder);
        obj.transform.localScale = Vector3.one;

        var layout = obj.GetComponent<Gfx2DRect>();
        if (layout != null)
        {
            layout.UpdateFromTransform();
            layout.RefreshLayout();
        }

        obj.gameObject.SetActive(bActive);
        return obj;
    }

    /// <summary>
    /// The building camera copies the gameplay camera's orthographic size so both frame the same
    /// area at the current zoom.
    /// </summary>
    public void EnableTutorialCameras(bool bEnable)
    {
        tutorialCamera.gameObject.SetActive(bEnable);
        tutorialCamera2.gameObject.SetActive(bEnable);
        tutorialCamera3.gameObject.SetActive(bEnable);
        tutorialBuildingCamera.gameObject.SetActive(bEnable);
        tutorialBuildingCamera.orthographicSize = gameplayCamera.orthographicSize;
    }

    public void LoadStoryboard()
    {
        // The storyboard is shown at once under the first tutorial camera.
        storyboard = LoadPrefab(mainDlcAsset.storyboard, tutorialCamera, true);
    }

    /// <summary>
    /// Each step yields one frame so the loading screen can draw newProgress between steps. Fields
    /// that are already set are kept, so a second run fills in only what is missing. Needs
    /// loadingScreen from InitLoadingScreen.
    /// </summary>
    public System.Collections.IEnumerator LoadPrefabs()
    {
        // Managers are created once, and their list is built from the components of the new
        // object.
        if (managersObject == null && mainDlcAsset.mainAppAsset != null)
        {
            managersObject = Instantiate(mainDlcAsset.mainAppAsset.managersPrefab);
            MakeManagersList(managersObject);
        }
        
        loadingScreen.newProgress = 0.05f;
        yield return null;
        
        if (tutorialWidget == null && mainDlcAsset.mainAppAsset != null)
        {
            tutorialWidget = LoadPrefab(mainDlcAsset.mainAppAsset.tutorialWidget, tutorialCamera, false);
        }

        loadingScreen.newProgress = 0.1f;
        yield return null;
        
        if (hudObject == null && mainDlcAsset.mainAppAsset != null)
        {
            hudObject = LoadPrefab(mainDlcAsset.mainAppAsset.hudPrefab, uiCamera, true);
            topBar = hudObject.GetComponentInChildren<TopBar>(true);
        }

        loadingScreen.newProgress = 0.15f;
        yield return null;
        
        if (buildingMenuObject == null && mainDlcAsset.mainAppAsset != null)
        {
            buildingMenuObject = LoadPrefab(mainDlcAsset.mainAppAsset.buildingMenuPrefab, uiCamera, false);
        }

        loadingScreen.newProgress = 0.2f;
        yield return null;
        
        if (windowObject == null && mainDlcAsset.mainAppAsset != null)
        {
            windowObject = LoadPrefab(mainDlcAsset.mainAppAsset.windowPrefab, windowCamera, true);
        }

        loadingScreen.newProgress = 0.25f;
        yield return null;
        
        if (messageBoxObject == null && mainDlcAsset.mainAppAsset != null)
        {
            messageBoxObject = LoadPrefab(mainDlcAsset.mainAppAsset.messageBoxPrefab, messageBoxCamera, false);
            // LoadPrefab enabled the message box camera, so it is switched back off here and stays
            // off after loading.
            messageBoxCamera.gameObject.SetActive(false);
        }

        if (minigameMessageBoxObject == null && mainDlcAsset.mainAppAsset != null)
        {
            minigameMessageBoxObject = LoadPrefab(mainDlcAsset.mainAppAsset.minigameMessageBoxPrefab, messageBoxCamera, false);
            messageBoxCamera.gameObject.SetActive(false);
        }

        if (ingameInfoSystem == null && mainDlcAsset.mainAppAsset.ingameInfoPrefab != null)
        {
            ingameInfoSystem = LoadPrefab(mainDlcAsset.mainAppAsset.ingameInfoPrefab, messageBoxCamera, false);
            ingameInfoSystem.gameObject.SetActive(false);
        }

        loadingScreen.newProgress = 0.3f;
        yield return null;

        // The three manager phases run in separate frames in this order, with progress set to
        // 0.35, 0.45 and finally 1.0 after them.
        OnPreInit();

        loadingScreen.newProgress = 0.35f;
        yield return null;

        OnInit();

        loadingScreen.newProgress = 0.45f;
        yield return null;

        OnPostInit();

        loadingScreen.newProgress = 1.0f;
    }

    /// <summary>
    /// With a DLC asset assigned, the audio manager and builder asset are set up and the dev
    /// sequence is loaded; otherwise the release sequence is loaded and neither of them is set up.
    /// </summary>
    public void LoadApp()
    {
        if (mainDlcAsset != null)
        {
            audioManager = Instantiate(mainDlcAsset.audioManagerPrefab);
            if (mainDlcAsset.builderAsset != null)
                mainDlcAsset.builderAsset.Init();

            ObjectLoader.Instance.LoadSequence(devLoadingSequence);
        }
        else
        {
            ObjectLoader.Instance.LoadSequence(releaseLoadingSequence);
        }
    }

    /// <summary>
    /// Rounds up to tenths at each unit. Bytes below 1024 print as they are; otherwise the size
    /// becomes tenths of a kB, e.g. 1536 gives 15359/1024+1 = 15, shown as 1.5 kB. From 1024 tenths
    /// (102.4 kB) it becomes tenths of a MB, e.g. 2000 gives 1999/1024+1 = 2, shown as 0.2 MB, and
    /// from 10240 tenths (1024.0 MB) it becomes tenths of a GB.
    /// </summary>
    static string GetDownloadDisplaySize(ulong size)
    {
        if (size < 1024)
        {
            return size.ToString() + " bytes";
        }

        // (n - 1) / 1024 + 1 is integer division rounded up; n is at least 1024 at each use.
        size = (size * 10 - 1) / 1024 + 1;
        if (size < 1024)
        {
            return (size / 10).ToString() + "." + (size % 10) + " kB";
        }

        size = (size - 1) / 1024 + 1;
        if (size < 10240)
        {
            return (size / 10).ToString() + "." + (size % 10) + " MB";
        }

        size = (size - 1) / 1024 + 1;
        return (size / 10).ToString() + "." + (size % 10) + " GB";
    }

    /// <summary>
    /// Destroys the managers object and forgets the list, so a later LoadPrefabs creates both
    /// again.
    /// </summary>
    void DisableManagers()
    {
        Destroy(managersObject);
        managersObject = null;
        if (managerList != null)
            managerList.Clear();
    }

    /// <summary>
    /// Opens the loading screen, then runs the load coroutine on this object.
    /// </summary>
    public void StartLoading()
    {
        loadingScreen.Open();
        StartCoroutine(LoadPrefabs());
    }

    /// <summary>
    /// Reports only the device's reachability setting: false for NotReachable, true for a carrier
    /// or local network.
    /// </summary>
    public bool CheckNetworkConnection()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }

        return true;
    }

    public void Log(string str)
    {
        
    }

    /// <summary>
    /// Debug mode counts as on whenever debugObject itself is active.
    /// </summary>
    public bool IsDebugModeActive()
    {
        return debugObject.activeSelf;
    }

    public void ToggleDebugMode()
    {
        SetDebugMode(!IsDebugModeActive());
    }

    /// <summary>
    /// Expects DebugUtil and PerfMgr components on this GameObject; the layout refresh is deferred
    /// to the end of the frame.
    /// </summary>
    public void SetDebugMode(bool bEnable)
    {
        debugObject.SetActive(bEnable);
        debugCamera.gameObject.SetActive(bEnable);
        GetComponent<DebugUtil>().enabled = bEnable;
        GetComponent<PerfMgr>().enabled = bEnable;

        StartCoroutine(CoRefreshDebugObject());
    }

    /// <summary>
    /// Runs the refresh at the end of the frame in which SetDebugMode changed the object's active
    /// state.
    /// </summary>
    public System.Collections.IEnumerator CoRefreshDebugObject()
    {
        yield return new WaitForEndOfFrame();
        debugObject.GetComponent<Gfx2DRect>().RefreshLayout();
    }

    /// <summary>
    /// Maps the zoom value inversely onto 0 to 600: a value at min gives 600 (VeryHigh) and a value
    /// at max gives 0 (Default). For example, min 0, max 10 and value 2.5 give (1 - 0.25) * 600 =
    /// 450, which is Medium. Results under 200 fall back to Default, and values below min give more
    /// than 600 and still select VeryHigh.
    /// </summary>
    public void UpdateShaderQualityByZoom(float value, float min, float max)
    {
        int lod = (int)((1.0f - (value - min) / (max - min)) * 600);

        ShaderQuality nextQuality = ShaderQuality.Default;
        if (lod >= 600)
        {
            nextQuality = ShaderQuality.VeryHigh;
        }
        else if (lod >= 500)
        {
            nextQuality = ShaderQuality.High;
        }
        else if (lod >= 400)
        {
            nextQuality = ShaderQuality.Medium;
        }
        else if (lod >= 300)
        {
            nextQuality = ShaderQuality.Low;
        }
        else if (lod >= 200)
        {
            nextQuality = ShaderQuality.VeryLow;
        }

        if (shaderMaxLOD != nextQuality)
        {
            // The global LOD is written only when the tier changes, not on every zoom update.
            Shader.globalMaximumLOD = (int)nextQuality;
            shaderMaxLOD = nextQuality;
        }
    }
}

/// <summary>
/// Holds the state, target and callbacks of one request. Subclasses do the transport in OnProcess
/// and report the result, and a RequestManager runs OnProcess followed by OnRequestDone.
/// </summary>
public abstract class RequestBase
{
    public enum RequestState
    {
        StateInit,
        StateSent,
        StateComplete,
        StateError
    };

    /// <summary>
    /// Set to StateInit in the constructor, StateComplete by OnSuccess and StateError by OnError.
    /// </summary>
    public RequestState NetRequestState { get; set; }
    public RequestManager manager;
    /// <summary>
    /// Epoch time from TimeManager at construction.
    /// </summary>
    public long timestamp;
    public bool repeatRequest = true;

    public delegate void RequestCompletionDelegate(RequestBase request);

    protected RequestCompletionDelegate onError;
    protected RequestCompletionDelegate onSuccess;

    public enum MethodEnum
    {
        get,
        post,
        put,
        create,
        delete,
        patch
    }

    public MethodEnum method;
    public string url;
    public string payload;

    /*
     * This flag is specific to the open beta, it determines the format of the web request to use at a lower level.
     */
    public bool isOpenBeta = false;

    /// <summary>
    /// OnRequestDone treats 203 as an error, although IsGoodResponseCode accepts it.
    /// </summary>
    public const int SERVER_CAUGHT_ERROR = 203;
    public const int SERVER_ERROR_FORCE_UPDATE = 420;
    public const int SERVER_RESPONSE_OK = 200;

    public RequestBase()
    {
        NetRequestState = RequestState.StateInit;
        manager = null;
        this.timestamp = TimeManager.EpochTime;
        // Requests start with an empty JSON object as their body.
        payload = "{}";
    }

    public abstract bool IsError();
    public abstract bool TokenUnchanged();
    public abstract System.Collections.IEnumerator OnProcess();
    public abstract long GetResponseCode();
    public abstract string GetURL();
    public abstract string GetResponsePayload();
    public abstract void ResetRequest();

    /// <summary>
    /// Replaces only the success callback; an error callback set earlier stays.
    /// </summary>
    public void SetCallbacks(RequestCompletionDelegate _successDelegate)
    {
        this.onSuccess = _successDelegate;
    }

    /// <summary>
    /// The parameterless error action is wrapped so it can serve as a request callback; a null
    /// action leaves the error callback as it was.
    /// </summary>
    public void SetCallbacks(RequestCompletionDelegate _successDelegate, Action _errorDelegate)
    {
        if (_errorDelegate != null)
        {
            SetCallbacks(_successDelegate, ((RequestBase r) => { _errorDelegate(); }));
        }
        else
        {
            SetCallbacks(_successDelegate);
        }
    }

    public void SetCallbacks(RequestCompletionDelegate _successDelegate, RequestCompletionDelegate _errorDelegate)
    {
        this.onSuccess = _successDelegate;
        this.onError = _errorDelegate;
    }

    /// <summary>
    /// Any code below 300 counts, including 0, which HttpRequest_WWW reports when no status header
    /// was received.
    /// </summary>
    public bool IsGoodResponseCode()
    {
        return GetResponseCode() < 300;
    }

    public virtual void OnSuccess()
    {
        NetRequestState = RequestState.StateComplete;
        if (onSuccess != null)
        {
            onSuccess(this);
        }
    }

    public virtual void SetManager(RequestManager manager_)
    {
        this.manager = manager_;
    }

    public virtual void Init(MethodEnum _method, System.Object _value)
    {
    }

    /// <summary>
    /// Returns false only when the call succeeded, the token changed and repeatRequest is set; in
    /// that case neither callback fires and the caller may reset and resend. Code 203 goes to
    /// OnError before IsError is checked. Every other path fires exactly one callback and returns
    /// true.
    /// </summary>
    public virtual bool OnRequestDone()
    {
        if (GetResponseCode() == SERVER_CAUGHT_ERROR)
        {
            OnError();
            return true;
        }
        else
        {
            if (IsError())
            {
                OnError();
            }
            else
            {
                if (!TokenUnchanged() && repeatRequest)
                {
                    return false;
                }
                OnSuccess();
            }
        }

        return true;
    }

    public virtual void OnError()
    {
        NetRequestState = RequestState.StateError;
        if (onError != null)
        {
            onError(this);
        }
    }

    public virtual string GetResponseHeader(string _key)
    {
        return null;
    }
}

/// <summary>
/// Sends with Unity's WWW either a form built from formData, when isOpenBeta is set, or the UTF-8
/// payload with the collected headers, and passes the result to its RequestManager.
/// </summary>
[Serializable]
public class HttpRequest_WWW : RequestBase
{
    WWW www = null;
    Dictionary<string, string> responseHeaders;
    string responsePayload = string.Empty;
    long responseCode = -1;
    public List<KeyValuePair<string, string> > headers = new List<KeyValuePair<string, string> >();
    public Dictionary<string, string> formData = new Dictionary<string, string>();

    List<Galtano.Encoding.ECString> s = new List<Galtano.Encoding.ECString>();

    /// <summary>
    /// repeatRequest is off and TokenUnchanged always returns true, so OnRequestDone never asks for
    /// a resend.
    /// </summary>
    public HttpRequest_WWW(RequestManager _controller)
    {
        manager = _controller;
        repeatRequest = false; //No token refresh in external API

    }

    /// <summary>
    /// post and any unlisted value map to POST.
    /// </summary>
    public string MethodToString()
    {
        switch (method)
        {
            case MethodEnum.create:
                {
                    return "CREATE";
                }
            case MethodEnum.delete:
                {
                    return "DELETE";
                }
            case MethodEnum.get:
                {
                    return "GET";
                }
            case MethodEnum.put:
                {
                    return "PUT";
                }
            case MethodEnum.patch:
                {
                    return "PATCH";
                }
        }

        return "POST";
    }

    bool HasCompression()
    {
        return hasRequestCompression && method == MethodEnum.get;
    }

    bool HasAutomaticDecompression()
    {
        return false;
    }

    /// <summary>
    /// Base64 of a new GUID's string form, so each call gives a different value.
    /// </summary>
    public static string UniqueNonce()
    {
        return Util.EncodeBase64(System.Guid.NewGuid().ToString());
    }

    public string GetNonce()
    {
        return NetRequestBase.UniqueNonce();
    }

    /// <summary>
    /// Several entries may share a key here, but OnProcess copies them into a dictionary whose Add
    /// throws on a repeated key.
    /// </summary>
    public void AddHeader(string key, string value)
    {
        headers.Add(new KeyValuePair<string, string>(key, value));
    }

    /// <summary>
    /// A repeated key throws, since Dictionary.Add does not overwrite.
    /// </summary>
    public void AddFormField(string key, string value)
    {
        formData.Add(key, value);
    }

    /// <summary>
    /// Yielding the WWW object suspends the coroutine until the transfer ends. In the form branch
    /// only formData is sent; the headers and payload are not used.
    /// </summary>
    public override System.Collections.IEnumerator OnProcess()
    {
        Dictionary<string, string> headersDic = new Dictionary<string, string>();

        foreach (KeyValuePair<string, string> kv in headers)
            headersDic.Add(kv.Key, kv.Value);

        // A null or empty payload sends no body.
        byte[] payloadData = string.IsNullOrEmpty(payload) ? null : System.Text.Encoding.UTF8.GetBytes(payload);

        if (isOpenBeta)
        {
            WWWForm form = new WWWForm();
            foreach (KeyValuePair<string, string> kvp in formData)
            {
                form.AddField(kvp.Key, kvp.Value);
            }

            www = new WWW(url, form); // Unity will automatically send this as a POST request    
        }
        else
        {
            www = new WWW(url, payloadData, headersDic);
        }

        yield return www;

        responseCode = GetResponseCode();

        string strRUrl = www.url;

        // An error is handled once, by OnRequestDone, which sees IsError.
        if (string.IsNullOrEmpty(www.error))
        {
            // On error these keep their earlier values, so on a first attempt the payload reads as
            // empty.
            responseHeaders = www.responseHeaders;
            responsePayload = www.text;
        }
    }

    /// <summary>
    /// Returns 0 when there are no response headers or no STATUS entry. www must still exist, so
    /// this cannot be called after OnSuccess or OnError has disposed it.
    /// </summary>
    public override long GetResponseCode()
    {
        int responseCode = 0;

        if (www.responseHeaders != null)
        {
            if (www.responseHeaders.ContainsKey("STATUS"))
            {
                responseCode = ParseResponseCode(www.responseHeaders["STATUS"]);
            }
        }

        return responseCode;
    }

    /// <summary>
    /// Takes the second space-separated field, e.g. "HTTP/1.1 404 Not Found" gives 404; fewer than
    /// three fields or a non-numeric field give 0.
    /// </summary>
    public static int ParseResponseCode(string statusLine)
    {
        int responseCode = 0;
        string[] components = statusLine.Split(' ');
        if (components.Length < 3)
        {
            return responseCode;
        }
        int.TryParse(components[1], out responseCode);
        return responseCode;
    }

    public override string GetResponsePayload()
    {
        return responsePayload;
    }

    public override bool IsError()
    {
        return !string.IsNullOrEmpty(www.error);
    }

    /// <summary>
    /// The base call sets the state and runs the error callback first; logging, the manager's
    /// handler and disposal of www follow.
    /// </summary>
    public override void OnError()
    {
        base.OnError();

        Debug.Log("Failed -> req=" + url + "|code=" + GetResponseCode() + "\n" + GetResponsePayload());

        manager.DefaultErrorHandler(this);

        www.Dispose();
        www = null;
    }

    /// <summary>
    /// OnDownloadComplete runs only for a non-empty payload, and www is disposed last, after every
    /// handler has read from it.
    /// </summary>
    public override void OnSuccess()
    {
        base.OnSuccess();

        string responsePayload = GetResponsePayload();
        Debug.Log("Success -> req=" + url + "|code=" + GetResponseCode() + "\n" + responsePayload);

        manager.DefaultSuccessHandler(this);
        if (!string.IsNullOrEmpty(responsePayload))
        {
            manager.OnDownloadComplete(this, responsePayload, (int)GetResponseCode());
        }

        www.Dispose();
        www = null;
    }

    public override bool TokenUnchanged()
    {
        return true;
    }

    public override void ResetRequest()
    {
    }

    public override string GetURL()
    {
        return null;
    }

    /// <summary>
    /// HasCompression reads this together with the method, allowing compression only for GET
    /// requests.
    /// </summary>
    static bool hasRequestCompression = true;
}
