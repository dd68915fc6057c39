using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Runs the tutorials: picks the next TutorialAsset offered by a registered TutorialItem, plays its
/// pages through the TutorialWidget, keeps each tutorial's progress in tutorial.json under
/// persistentDataPath, and turns tutorial events into the one-shot delegates the game logic calls.
/// </summary>
public class TutorialManager : ManagerBase
{
	public delegate void TutorialDelegate();
	public delegate void PlacementDelegate(bool bValid);

	/// <summary>
	/// Progress of one tutorial: the page reached at the last save point, or -1 once it is done.
	/// </summary>
	[Serializable]
	public class TutorialData
	{
		public string id;
		public int stage;
	}

	[Serializable]
	public class SaveData
	{
		public bool skipTutorial;
		public List<TutorialData> tutorialList = new List<TutorialData>();
	}

	/// <summary>
	/// The game moment a tutorial event makes the tutorial wait for; each one arms the delegate of
	/// the same name.
	/// </summary>
	public enum TriggerEnum
	{
		none,
		buildingCorrectPlacement,
		buildingFinished,
		orangeJuiceCompleted,
		courierOrderComplete,
		courierCargoFull,
		coinsReady,
		hudAnimationOpen,
		guestArrived,
		droneArrival,
		collectAvailable,
		animationEnter,
		animationExit,
		workshopOrderCompleteAnimationDone,
		terminate,
		speedupWorkshopOrder,
		minigameCollect,
		collectComplete,
	}

	/// <summary>
	/// What a tutorial event does. When the armed trigger fires, a suspended tutorial comes back on
	/// its current page; otherwise the tutorial moves to the next page.
	/// </summary>
	[Serializable]
	public class TutorialEventData
	{
		public TutorialEventIdEnum eventId;
		public TriggerEnum trigger;
		/// <summary>
		/// Hides the tutorial at the end of the frame, until the trigger or ResumeTutorial.
		/// </summary>
		public bool suspend;
		public UnityEvent onEvent;
	}

	public List<TutorialEventData> tutorialEvents = new List<TutorialEventData>();

	public TutorialItem TutorialTemplate;
	public TutorialStarter tutorialStarter;
	public float TutorialStartDelay = 1.0f;

	public int defaultLayer;
	public int gfx2DLayer;
	public int tutorialLayer;
	public int tutorialBuildingLayer;

	/// <summary>
	/// Map cell the camera focuses on once the buildings are loaded.
	/// </summary>
	public int EntranceCelFocus;

	public TutorialBuildingIdEnum buildingPlacementPlaceHolderID;
	public TutorialBuildingIdEnum buildingAdvProdPlaceHolderID;

	[NonSerialized]
	public bool initialized;
	[NonSerialized]
	public bool SkipTutorial;
	[NonSerialized]
	public List<TutorialData> tutorialList = new List<TutorialData>();
	[NonSerialized]
	public List<BuildingComponent_Tutorial> tutorialdBuildingList = new List<BuildingComponent_Tutorial>();
	[NonSerialized]
	public HeroActor heroActor;
	[NonSerialized]
	public TestActor currentActor;

	// One-shot callbacks: the game calls one when its moment comes, then clears it.
	public PlacementDelegate buildingCorrectPlacementDelegate;
	public TutorialDelegate buildingFinishedTutorialDelegate;
	public TutorialDelegate orangeJuiceCompletedTutorialDelegate;
	public TutorialDelegate onCourierOrderCompleteTutorialDelegate;
	public TutorialDelegate onCourierCargoFullTutorialDelegate;
	public TutorialDelegate onCoinsReadyDelegate;
	public TutorialDelegate hudAnimationOpen;
	public TutorialDelegate guestArrivedTutorialDelegate;
	public TutorialDelegate droneArivalDelegate;
	public TutorialDelegate collectAvailableTutorialDelegate;
	public TutorialDelegate animationEnterDelegate;
	public TutorialDelegate animationExitDelegate;
	public TutorialDelegate OnWorkshopOrderCompleteAnimationDone;
	public TutorialDelegate OnTerminateTutorialDelegate;
	public TutorialDelegate OnSpeedupWorkshopOrder;
	public TutorialDelegate OnMinigameCollectDelegate;
	TutorialDelegate m_collectCompleteDelegate;

