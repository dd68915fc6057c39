/*
 * Runs the main screen's build menu: a header list of building categories and a content list of
 * the selected category's buildings, which are dragged onto the map to build. Open, Close, Hide
 * and Restore are forwarded to currentState, and each MainHudState subclass answers only the calls
 * that fit it by invoking an entry of Events. Start fills the header list through Init, and
 * OnPanelSelectionChanged then rebuilds the content list from the selected category. The star
 * badges on the menu follow UnlockedManager's unlocked-buildings list, which NewBuildingViewed
 * shrinks as buildings are seen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DorlaBex.Utils;

/// <summary>
/// Main screen overlay. Most calls are forwarded to currentState, which the animator's
/// MainHudStateBehavior sets on state enter and clears on exit, unless a newer state has entered.
/// </summary>
public class MainHud : Gfx2DComponent
{
	/// <summary>
	/// Hooks set in the inspector; the state classes below and the currency methods invoke them to
	/// change the HUD's visuals.
	/// </summary>
	[System.Serializable]
	public class Events
	{
		public UnityEvent	closePanelEvent;
		public UnityEvent	openPanelEvent;
		public UnityEvent	closeSubPanelEvent;
		public UnityEvent	openSubPanelEvent;
		public UnityEvent	closeAllEvent;
		public UnityEvent 	hideEvent;
		public UnityEvent	restoreEvent;
		public UnityEvent 	hideCurrenciesEvent;
		public UnityEvent	showCurrenciesEvent;
		public UnityEvent	hideAllEvent;
		public UnityEvent	showAllEvent;

		[Tooltip("Used for analytics")]
		public StringEvent onOpenCategoryMenu = new StringEvent();
	}

	public Events		events;

	/// <summary>
	/// One item per category whose showInMenu is set, in builder order.
	/// </summary>
	public Gfx2DListCtrl headerList;
	/// <summary>
	/// Holds the buildings of the selected header category and is the source of building drags.
	/// </summary>
	public Gfx2DListCtrl contentList;

	public Gfx2DRect buildingsItem;

	/// <summary>
	/// One-shot request: OnPanelSelectionChanged scrolls to this building when the next category
	/// opens, then clears it.
	/// </summary>
	[HideInInspector]
	public BuildingAsset specificBuildingSelect;

	public Gfx2DRect	questButtonStar;
	public Gfx2DRect	heroTaskButtonStar;
	public Gfx2DRect	openBuildButtonStar;
	public Gfx2DRect	workshopButtonStar;
	public Gfx2DRect	takeawayButtonStar;
	public Gfx2DRect	notificationButton;
	public NotificationHud	notificationHud;

	/// <summary>
	/// While this is null, the forwarding methods do nothing and IsOpen reports true.
	/// </summary>
	public MainHudState	currentState;

	//Windows
	public WindowIdEnum storageWindowId;
	public WindowIdEnum	heroTasksWindowId;

	public StorageDisplay	storageDisplay;

	public Animator	CurrenciesAnimator;

	/// <summary>
	/// This and the five properties below read MainGameObject's top bar and give null while there
	/// is no top bar.
	/// </summary>
	public ProductAsset	coinsProduct
	{
		get
		{
			return MainGameObject.Instance.topBar == null ? null : MainGameObject.Instance.topBar.coinsAsset;
		}
	}

	public ProductAsset	gemsProduct
	{
		get
		{
			return MainGameObject.Instance.topBar == null ? null : MainGameObject.Instance.topBar.gemsAsset;
		}
	}

	public ProductAsset	populationProduct
	{
		get
		{
			return MainGameObject.Instance.topBar == null ? null : MainGameObject.Instance.topBar.populationAsset;
		}
	}

	public Gfx2DRect	coinsItem
	{
		get
		{
			return MainGameObject.Instance.topBar == null ? null : MainGameObject.Instance.topBar.coinsItem;
		}
	}

	public Gfx2DRect	gemsItem
	{
		get
		{
			return MainGameObject.Instance.topBar == null ? null : MainGameObject.Instance.topBar.gemsItem;
		}
	}

	public Gfx2DRect	populationItem
	{
		get
		{
			return MainGameObject.Instance.topBar == null ? null : MainGameObject.Instance.topBar.populationItem;
		}
	}

	/// <summary>
	/// Makes the map input receiver the content list's drop target, so a building dragged out of
	/// the list is dropped on the map; skipped when there is no MainGameObject.
	/// </summary>
	void Awake()
	{
		if (MainGameObject.Instance != null)
		{
			contentList.dropTarget = MainGameObject.Instance.mapInputReceiver.Rect2D;
		}
	}

	/// <summary>
	/// Order here: build star from unlocked buildings, quest status refresh, notification
	/// listeners, and then the category lists through Init.
	/// </summary>
	void Start()
	{
		if (UnlockedManager.Instance != null)
		{
			openBuildButtonStar.gameObject.SetActive(UnlockedManager.Instance.unlockedBuildings.Count > 0 ? true : false);
		}

		if (QuestManager.Instance != null)
		{
			QuestManager.Instance.RefreshQuestStatusImpl();
		}

		// Any added notification shows the button; a removal hides it only once no active
		// notifications remain.
		EventManager.AddEventListener(EventManager.EventTypes.NOTIFICATION_ADDED, ShowNotificationButton);
		EventManager.AddEventListener(EventManager.EventTypes.NOTIFICATION_REMOVED, HideNotificationButton);
		if (LocalNotificationManager.Instance)
		{
			notificationButton.gameObject.SetActive(NotificationManager.Instance.activeNotifications.Count > 0 ? true : false);
		}

		Init();
	}

	private void ShowNotificationButton(object arg0)
	{
		notificationButton.gameObject.SetActive(true);
	}

	private void HideNotificationButton(object arg0)
	{
		if (NotificationManager.Instance == null)
		{
			return;
		}

		if (NotificationManager.Instance.activeNotifications.Count == 0)
		{
			notificationButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The HUD instance is fetched for the notificationHud prefab and loaded with the first
	/// notification, which is also recorded as the opened one before the HUD is made current,
	/// activated and opened.
	/// </summary>
	public void OpenNotificationHud()
	{
		NotificationHud notificationHudInstance = BuildingManager.Instance.GetBuildingHud(notificationHud) as NotificationHud;
		notificationHudInstance.notificationData = NotificationManager.Instance.GetFirstNotification();
		NotificationManager.Instance.openedNotification = notificationHudInstance.notificationData;
		BuildingManager.Instance.SetCurrentHud(notificationHudInstance);
		BuildingManager.Instance.currentHud.gameObject.SetActive(true);
		BuildingManager.Instance.currentHud.Open();
	}

	public void UpdateBuildingsNotification()
	{
		if (UnlockedManager.Instance != null)
		{
			openBuildButtonStar.gameObject.SetActive(UnlockedManager.Instance.unlockedBuildings.Count > 0 ? true : false);
		}
	}

	void Update()
	{
	}

	public bool IsHeroStarVisible()
	{
		return heroTaskButtonStar.gameObject.activeInHierarchy;
	}

	public void SetHeroTaskStar(bool visible)
	{
		heroTaskButtonStar.gameObject.SetActive(visible);
	}

	/// <summary>
	/// With no state set, the HUD counts as open.
	/// </summary>
	public bool IsOpen()
	{
		return currentState == null ? true : currentState.IsOpen();
	}

	public void Init()
	{
		if (LevelManager.Instance != null)
		{
			Init(LevelManager.Instance.builderAsset);
		}
	}

	/// <summary>
	/// The header list is cleared first, so calling Init again rebuilds the categories without
	/// duplicating them.
	/// </summary>
	public void Init(BuilderAsset builderAsset)
	{
		headerList.Clear();

		int maxBuildingsInCategory = 0;

		foreach (BuildingCategory i in builderAsset.categoryList)
		{
			if (maxBuildingsInCategory < builderAsset.categoryList.Count)
			{
				maxBuildingsInCategory = builderAsset.categoryList.Count;
			}

			if (i.showInMenu)
			{
				headerList.AddItem(new BuildingWidgetCategoryItemData(i), false);
			}
		}
	
		headerList.contentRect.RefreshLayout();

		// Fake resize content below max buildings count per category for the scroll to make sense
		headerList.OnScroll(Vector2.zero);

		contentList.CreateExtraItems(maxBuildingsInCategory);
	}

	/// <summary>
	/// Runs when a dragged content item is dropped; without item data nothing happens. Building
	/// needs both an affordable cost and passing requirements; any other case shows a message box
	/// instead.
	/// </summary>
	public void OnDropBuilding()
	{
		if (contentList.dragItem.data != null)
		{
			BuildingWidgetBuildingItemData itemData = contentList.dragItem.data as BuildingWidgetBuildingItemData;
			bool checkRequirementsFailed = !BuildingManager.Instance.CheckRequirements(itemData.building);
			if (itemData.CanAfford() && !checkRequirementsFailed)
			{
				Gfx2DRect rect = GetComponent<Gfx2DRect>();
				// The drop point is in canvas space and CreateBuilding takes screen coordinates.
				Vector2 screenCoord = rect.canvas.CanvasToScreen(contentList.dropCoord);

				// Spawn next building
				BuildingManager.Instance.CreateBuilding(screenCoord, itemData.building);

				//Close menu
				currentState.HideAll();

				UpdateCategoryStars();
			}
			else
			{
				// Affordable-but-not-met and met-but-unaffordable split here: unmet requirements
				// show the locked message, and otherwise the shortfall in main costs is shown.
				if (!checkRequirementsFailed)
				{
					WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(itemData.GetBuildCost().mainCosts, false));
				}
				else
				{
					int buildingMaxCRnt = -1;
					int buildingCRnt = -1;
					// The count on this map is constructions minus clearings; for example, 4 built
					// and 1 cleared gives 3, which with a maximum of 3 at the current level picks
					// the limit message.
					buildingCRnt = Statistics.GetBuildingCount(itemData.building.id, -1, -1, LevelManager.Instance.CurrentMapId, Statistics.BuildingOpType.construct);
					buildingMaxCRnt = itemData.building.BuildComponent.GetMaximumCountAtLevel(itemData.building, GameplayManager.Instance.player.CurrentLevel);
					buildingCRnt -= Statistics.GetBuildingCount(itemData.building.id, -1, -1, LevelManager.Instance.CurrentMapId, Statistics.BuildingOpType.clear);
	
					var messageData = new MessageBox.MessageBoxData();
					int lvlMax = itemData.building.BuildComponent.GetNextLevel(GameplayManager.Instance.player.CurrentLevel);
				
					// When GetNextLevel gives a positive level, that level becomes the message
					// parameter and the count check is skipped; when neither case holds, the
					// locked message shows with empty data.
					if (lvlMax > 0)
					{
						messageData.messageParams.Add(lvlMax.ToString());
					}
					else if (buildingCRnt >= buildingMaxCRnt)
					{
						messageData.message = "Maximum number of buildings reached";
						messageData.messageParams.Add(string.Empty);
					}
				
					WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.ActionLocked, messageData);
				}
			}
		}
	}

	public MainHudState GetCurrentState()
	{
		return currentState;
	}

	/// <summary>
	/// Ignored while the building menu runs in exclusive mode.
	/// </summary>
	public void OnButtonPressed()
	{
		if (BuildingMenu.Instance != null && BuildingMenu.Instance.exclusiveMode)
		{
			return;
		}

		Open();
	}

	public void Close()
	{
		currentState?.Close();
	}

	/// <summary>
	/// Any selected building is unselected and its menu closed first. Of the states, only
	/// MainHudState_Default acts on OpenPanel.
	/// </summary>
	public void Open()
	{
		if (BuildingManager.Instance.HasSelection())
		{
			BuildingMenu.Instance.Close();
			BuildingManager.Instance.UnselectCurrentBuilding();
		}

		UpdateCategoryStars();
		currentState?.OpenPanel();
	}

	/// <summary>
	/// Does nothing without a current state, a content list or a selected category.
	/// </summary>
	public void OnPanelSelectionChanged()
	{
		if (currentState == null)
		{
			return;
		}

		if (contentList == null)
		{
			return;
		}

		BuildingWidgetCategoryItemData headerData = headerList.GetSelectedItemData() as BuildingWidgetCategoryItemData;
		if (headerData == null)
		{
			return;
		}

		contentList.Clear();
		foreach (BuildingAsset asset in headerData.category.buildingList)
		{
			contentList.AddItem(new BuildingWidgetBuildingItemData(asset), true);
		}

		contentList.Refresh();

		int index = 0;
		if (specificBuildingSelect == null)
		{
			// With no specific request, the later of the first new and the first available
			// building wins; for example, new at 4 and available at 1 scrolls to item 4. Both
			// helpers fall back to 0.
			index = Mathf.Max(GetNewBuildingIndex(headerData.category), GetFirstAvailableBuilding(headerData.category));
		}
		else
		{
			index = GetBuildingIndex(headerData.category, specificBuildingSelect);
			specificBuildingSelect = null;
		}

		float scrollValue = contentList.GetItemScrollOffset(index);
		contentList.SetScrollPos(scrollValue);

		// Only MainHudState_PanelOpen raises the sub-panel event; in other states this call does
		// nothing.
		currentState.OpenSubPanel();

		events.onOpenCategoryMenu.Invoke(headerData.category.id);
		Statistics.OnEventBuildingPanelOpen(headerData.category.id);
	}

	/// <summary>
	/// Gives 0 when the building is not in the category, so the list scrolls to its start.
	/// </summary>
	int GetBuildingIndex(BuildingCategory category, BuildingAsset building)
	{
		for (int i = 0; i < category.buildingList.Count; i++)
		{
			if (category.buildingList[i] == building)
			{
				return i;
			}
		}

		return 0;
	}

	public void OpenSubPanel(int index)
	{
		headerList.SelectItem(index, true);
	}

	/// <summary>
	/// First building whose requirements pass, or 0 when none do.
	/// </summary>
	int GetFirstAvailableBuilding(BuildingCategory category)
	{
		for (int i = 0; i < category.buildingList.Count; i++)
		{
			if (BuildingManager.Instance.CheckRequirements(category.buildingList[i]))
			{
				return i;
			}
		}

		return 0;
	}

	/// <summary>
	/// The last tooltip opened, kept so OnLongPressEnd can close it.
	/// </summary>
	TooltipWidget tooltipWidget;
	/// <summary>
	/// Only buildings with a simple production component get a tooltip, shown under the pressed
	/// item.
	/// </summary>
	public void OnLongPressBuilding()
	{
		BuildingWidgetBuildingItemData selectedData = contentList.GetSelectedItemData() as BuildingWidgetBuildingItemData;
		Gfx2DListItem selectedItem = selectedData != null ? contentList.GetItem(selectedData.itemIndex) : null;

		if (selectedData != null && selectedItem != null)
		{
			BuildingAsset asset = selectedData.building;
			if (asset.GetSubAsset<BuildingComponentAsset_ProdSimple>() != null)
			{
				tooltipWidget = WindowManager.Instance.GetTooltipWidget(typeof(TooltipWidget_Building));
				// Local position and scale are read before reparenting and written back after it,
				// so the tooltip keeps its own offset and size under the new parent item.
				Vector3 pos = tooltipWidget.transform.localPosition;
				Vector3 scale = tooltipWidget.transform.localScale;
				tooltipWidget.Rect2D.SetParent(selectedItem.Rect2D);
				tooltipWidget.transform.localPosition = pos;
				tooltipWidget.transform.localScale = scale;
				tooltipWidget.Rect2D.UpdateFromTransformRecursive();
				tooltipWidget.Open();
				(tooltipWidget as TooltipWidget_Building).SetBuildingAsset(asset);
				selectedItem.Rect2D.RefreshLayout(false);
			}
		}
	}

	public void OnLongPressEnd()
	{
		if (tooltipWidget != null)
		{
			tooltipWidget.Close();
		}
	}

	public void Hide()
	{
		currentState?.Hide();
	}

	public void Restore()
	{
		currentState?.Restore();
	}

	/// <summary>
	/// This and the other window openers below do nothing while any window is open.
	/// </summary>
	public void OnOpenStorageWindow()
	{
		if (!WindowManager.Instance.HasWindowOpened())
		{
			WindowManager.Instance.OpenWindow(storageWindowId.Value, 0);
		}
	}

	public void OnOpenWorkshopWindow()
	{
		if (!WindowManager.Instance.HasWindowOpened())
		{
			BuildingManager.Instance.workshopBuildingInstance.OnTap();
		}
	}

	public void OnOpenHeroTasksWindow()
	{
		if (!WindowManager.Instance.HasWindowOpened())
		{
			WindowManager.Instance.OpenWindow(heroTasksWindowId.Value, 0);
		}
	}

	public void OnOpenTakeawayWindow()
	{
		if (!WindowManager.Instance.HasWindowOpened())
		{
			BuildingManager.Instance.takeawayBuildingInstance.OnTap();
		}
	}

	public void OnOpenSupplyWindow()
	{
		if (!WindowManager.Instance.HasWindowOpened())
		{
			SupplyManager.Instance.suppliesBuildingInstance.OnTap();
		}
	}

	public void SetQuestStarButton(bool visible)
	{
		// Only this star is null-checked; the others are used without a check.
		if (questButtonStar)
		{
			questButtonStar.gameObject.SetActive(visible);
		}
	}

	public void SetNewBuildingsStar()
	{
		openBuildButtonStar.gameObject.SetActive(UnlockedManager.Instance.unlockedBuildings.Count > 0 ? true : false);
		UpdateCategoryStars();
	}

	public void UpdateCategoryStars()
	{
		// Each header item shows its star when any building of its category is still in the
		// unlocked list.
		foreach (Gfx2DListItem obj in headerList.itemList)
		{
			BuildingWidgetCategoryItem item = (BuildingWidgetCategoryItem)obj;
			if (item)
			{
				item.categoryStar.gameObject.SetActive(NewBuildingsInCategory(((BuildingWidgetCategoryItemData)item.data).category));
			}
		}
	}

	public bool NewBuildingsInCategory(BuildingCategory category)
	{
		foreach (BuildingAsset building in category.buildingList)
		{
			if (UnlockedManager.Instance.unlockedBuildings.Contains(building))
			{
				return true;
			}
		}

		return false;
	}

	public bool IsNewBuilding(BuildingAsset building)
	{
		if (UnlockedManager.Instance.unlockedBuildings.Contains(building))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only unlocked buildings are marked as seen; both the build star and the category stars are
	/// then recomputed.
	/// </summary>
	public void NewBuildingViewed(BuildingAsset building)
	{
		if (UnlockedManager.Instance.unlockedBuildings.Contains(building))
		{	
			UnlockedManager.Instance.BuildingSeen(building);
			SetNewBuildingsStar();
		}
	}

	/// <summary>
	/// Index of the category's first building still in the unlocked list, or 0.
	/// </summary>
	public int GetNewBuildingIndex(BuildingCategory category)
	{
		for (int i = 0; i < category.buildingList.Count; i++)
		{
			if (UnlockedManager.Instance.unlockedBuildings.Contains(category.buildingList[i]))
			{
				return i;
			}
		}

		return 0;
	}

	public void HideCurrenciesUI()
	{
		// Extra check because we don't want the currencies UI visible in the Supply window
		if (BuildingManager.Instance.currentHud == null || BuildingManager.Instance.currentHud.GetType() != typeof(SuppliesHud))
		{
			events.hideCurrenciesEvent.Invoke();
		}
	}

	public void ShowCurrenciesUI()
	{
		events.showCurrenciesEvent.Invoke();
	}

	public void HideAll()
	{
	}

	public void ShowAll()
	{
	}
}

/// <summary>
/// Animator behaviour that hands the current HUD state to MainHud on enter and clears it on exit,
/// unless a newer state has entered.
/// </summary>
public class MainHudStateBehavior : StateMachineBehaviour
{
	/// <summary>
	/// Gives the state object to enter; GetObject is called again on every enter.
	/// </summary>
	public SubclassPropertyMainHudState mainHudState;
	public DroneLogic	drone { get; set; }
	// The state made on enter; OnExitState clears currentState only while it is still this one.
	MainHudState		m_state;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		drone = animator.GetComponent<DroneLogic>();
		m_state = mainHudState.GetObject();
		m_state.OnEnterState();
	}

	/// <summary>
	/// The exit goes through OnExitState, which leaves a newer state in place.
	/// </summary>
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		m_state.OnExitState();
	}
};

/// <summary>
/// Every call is a no-op except HideAll, which raises hideAllEvent; the base reports closed.
/// mainHud is looked up through MainGameObject on each access.
/// </summary>
public class MainHudState
{
	public virtual void Close() { }
	public virtual void OpenPanel() { }
	public virtual void ClosePanel() { }
	public virtual void OpenSubPanel() { }
	public virtual void CloseSubPanel() { }
	public virtual void CloseAll() { }
	public virtual void Hide() { }
	public virtual void HideAll() { mainHud.events.hideAllEvent.Invoke(); }
	public virtual void Restore() { }

	public virtual bool IsOpen() { return false; }

	public MainHud mainHud
	{
		get
		{
			return MainGameObject.Instance != null ? MainGameObject.Instance.hudObject : null;
		}
	}

	public void OnEnterState()
	{
		// An exit that runs after the next state's enter leaves that newer state in place.
		mainHud.currentState = this;
	}

	public void OnExitState()
	{
		if (mainHud.currentState == this)
		{
			mainHud.currentState = null;
		}
	}
};

public class MainHudState_Default : MainHudState
{
	public override void OpenPanel()
	{
		// The header selection is cleared before the panel opens, so it opens with no category
		// chosen.
		mainHud.headerList.SelectedIndex = -1;
		mainHud.events.openPanelEvent.Invoke();
	}

	public override void Hide()
	{
		mainHud.events.hideEvent.Invoke();
	}
};

public class MainHudState_PanelOpen : MainHudState
{
	public override void ClosePanel()
	{
		mainHud.events.closePanelEvent.Invoke();
	}

	/// <summary>
	/// In this state, closing means closing the category panel.
	/// </summary>
	public override void Close()
	{
		ClosePanel();
	}

	public override void OpenSubPanel()
	{
		mainHud.events.openSubPanelEvent.Invoke();
	}

	public override bool IsOpen()
	{
		return true;
	}
};

public class MainHudState_SubPanelOpen : MainHudState
{
	/// <summary>
	/// Closing here closes only the sub panel; CloseAll raises the separate event that closes
	/// everything.
	/// </summary>
	public override void Close()
	{
		CloseSubPanel();
	}

	public override void CloseSubPanel()
	{
		mainHud.events.closeSubPanelEvent.Invoke();
	}

	public override void CloseAll()
	{
		mainHud.events.closeAllEvent.Invoke();
	}

	public override bool IsOpen()
	{
		return true;
	}
};

public class MainHudState_Hidden : MainHudState
{
	/// <summary>
	/// Also shows the currencies again, which HideCurrenciesUI may have hidden, for example through
	/// ParkInfo.Open.
	/// </summary>
	public override void Restore()
	{
		mainHud.events.restoreEvent.Invoke();
		mainHud.events.showCurrenciesEvent.Invoke();
	}
};
