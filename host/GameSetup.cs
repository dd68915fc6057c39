// The engine's part: makes, in code, the objects the game's two scenes hold and the assets they point to, in their
// plainest working form (missing art is a blank placeholder). The game's own classes do the rest.
using System;
using System.Collections.Generic;
using Legal;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	public static class GameSetup
	{
		public const string LegalSceneName = "Legal";
		public const string MainSceneName = "Main";
		public const string MapId = "park";
		public const string DisclaimerStageId = "disclaimer";

		/// <summary>host:port of the legal server the request asset names (set before the legal scene loads).</summary>
		public static string legalServerAddress = "127.0.0.1:8080";

		public static GameData data;
		static Transform s_prefabs;

		// --- Entry points ---

		/// <summary>
		/// Makes the assets and prefabs, ships the original database in Application.streamingAssetsPath and registers both
		/// scenes; the caller then loads LegalSceneName.
		/// </summary>
		public static void Setup(string serverAddress)
		{
			legalServerAddress = serverAddress;
			MakePrefabHolder();
			data = GameData.Make(s_prefabs);
			OriginalDatabase.Write(data);
			SceneManager.RegisterScene(LegalSceneName, BuildLegalScene);
			SceneManager.RegisterScene(MainSceneName, BuildMainScene);
		}

		// --- Small builders ---

		internal static GameObject Obj(string name, Transform parent)
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}

		internal static T Child<T>(string name, Transform parent) where T : Component { return Obj(name, parent).AddComponent<T>(); }

		internal static T Asset<T>(string name) where T : ScriptableObject
		{
			T a = ScriptableObject.CreateInstance<T>();
			a.name = name;
			return a;
		}

		/// <summary>A prefab: a child of the inactive holder, so it gets no Awake until instantiated.</summary>
		internal static GameObject Prefab(string name) { return Obj(name, s_prefabs); }

		/// <summary>A Gfx2D element: the script, on a rect (the layout node Gfx2D scripts read) unless it is an element itself.</summary>
		internal static T Rect<T>(string name, Transform parent) where T : Component
		{
			GameObject go = Obj(name, parent);
			if (!typeof(Gfx2DElement).IsAssignableFrom(typeof(T))) go.AddComponent<Gfx2DRect>();
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		/// <summary>Places the element on the part of its parent from (x, y), w wide and h high, in fractions of the parent.</summary>
		internal static T Area<T>(T c, float x, float y, float w, float h) where T : Component
		{
			c.transform.localPosition = new Vector3(x, y, 0f);
			c.transform.localScale = new Vector3(w, h, 1f);
			return c;
		}

		internal static Gfx2DMesh_Sprite Sprite(GameObject go)
		{
			var s = go.AddComponent<Gfx2DMesh_Sprite>();
			s.material = data.spriteMaterial;
			SetSerialized(s, "sprite", data.blankSprite);
			return s;
		}

		/// <summary>Sets a [SerializeField] field that is not public, as the scene file would.</summary>
		internal static void SetSerialized(object target, string field, object value)
		{
			const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, flags | System.Reflection.BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, value); return; }
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		/// <summary>An asset as Unity loads it, its fields in place before its OnEnable runs: a copy of the filled one.</summary>
		internal static T Loaded<T>(T filled) where T : ScriptableObject
		{
			T a = UnityEngine.Object.Instantiate(filled);
			a.name = filled.name;
			return a;
		}

		internal static Gfx2DMesh_Text Text(string name, Transform parent)
		{
			var t = Rect<Gfx2DMesh_Text>(name, parent);
			t.font = data.font;
			return t;
		}

		internal static Camera Cam(string name, Transform parent, bool active)
		{
			var cam = Child<Camera>(name, parent);
			cam.orthographic = true;
			cam.gameObject.SetActive(active);
			return cam;
		}

		static void MakePrefabHolder()
		{
			if (s_prefabs != null) return;
			var holder = new GameObject("Prefabs");
			holder.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(holder);
			s_prefabs = holder.transform;
		}

		// --- Legal scene: the EULA gate ---

		public static void BuildLegalScene()
		{
			GameObject root = new GameObject("Legal");
			root.SetActive(false);
			// LegalManager first: LegalHandler.Awake already calls LegalManager.Instance.
			var manager = root.AddComponent<LegalManager>();
			var handler = root.AddComponent<LegalHandler>();
			handler.reqManagerControllerPrefab = data.reqManagerControllerPrefab;
			manager.legalHandler = handler;
			manager.mainGameSceneName = MainSceneName;
			manager.startDebugMode = false;

			manager.logoPanel = Child<RectTransform>("LogoPanel", root.transform);
			manager.loadingPanel = Child<RectTransform>("LoadingPanel", root.transform);
			manager.legalPanel = Child<RectTransform>("LegalPanel", root.transform);
			Transform legal = manager.legalPanel;
			manager.eulaText = Child<Text>("EulaText", legal);
			manager.eulaScrollbar = Child<Scrollbar>("EulaScrollbar", legal);
			manager.checkText = Child<Text>("CheckText", legal);
			manager.agreeText = Child<HyperText>("AgreeText", legal);
			Button play = Child<Button>("PlayButton", legal);
			manager.playButtonList.Add(play);
			manager.playTextList.Add(Child<Text>("PlayText", play.transform));
			// The agree toggle, unchecked at first: its helper gives the play buttons their press while it is checked only.
			Toggle agree = Child<Toggle>("AgreeToggle", legal);
			ToggleHelper agreeHelper = agree.gameObject.AddComponent<ToggleHelper>();
			agree.onValueChanged.AddListener(on => agreeHelper.OnToggle());
			agreeHelper.checkEvent.AddListener(() => manager.playButtonList.ForEach(b => b.onClick.AddListener(manager.OnPlay)));
			agreeHelper.uncheckEvent.AddListener(() => manager.playButtonList.ForEach(b => b.onClick.RemoveListener(manager.OnPlay)));
			manager.toggleHelper = agreeHelper;

			manager.httpDebugToggle = Child<Toggle>("HttpDebugToggle", root.transform);
			manager.httpDebugScrollView = Child<ScrollRect>("HttpDebugScrollView", root.transform);
			manager.httpDebugText = Child<Text>("HttpDebugText", manager.httpDebugScrollView.transform);

			manager.errorPanel = Obj("ErrorPanel", root.transform);
			manager.errorText = Child<Text>("ErrorText", manager.errorPanel.transform);
			Button retry = Child<Button>("RetryButton", manager.errorPanel.transform);
			retry.onClick.AddListener(() => manager.errorPanel.SetActive(false)); // the button's other inspector call: its panel goes
			retry.onClick.AddListener(manager.OnRetry);
			manager.errorPanel.SetActive(false);

			root.SetActive(true);
		}

		/// <summary>The play button of the legal screen, the one the player taps to accept.</summary>
		public static Button LegalPlayButton()
		{
			LegalManager manager = LegalManager.Instance;
			return manager == null || manager.playButtonList.Count == 0 ? null : manager.playButtonList[0];
		}

		/// <summary>The EULA page's agree toggle, which the player checks before play takes a press.</summary>
		public static Toggle LegalAgreeToggle()
		{
			LegalManager manager = LegalManager.Instance;
			return manager == null || manager.toggleHelper == null ? null : manager.toggleHelper.GetComponent<Toggle>();
		}

		// --- Main scene: MainGameObject, ObjectLoader, cameras, canvases and the loading screens ---

		public static void BuildMainScene()
		{
			GameObject root = new GameObject("MainGameObject");
			root.SetActive(false);
			var main = root.AddComponent<MainGameObject>();
			root.AddComponent<ObjectLoader>();

			// The Gfx2D services every screen draws and takes input through.
			GameObject services = Obj("Gfx2D", root.transform);
			var masks = services.AddComponent<Gfx2DMaskManager>();
			masks.defaultMaterial = data.spriteMaterial;
			masks.defaultSprite3DMaterial = data.spriteMaterial;
			masks.defaultTextMaterial = data.textMaterial;
			services.AddComponent<Gfx2DMaterialManager>();
			services.AddComponent<Gfx2DInputManager>();

			main.mainDlcAssetHolder.asset = data.mainDlcAsset;
			main.releaseLoadingSequence = data.releaseLoadingSequence;
			main.devLoadingSequence = data.devLoadingSequence;
			main.reqManagerControllerPrefab = data.reqManagerControllerPrefab;
			main.analyticsPrefab = data.analyticsPrefab;

			Transform cams = Obj("Cameras", root.transform).transform;
			main.gameplayCamera = Cam("GameplayCamera", cams, false);
			main.gameplayCamera.tag = "MainCamera";
			main.uiCamera = Cam("UICamera", cams, false);
			main.windowCamera = Cam("WindowCamera", cams, false);
			main.messageBoxCamera = Cam("MessageBoxCamera", cams, false);
			main.tutorialCamera = Cam("TutorialCamera", cams, false);
			main.tutorialCamera2 = Cam("TutorialCamera2", cams, false);
			main.tutorialCamera3 = Cam("TutorialCamera3", cams, false);
			main.tutorialBuildingCamera = Cam("TutorialBuildingCamera", cams, false);
			main.loadingScreenCamera = Cam("LoadingScreenCamera", cams, true);
			main.fadeToBlackCamera = Cam("FadeToBlackCamera", cams, false);
			main.cinematicCamera = Cam("CinematicCamera", cams, false);

			// The game's UI canvas: the map input under everything, then the holder the HUD and windows go into.
			Gfx2DCanvas ui = Rect<Gfx2DCanvas>("UICanvas", root.transform);
			ui.theCamera = main.uiCamera;
			ui.size = new Vector2(1280f, 720f); // the canvas's reference resolution
			main.mapInputReceiver = Rect<MapInputReceiver>("MapInput", ui.transform);
			main.mapInputReceiver.maxTouchesAllowed = 2; // two fingers: the map's and the close-up's pinch
			main.uiHolder = Rect<Gfx2DRect>("UIHolder", ui.transform);
			main.debugObject = Prefabs.DebugObject(ui.transform);

			// The loading canvas: logo, disclaimer and the holder of the loading screen.
			Gfx2DCanvas loading = Rect<Gfx2DCanvas>("LoadingCanvas", root.transform);
			loading.theCamera = main.loadingScreenCamera;
			loading.size = ui.size;
			main.loadingScreenHolder = Rect<Gfx2DRect>("LoadingScreenHolder", loading.transform);
			main.gameLogo = Rect<GameLogoScreen>("GameLogo", loading.transform);
			Sprite(main.gameLogo.gameObject);
			main.gameLogo.gameObject.SetActive(false);
			main.disclaimer = Rect<DisclaimerScreen>("Disclaimer", loading.transform);
			main.disclaimer.mapInput = main.mapInputReceiver;
			Gfx2DButton agree = Area(Rect<Gfx2DButton>("AgreeButton", main.disclaimer.transform), 0.4f, 0.1f, 0.2f, 0.1f);
			agree.icon = Sprite(agree.gameObject);
			agree.onClick.AddListener(main.disclaimer.OnAgreeButton);
			main.disclaimer.gameObject.SetActive(false);

			// The fade: a black sprite whose animation calls OnFadeOut / OnFadeIn at its end, as the clip's events do.
			Gfx2DCanvas fadeCanvas = Rect<Gfx2DCanvas>("FadeCanvas", root.transform);
			fadeCanvas.theCamera = main.fadeToBlackCamera;
			fadeCanvas.size = ui.size;
			main.fadeToBlack = Rect<Gfx2DFadeToBlack>("FadeToBlack", fadeCanvas.transform);
			Sprite(main.fadeToBlack.gameObject).color = Color.black;
			main.fadeToBlack.gameObject.AddComponent<Gfx2DAnimate_Alpha>();
			Gfx2DFadeToBlack fade = main.fadeToBlack;
			fade.onFadeOutCmd.AddListener(() => fade.StartCoroutine(Fade(fade, 0f, 1f, fade.OnFadeOut)));
			fade.onFadeInCmd.AddListener(() => fade.StartCoroutine(Fade(fade, 1f, 0f, fade.OnFadeIn)));
			fade.gameObject.SetActive(false);

			root.SetActive(true);
			// What the editor does to a canvas before the scene is saved: its camera's size follows the canvas's height.
			ui.RefreshLayout();
			loading.RefreshLayout();
			fadeCanvas.RefreshLayout();
		}

		/// <summary>Stands in for the fade clip: half a second of alpha, then the animation event at its end.</summary>
		static System.Collections.IEnumerator Fade(Gfx2DFadeToBlack fade, float from, float to, Action atEnd)
		{
			const float duration = 0.5f;
			for (float t = 0f; t < duration; t += Time.deltaTime)
			{
				fade.SetFading(Mathf.Lerp(from, to, t / duration));
				yield return null;
			}
			fade.SetFading(to);
			atEnd();
		}

		/// <summary>The agree button of the disclaimer, while the disclaimer is up and not yet agreed.</summary>
		public static Gfx2DButton DisclaimerAgreeButton()
		{
			MainGameObject main = MainGameObject.Instance;
			if (main == null || main.disclaimer == null || !main.disclaimer.gameObject.activeInHierarchy || main.disclaimer.done) return null;
			return main.disclaimer.GetComponentInChildren<Gfx2DButton>();
		}

		/// <summary>True once the loading sequence has run to its end and the park's map is loaded; else why not.</summary>
		public static bool IsParkLoaded(out string state)
		{
			MainGameObject main = MainGameObject.Instance;
			if (main == null) { state = LegalManager.Instance != null ? "in the legal scene" : "no MainGameObject"; return false; }
			if (main.loadingScreen == null) { state = "loading screen not shown yet"; return false; }
			if (LevelManager.Instance == null || LevelManager.Instance.townMap == null) { state = "map not loaded"; return false; }
			if (ObjectLoader.Instance == null || ObjectLoader.Instance.enabled || !main.devLoadingSequence.IsComplete()) { state = "loading sequence running"; return false; }
			if (main.loadingScreen.gameObject.activeSelf) { state = "loading screen still open"; return false; }
			state = "park loaded";
			return true;
		}
	}
}