	List<TutorialItem> m_itemList = new List<TutorialItem>();
	TutorialAsset m_currentTutorial;
	TutorialItem m_startItem;
	int m_currentStage = -1;
	bool m_bStarted;
	bool m_bSuspended;
	bool m_bShown;
	TutorialWidget m_widget;

	static TutorialManager ms_instance;
	public static TutorialManager Instance { get { return ms_instance; } }

	public static string FileName
	{
		get { return Application.persistentDataPath + "/tutorial.json"; }
	}

	/// <summary>
	/// Page events compare against this id: it is the event enum's default, meaning no event.
	/// </summary>
	public string nullTutorialItemId
	{
		get { return DynamicEnum<TEnumTutorialEventId>.DefaultValue; }
	}

	TutorialWidget Widget
	{
		get
		{
			if (m_widget == null && MainGameObject.Instance != null && MainGameObject.Instance.tutorialWidget != null)
			{
				m_widget = MainGameObject.Instance.tutorialWidget.GetComponent<TutorialWidget>();
			}
			return m_widget;
		}
	}

	void Awake()
	{
		if (ms_instance == null)
		{
			ms_instance = this;
		}
		else if (ms_instance != this)
		{
			Destroy(this);
		}
	}

	void OnDestroy()
	{
		if (ms_instance == this)
		{
			ms_instance = null;
		}
	}

	/// <summary>
	/// Loads the saved progress and registers the items already enabled, then calls onInitDone.
	/// </summary>
	public void Init(UnityAction onInitDone)
	{
		Load();
		initialized = true;
		foreach (TutorialItem item in FindObjectsOfType<TutorialItem>())
		{
			item.RegisterItem(false);
		}
		if (onInitDone != null)
		{
			onInitDone();
		}
	}

	public void Load()
	{
		if (System.IO.File.Exists(FileName))
		{
			SaveData data = JsonUtility.FromJson<SaveData>(System.IO.File.ReadAllText(FileName));
			tutorialList = data.tutorialList ?? new List<TutorialData>();
			SkipTutorial = data.skipTutorial;
		}
	}

	public void Save()
	{
		SaveData data = new SaveData();
		data.skipTutorial = SkipTutorial;
		data.tutorialList = tutorialList;
		System.IO.File.WriteAllText(FileName, JsonUtility.ToJson(data, true));
	}

	public static bool HasActiveTutorial()
	{
		return ms_instance != null && ms_instance.m_currentTutorial != null;
	}

	/// <summary>
	/// The page index of the running tutorial, -1 when none runs.
	/// </summary>
	public int GetCurrentTutorialStage()
	{
		return m_currentTutorial != null ? m_currentStage : -1;
	}

	/// <summary>
	/// The item the current page points at; null without a tutorial or a registered item.
	/// </summary>
	public TutorialItem GetCurrentTutorialItem()
	{
		if (m_currentTutorial == null || m_currentStage < 0 || m_currentStage >= m_currentTutorial.pageList.Count)
		{
			return null;
		}
		return GetItem(m_currentTutorial.pageList[m_currentStage].itemId.Value);
	}

	/// <summary>
	/// Several items may share an id; the last one registered wins.
	/// </summary>
	public TutorialItem GetItem(string itemId)
	{
		if (itemId == DynamicEnum<TEnumTypeTutorialItemId>.DefaultValue)
		{
			return null;
		}
		return m_itemList.FindLast(x => x != null && !ReferenceEquals(x.itemId, null) && x.itemId.Value == itemId);
	}

	/// <summary>
	/// An item offering a tutorial gets its progress entry at once, so it is not launched twice.
	/// </summary>
	public void RegisterItem(TutorialItem item, string itemId, out bool bRegistered)
	{
		bRegistered = false;
		if (item == null || itemId == DynamicEnum<TEnumTypeTutorialItemId>.DefaultValue)
		{
			return;
		}
		m_itemList.RemoveAll(x => x == null);
		if (!m_itemList.Contains(item))
		{
			m_itemList.Add(item);
		}
		bRegistered = true;

		if (item.tutorialAsset != null)
		{
			GetData(item.tutorialAsset);
			if (m_bStarted && !m_bSuspended)
			{
				TryStartNext();
			}
		}
	}

	public void UnregisterItem(TutorialItem item, string itemId)
	{
		m_itemList.Remove(item);
	}

	public void RegisterBuilding(BuildingComponent_Tutorial building)
	{
		tutorialdBuildingList.RemoveAll(x => x == null);
		if (!tutorialdBuildingList.Contains(building))
		{
			tutorialdBuildingList.Add(building);
		}
	}

	public BuildingComponent_Tutorial GetBuildingInstance(string tutorialBuildingId)
	{
		return tutorialdBuildingList.Find(x => x != null && x.GetTutorialId() == tutorialBuildingId);
	}

	/// <summary>
	/// Picks the tutorial to run but keeps it hidden until ResumeTutorial.
	/// </summary>
	public void StartTutorial()
	{
		m_bStarted = true;
		m_bSuspended = true;
		TryStartNext();
	}

	public void SuspendTutorial()
	{
		m_bSuspended = true;
		if (m_bShown && Widget != null && Widget.gameObject.activeSelf)
		{
			Widget.Suspend();
		}
	}

	/// <summary>
	/// Shows the current tutorial again, or starts the next one waiting.
	/// </summary>
	public void ResumeTutorial()
	{
		m_bSuspended = false;
		if (m_currentTutorial == null)
		{
			TryStartNext();
		}
		else if (!m_bShown)
		{
			Show();
		}
		else if (Widget != null && !Widget.gameObject.activeSelf)
		{
			Widget.Resume();
			// Rebuilds the page next frame, which highlights its items again.
			Widget.forceUpdate = true;
		}
	}

	public void EnableInput()
	{
		if (Gfx2DInputManager.Instance != null)
		{
			Gfx2DInputManager.Instance.EnableInput();
		}
	}

	public void DisableInput()
	{
		if (Gfx2DInputManager.Instance != null)
		{
			Gfx2DInputManager.Instance.DisableInput();
		}
	}

	/// <summary>
	/// Calls onBegin now, then onEnd and onDone after fSeconds; any of them may be null.
	/// </summary>
	public void CallAfterSeconds(float fSeconds, UnityAction onBegin, UnityAction onEnd, UnityAction onDone)
	{
		StartCoroutine(CoCallAfterSeconds(fSeconds, onBegin, onEnd, onDone));
	}

	IEnumerator CoCallAfterSeconds(float fSeconds, UnityAction onBegin, UnityAction onEnd, UnityAction onDone)
	{
		if (onBegin != null)
		{
			onBegin();
		}
		yield return new WaitForSeconds(fSeconds);
		if (onEnd != null)
		{
			onEnd();
		}
		if (onDone != null)
		{
			onDone();
		}
	}

	/// <summary>
	/// Passes a game event to the shown page, which moves on when it waits for that input.
	/// </summary>
	public void OnEventFromLogic(TutorialAsset.InputType inputType)
	{
		if (m_currentTutorial != null && m_bShown && Widget != null && Widget.gameObject.activeSelf)
		{
			Widget.OnEventFromLogic(inputType);
		}
	}

	/// <summary>
	/// Called by the widget for each new page; a save point stores the page as the tutorial's
	/// progress.
	/// </summary>
	public void OnTutorialUpdate(int stage, bool savePoint)
	{
		m_currentStage = stage;
		if (savePoint && m_currentTutorial != null)
		{
			GetData(m_currentTutorial).stage = stage;
			Save();
		}
	}

	public void OnTutorialEvent(string eventId)
	{
		TutorialEventData eventData = tutorialEvents.Find(x => x.eventId.Value == eventId);
		if (eventData == null)
		{
			return;
		}
		if (eventData.onEvent != null)
		{
			eventData.onEvent.Invoke();
		}
		if (m_currentTutorial == null)
		{
			return;
		}
		Arm(eventData.trigger);
		if (eventData.suspend)
		{
			m_bSuspended = true;
			StartCoroutine(CoSuspend());
		}
	}

	/// <summary>
	/// Waits for the widget to finish the page it is building before hiding it.
	/// </summary>
	IEnumerator CoSuspend()
	{
		yield return new WaitForEndOfFrame();
		if (m_bSuspended)
		{
			SuspendTutorial();
		}
	}

	/// <summary>
	/// Called by the widget when the last page ends or the tutorial is skipped: the tutorial is
	/// stored as done and the next one waiting starts next frame. A skip also stops later
	/// tutorials.
	/// </summary>
	public void OnTutorialEnd()
	{
		TutorialAsset asset = m_currentTutorial;
		TutorialItem item = m_startItem;
		m_currentTutorial = null;
		m_startItem = null;
		m_currentStage = -1;
		m_bShown = false;
		ClearDelegates();

		if (asset != null)
		{
			GetData(asset).stage = -1;
		}
		Save();

		if (item != null)
		{
			item.CallOnTutorialEnd();
			// Items spawned for a tutorial, or kept under the starter for it, go with it.
			if (!item.Persistent && tutorialStarter != null && item.transform.parent == tutorialStarter.transform)
			{
				tutorialStarter.itemList.Remove(item);
				Destroy(item.gameObject);
			}
		}

		if (asset != null && !SkipTutorial && asset.OnFinishTutorial.Value != asset.nullEventId.Value)
		{
			OnTutorialEvent(asset.OnFinishTutorial.Value);
		}
		StartCoroutine(CoStartNext());
	}

	/// <summary>
	/// Waits a frame: the widget is still closing the ended tutorial and destroys its helpers.
	/// </summary>
	IEnumerator CoStartNext()
	{
		yield return null;
		TryStartNext();
	}

	public static void TriggerButtonPresset(GameObject button)
	{
		if (!HasActiveTutorial())
		{
			return;
		}
		TutorialItem item = button.GetComponent<TutorialItem>();
		TutorialItem current = ms_instance.GetCurrentTutorialItem();
		if (item != null && current != null && item.itemId == current.itemId)
		{
			ms_instance.OnEventFromLogic(TutorialAsset.InputType.buttonPressed);
		}
	}

	public static void TriggerTimerComplete()
	{
		if (HasActiveTutorial())
		{
			ms_instance.OnEventFromLogic(TutorialAsset.InputType.timerComplete);
		}
	}

	public static void TriggerCollectComplete()
	{
		if (ms_instance != null && ms_instance.m_collectCompleteDelegate != null)
		{
			TutorialDelegate callback = ms_instance.m_collectCompleteDelegate;
			ms_instance.m_collectCompleteDelegate = null;
			callback();
		}
	}

	TutorialData GetData(TutorialAsset asset)
	{
		TutorialData data = tutorialList.Find(x => x.id == asset.id.Value);
		if (data == null)
		{
			data = new TutorialData();
			data.id = asset.id.Value;
			tutorialList.Add(data);
		}
		return data;
	}

	bool IsCompleted(TutorialAsset asset)
	{
		TutorialData data = tutorialList.Find(x => x.id == asset.id.Value);
		return data != null && data.stage < 0;
	}

	/// <summary>
	/// An item's tutorial may start once it is not done, the player has the item's unlock level
	/// and every dependency is in its expected state.
	/// </summary>
	bool CanStart(TutorialItem item)
	{
		if (item == null || item.tutorialAsset == null || IsCompleted(item.tutorialAsset))
		{
			return false;
		}
		if (GameplayManager.Instance != null && GameplayManager.Instance.player.CurrentLevel < item.unlockLevel)
		{
			return false;
		}
		foreach (TutorialAsset.TutorialDependecy dependency in item.tutorialAsset.otherDependencies)
		{
			if (dependency.TutorialAsset != null && IsCompleted(dependency.TutorialAsset) != dependency.isCompleted)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The starter's items come first, in child order, then the registered ones in registration
	/// order.
	/// </summary>
	void TryStartNext()
	{
		while (m_currentTutorial == null && initialized && !SkipTutorial)
		{
			TutorialItem item = tutorialStarter != null ? tutorialStarter.itemList.Find(CanStart) : null;
			if (item == null)
			{
				item = m_itemList.Find(CanStart);
			}
			if (item == null)
			{
				return;
			}
			Begin(item);
		}
		if (m_currentTutorial != null && !m_bSuspended && !m_bShown)
		{
			Show();
		}
	}

	/// <summary>
	/// Resumes at the saved page; past page 0, pages marked skipOnResume are passed over. A
	/// tutorial with no page left is stored as done at once.
	/// </summary>
	void Begin(TutorialItem item)
	{
		TutorialData data = GetData(item.tutorialAsset);
		List<TutorialAsset.TutorialPage> pageList = item.tutorialAsset.pageList;
		int stage = data.stage;
		while (stage > 0 && stage < pageList.Count && pageList[stage].skipOnResume)
		{
			stage++;
		}
		if (stage >= pageList.Count)
		{
			data.stage = -1;
			Save();
			return;
		}

		m_currentTutorial = item.tutorialAsset;
		m_startItem = item;
		m_currentStage = stage;
		m_bShown = false;
		item.OnStartTutorial();
		item.CallOnTutorialStart();
	}

	/// <summary>
	/// The first page's load event fires here, as the widget fires it for the later pages.
	/// </summary>
	void Show()
	{
		if (Widget == null)
		{
			return;
		}
		m_bShown = true;
		string onLoadEventId = m_currentTutorial.pageList[m_currentStage].onLoadEventId.Value;
		if (onLoadEventId != nullTutorialItemId)
		{
			OnTutorialEvent(onLoadEventId);
		}
		Widget.ShowTutorial(m_currentTutorial, m_currentStage);
	}

	/// <summary>
	/// A suspended tutorial comes back on its page; a shown one moves to the next page.
	/// </summary>
	void OnTrigger()
	{
		if (m_currentTutorial == null)
		{
			return;
		}
		if (m_bSuspended)
		{
			ResumeTutorial();
		}
		else if (m_bShown && Widget != null)
		{
			Widget.OnNextStage();
		}
	}

	void OnCorrectPlacement(bool bValid)
	{
		if (bValid)
		{
			buildingCorrectPlacementDelegate = null;
			OnTrigger();
		}
	}

	void Arm(TriggerEnum trigger)
	{
		switch (trigger)
		{
			case TriggerEnum.buildingCorrectPlacement: buildingCorrectPlacementDelegate = OnCorrectPlacement; break;
			case TriggerEnum.buildingFinished: buildingFinishedTutorialDelegate = OnTrigger; break;
			case TriggerEnum.orangeJuiceCompleted: orangeJuiceCompletedTutorialDelegate = OnTrigger; break;
			case TriggerEnum.courierOrderComplete: onCourierOrderCompleteTutorialDelegate = OnTrigger; break;
			case TriggerEnum.courierCargoFull: onCourierCargoFullTutorialDelegate = OnTrigger; break;
			case TriggerEnum.coinsReady: onCoinsReadyDelegate = OnTrigger; break;
			case TriggerEnum.hudAnimationOpen: hudAnimationOpen = OnTrigger; break;
			case TriggerEnum.guestArrived: guestArrivedTutorialDelegate = OnTrigger; break;
			case TriggerEnum.droneArrival: droneArivalDelegate = OnTrigger; break;
			case TriggerEnum.collectAvailable: collectAvailableTutorialDelegate = OnTrigger; break;
			case TriggerEnum.animationEnter: animationEnterDelegate = OnTrigger; break;
			case TriggerEnum.animationExit: animationExitDelegate = OnTrigger; break;
			case TriggerEnum.workshopOrderCompleteAnimationDone: OnWorkshopOrderCompleteAnimationDone = OnTrigger; break;
			case TriggerEnum.terminate: OnTerminateTutorialDelegate = OnTrigger; break;
			case TriggerEnum.speedupWorkshopOrder: OnSpeedupWorkshopOrder = OnTrigger; break;
			case TriggerEnum.minigameCollect: OnMinigameCollectDelegate = OnTrigger; break;
			case TriggerEnum.collectComplete: m_collectCompleteDelegate = OnTrigger; break;
			default: break;
		}
	}

	void ClearDelegates()
	{
		buildingCorrectPlacementDelegate = null;
		buildingFinishedTutorialDelegate = null;
		orangeJuiceCompletedTutorialDelegate = null;
		onCourierOrderCompleteTutorialDelegate = null;
		onCourierCargoFullTutorialDelegate = null;
		onCoinsReadyDelegate = null;
		hudAnimationOpen = null;
		guestArrivedTutorialDelegate = null;
		droneArivalDelegate = null;
		collectAvailableTutorialDelegate = null;
		animationEnterDelegate = null;
		animationExitDelegate = null;
		OnWorkshopOrderCompleteAnimationDone = null;
		OnTerminateTutorialDelegate = null;
		OnSpeedupWorkshopOrder = null;
		OnMinigameCollectDelegate = null;
		m_collectCompleteDelegate = null;
	}
}
