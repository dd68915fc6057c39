/*
 * Keeps the set of placed building instances for the current map and drives the gameplay camera.
 * Buildings enter the set from saved BuildingInfo records in OnLoad or from player drops in
 * CreateBuilding, and leave it through sell, remove, upgrade and downgrade. A placement or move
 * session shares m_tempBuilding, the selected building and m_bAllowMoving, opens in
 * CreateBuildingImpl or OnMenuMove, and closes in OnMenuAccept or OnMenuReject. Touch input
 * arrives through OnReceiveInput, which copies up to two input channels and switches
 * m_mapCameraState; LateUpdate then advances that state every frame, but only after OnAfterLoad
 * has set canProcessInputEvents. Building plates and fireworks are recycled through small pools.
 */
using System;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;

public class BuildingManager : ManagerBase
{
    /// <summary>
    /// Callback run by LateUpdate when a focus move ends. On the frame it runs it is cleared and
    /// the state stays State_CameraCloseUp, so the state only returns to State_Idle on the next
    /// LateUpdate, unless the callback has started another focus in the meantime.
    /// </summary>
    public delegate void FocusEndDelegate();

    /// <summary>
    /// Built lazily by InitBuildingStateSearchList from the temporary, normal, building, move and
    /// hazard entries of buildingStates. partialState and disabledState are not in it, so
    /// GetStateData returns null for those states and GetMenuItems then uses the building's own
    /// menu.
    /// </summary>
    private List<BuildingStateData> m_buildingStateSearchList;

    /// <summary>
    /// Every instance this manager has created or loaded and not yet removed. AddToBuildingList
    /// asserts that no instance is added twice. shopsList holds the subset whose asset has a
    /// BuildingComponentAsset_ProdAdvanced sub-asset.
    /// </summary>
    public List<BuildingInstance> buildingList = new List<BuildingInstance>();
    private List<BuildingInstance> shopsList = new List<BuildingInstance>();

    /// <summary>
    /// Rebuilt by SelectBuilding only when the newly selected building has a ProdAdvanced component
    /// asset. SetNewProductionBuildingSelected cycles through it.
    /// </summary>
    public List<BuildingInstance> productionBuildingInstances = new List<BuildingInstance>();

    #region SERIALIZED VARIABLES

    public BuildingStates buildingStates;

    public Sprite waitingSprite;

    public Sprite advProdBkgSprite;
    public Sprite simpleProdBkgSprite;
    public Sprite simpleProdTimerFadedBkgSprite;
    public Sprite simpleProdTimeRemainigBkgSprite;
    public Sprite simpleProdTimeCompleteBkgSprite;

    public Sprite serviceBuildingHasMaterialsSprite;
    public Sprite serviceBuildingMissingMaterialsSprite;

    public Sprite buildBkgSprite;
    public Sprite debrisBkgSprite;

    public Sprite disabledSprite;
    public Sprite disabledBkgSprite;

    public float freeSpeedupTime = 15;

    /// <summary>
    /// The menu button that is enabled or disabled according to placement validity in
    /// CreateBuildingImpl, DragBuilding and OnMenuRotate.
    /// </summary>
    public MenuItemIdEnum confirmButtonId;
    public MenuItemIdEnum skipButtonId;
    public TerrainTypeEnum roadCellType;
    public TerrainTypeEnum waterCellType;

    public Vector4 cameraPadding;

    /// <summary>
    /// Bounds on m_currentScale and on the orthographic size, applied in UpdateCameraScale,
    /// SetScale and Resize.
    /// </summary>
    public float minSize = 1;
    public float maxSize = 8;
    /// <summary>
    /// Multiplied by the orthographic size to get the margin that the view centre keeps from the
    /// map edge. For example, with size 5 and 3 tiles the margin is 15 world units, so zooming out
    /// moves the allowed area inward.
    /// </summary>
    public float cameraTiles = 3;
    /// <summary>
    /// Awake resets a value of zero or less to 5. OnLoad yields whenever the building index is a
    /// multiple of it, so with 5 it yields after buildings 0, 5, 10 and so on.
    /// </summary>
    public int buildingsLoadedPerFrame = 5;
    /// <summary>
    /// Orthographic size set by InitCamera, and the divisor that ChangeScaleBuildingPlates uses to
    /// turn zoom into plate scale.
    /// </summary>
    public float refOrthoScale = 5;
    public float refPerspectiveScale = 10;
    /// <summary>
    /// InitCamera places the camera this far from the world origin, back along its forward axis.
    /// </summary>
    public float orthoCamDist = 50;

    /// <summary>
    /// Base duration of a focus move in seconds. The focus methods multiply it by
    /// cameraSpeedMultiplier when that is positive, so a multiplier of 2 doubles the duration.
    /// </summary>
    public float selectionTime = 0.5f;
    public float rotationAdjustTime = 0.5f;
    /// <summary>
    /// Lower (x) and upper (y) limits of plate scale. With scale 10 and refOrthoScale 5 the ratio
    /// is 2, which is then clamped into this range.
    /// </summary>
    public Vector2 m_minMaxBuildingPlateScale;

    /// <summary>
    /// Inertia lasts this many seconds. It starts only when the averaged drag speed is above
    /// cameraSpeedTreshold.
    /// </summary>
    public float cameraInertiaTime = 0.5f;
    public float cameraSpeedTreshold = 0.5f;
    /// <summary>
    /// Degrees of camera yaw change during a pinch that OnResizeEnd counts as a deliberate
    /// rotation.
    /// </summary>
    public float rotationTreshold = 5;

    [Tooltip("When the camera stops dragging it will look at last x frames, calculate median speed and start autoDrag if needed")]
    public int mapDragLookAtFramesCnt = 5;
    /// <summary>
    /// Average of the recorded drag velocities. OnInertialMovement moves the camera by it after a
    /// map drag ends.
    /// </summary>
    private Vector3 m_MedianCameraSpeed = Vector3.zero;
    /// <summary>
    /// Rolling window of camera velocities in world units per second. AddCameraSpeed keeps at most
    /// mapDragLookAtFramesCnt entries.
    /// </summary>
    private List<Vector3> m_CameraMapSpeedLatestFrames = new List<Vector3>();

    /// <summary>
    /// All three curves are sampled at the elapsed fraction of the duration multiplied by the
    /// curve's key count (AnimationCurve.length). With three keys the sample time runs from 0 to 3.
    /// </summary>
    public AnimationCurve selectionCurve;
    public AnimationCurve rotationAdjustCurve;
    public AnimationCurve cameraInertiaCurve;

    public OutlineProperties outlineProps;

    /// <summary>
    /// Next id given to a new building. CreateBuildingImpl post-increments it,
    /// CreateBuilding(BuildingInfo) raises it to at least the saved id plus one so new ids do not
    /// repeat loaded ones, and ClearBuildings resets it to 0.
    /// </summary>
    [HideInInspector]
    public int m_crtBuildingId = 0;
    public WindowIdEnum upgradeWindowID;

    /// <summary>
    /// Building that is being placed from a drop but not yet accepted. CreateBuildingImpl sets it,
    /// OnMenuAccept clears it, and OnMenuReject destroys its GameObject.
    /// </summary>
    [HideInInspector]
    public BuildingInstance m_tempBuilding = null;

    private BuildingInstance _selectedBuilding = null;
    /// <summary>
    /// Read-only view of _selectedBuilding. All writes go through SetSelectedBuilding, which keeps
    /// the highlight in step with the selection.
    /// </summary>
    [HideInInspector]
    public BuildingInstance m_selectedBuilding
    {
        get { return _selectedBuilding; }
    }

    /// <summary>
    /// Turns the highlight off on the previous building only when it is replaced by a different
    /// one, then turns it on for any non-null value. Passing the same building only sets its
    /// highlight again, and null leaves nothing highlighted.
    /// </summary>
    public void SetSelectedBuilding(BuildingInstance _value)
    {
        if (_selectedBuilding != null && _selectedBuilding != _value)
        {
            _selectedBuilding.SetHighlight(false);
        }
        _selectedBuilding = _value;
        if (_selectedBuilding != null)
        {
            _selectedBuilding.SetHighlight(true);
        }
    }

    /// <summary>
    /// Returns the internal list itself, so changes made by a caller change this manager's shop
    /// list.
    /// </summary>
    public List<BuildingInstance> ShopBuildings
    {
        get { return shopsList; }
    }
    // Camera Related
    private float m_startScale = 0;
    /// <summary>
    /// Finger distance at the start of a pinch, never below 1. Resize divides by it, and a value of
    /// at least 1 keeps that division finite.
    /// </summary>
    private float m_startDist = 0;
    /// <summary>
    /// A nonzero value means inertia is pending or running. Touch-down and every DragMap frame
    /// reset it to zero.
    /// </summary>
    private float m_startCameraInertiaTime = 0;
    private Vector3 m_lastCameraPos;
    private float m_lastCameraTime;

    private float m_startAutoRotateTime = 0;
    private float m_targetAngle;
    private float m_currentAngle = 0;
    private float m_startCameraAngle = 0;

    /// <summary>
    /// While m_bCloseUpMode is set, LateUpdate waits for this to become finished before it ends the
    /// focus, instead of animating the camera itself.
    /// </summary>
    [HideInInspector]
    public CloseUpState closeUpState;

    /// <summary>
    /// Camera.main is looked up on every access. Other methods here use
    /// MainGameObject.Instance.gameplayCamera directly.
    /// </summary>
    public Camera TheCamera
    {
        get { return Camera.main; }
    }

    private bool m_bIsMoving = false;
    /// <summary>
    /// True while a building is being placed or moved. It lets a drag that starts on the selected
    /// building move it, lets a click snap it to a cell, and makes long presses do nothing. Accept
    /// and reject clear it.
    /// </summary>
    private bool m_bAllowMoving = false;
    /// <summary>
    /// Building position minus touch point, taken when a building drag starts, so the building
    /// keeps the same offset from the finger instead of jumping under it.
    /// </summary>
    private Vector3 m_buildingOffset = Vector3.zero;

    /// <summary>
    /// Must be set before the endless upgrade and storage slot methods are called, because they
    /// dereference it without a check.
    /// </summary>
    public BuildingComponent_Storage storage = null;

    //closeup variables
    [UnityLayerAtribute]
    public int buildingPlateCloseUpLayer;
    public BuildingPlate buildingPlatePrefab;
    public Firework fireworkPrefab;
    public FireworkDetails fireworkDetails;

    [NonSerialized]
    public BuildingHud currentHud;

    public ParkEntrance parkEntrance { get; set; }

    public BuildingAsset startUpBuilding = null;
    public BuildingInstance tokenBuilding = null;

    private float targetZoomFactorImpl;

    /// <summary>
    /// A positive value becomes the target and stores the current scale in returnZoomFactor. Zero
    /// or less sets the target back to that stored value. For example, at scale 4, setting 2 gives
    /// target 2 and return 4, and a later 0 gives target 4.
    /// </summary>
    public float targetZoomFactor
    {
        get { return targetZoomFactorImpl; }
        set
        {
            if(value > 0) 
            {
                targetZoomFactorImpl = value;
                returnZoomFactor = m_currentScale;
            }
            else
                targetZoomFactorImpl = returnZoomFactor;
        }
    }
    /// <summary>
    /// Set by Resize once a two-finger gesture passes the rotate or zoom threshold. Cleared
    /// whenever fewer than two channels remain and when the resize ends.
    /// </summary>
    private bool isZooming = false;
    private bool isRotating = false;

    public float returnZoomFactor { get; set; }
    public float startZoomFactor { get; set; }
    /// <summary>
    /// False from Awake until OnAfterLoad completes. LateUpdate returns at once while it is false,
    /// so no camera state advances during loading.
    /// </summary>
    private bool canProcessInputEvents = false;

    public BuildingComponent_Drone droneBuilding { get; set; }
    public BuildingInstance workshopBuildingInstance { get; set; }
    public BuildingInstance takeawayBuildingInstance { get; set; }

    public bool CanProcessInputEvents
    {
        get { return canProcessInputEvents; }
        set { canProcessInputEvents = value; }
    }

    /// <summary>
    /// Height of the tallest building model among all assets in the builder categories, not only
    /// placed ones. OnAfterLoad fills it.
    /// </summary>
    public float TallestBuildingHeight
    {
        get { return m_tallestBuildingHeight; }
        internal set { m_tallestBuildingHeight = value; }
    }

    private Vector3 m_cameraPos;
    private float m_cameraAngle = 0;

    private Vector3 m_groundPoint = Vector3.zero;
    private Vector3 m_cameraOffset;

    private float m_selectionStartTime = 0;
    /// <summary>
    /// Ground point the camera looked at when the focus began. LateUpdate moves the camera from
    /// m_cameraPos by (m_selectionBuildingCenter - m_selectionCamTarget) * t, so at t = 1 the
    /// look-at point reaches the destination.
    /// </summary>
    private Vector3 m_selectionCamTarget = Vector3.zero;
    private Vector3 m_selectionBuildingCenter = Vector3.zero;
    public FocusEndDelegate m_focusEndDelegate = null;

    /// <summary>
    /// When true, plates use buildingPlateCloseUpLayer and LateUpdate waits for closeUpState
    /// instead of animating the focus move.
    /// </summary>
    [HideInInspector]
    public bool m_bCloseUpMode = false;

    /// <summary>
    /// Current camera mode. Input handlers switch it and LateUpdate runs the matching per-frame
    /// step.
    /// </summary>
    [HideInInspector]
    public MapCameraState m_mapCameraState = MapCameraState.State_Idle;

    //custom input
    private const int MAX_CHANNELS_ALLOWED = 2;
    private float m_multiTouchStartAngle = 0;
    /// <summary>
    /// Set by a long press and cleared on endDrag and after a click, so the click that ends a long
    /// press does not also snap a moving building to the touched cell.
    /// </summary>
    private bool longPress = false;
    private double previousTimestamp = 0;
    private float selectionTimeMultiplied;
    private Vector3 m_startDragPoint;
    private float m_tallestBuildingHeight;

    #endregion

    /// <summary>
    /// The last two cells passed to StoreRoadCell, or -1 while fewer than two have been stored.
    /// GetPreferedRoadDirection reads them.
    /// </summary>
    private int firstRoadCell = -1;
    private int secondRoadCell = -1;

    public float cameraSpeedMultiplier = 1;

    /// <summary>
    /// A pinch counts as a rotation after the finger angle changes by detectRotateMinAngle degrees,
    /// or as a zoom after the finger distance changes by detectZoomMinDistance, measured in the
    /// units of the channel positions.
    /// </summary>
    public float detectRotateMinAngle = 100;
    public float detectZoomMinDistance = 100;

    /// <summary>
    /// Plates that are free for reuse. allBuildingPlates keeps every plate ever instantiated,
    /// including pooled ones, and is used for layer and scale changes.
    /// </summary>
    private List<BuildingPlate> buildingPlatePool = new List<BuildingPlate>();
    private List<BuildingPlate> allBuildingPlates = new List<BuildingPlate>();

    private List<Firework> fireworkPool = new List<Firework>();

    /// <summary>
    /// Keyed by prefab name, so each prefab name gets exactly one shared HUD instance.
    /// </summary>
    public Dictionary<string, BuildingHud> buildingHudList = new Dictionary<string, BuildingHud>();

    public UnityEvent onTapEvent = new UnityEvent();

    /// <summary>
    /// Resolved through GameplayManager on every access. It is null when GameplayManager.Instance
    /// is null.
    /// </summary>
    public static BuildingManager Instance
    {
        get { return GameplayManager.Instance == null ? null : GameplayManager.Instance.buildingManager; }
    }

    /// <summary>
    /// Current zoom. In orthographic mode it is the orthographic size, and in perspective mode it
    /// is the camera's distance from its look-at point.
    /// </summary>
    private float m_currentScale = 1.0f;
    /// <summary>
    /// Margin in cells, multiplied by CellSize in GetBounderyCorrection.
    /// </summary>
    private float bounderyMargin = 0.5f;

    /// <summary>
    /// Reused for ground raycasts. Each use resets it to pass through the world origin with a
    /// normal along this object's up axis.
    /// </summary>
    Plane groundPlane = new Plane();

    /// <summary>
    /// Copies of up to MAX_CHANNELS_ALLOWED (2) touches. Slot 0 is the primary finger and slot 1
    /// the second. After a release or a prune, slot 1 is moved into an empty slot 0, so slot 1 is
    /// never filled while slot 0 is empty.
    /// </summary>
    [HideInInspector]
    public Gfx2DInputManager.InputChannel[] m_listeningChannels = new Gfx2DInputManager.InputChannel[MAX_CHANNELS_ALLOWED];
    /// <summary>
    /// Finger positions last used by Resize, which skips frames in which neither finger has moved.
    /// </summary>
    private Vector2[] m_touchLastPositions = new Vector2[MAX_CHANNELS_ALLOWED];
    /// <summary>
    /// Sign of the last rotation step in Resize, +1 or -1. OnResizeEnd uses it to snap in the
    /// direction the fingers turned.
    /// </summary>
    private int rotateDirection = 1;

    #region generic methods

    /// <summary>
    /// The shop check uses the asset's sub-asset, not a runtime component, so it is decided from
    /// the asset alone.
    /// </summary>
    private void AddToBuildingList(BuildingInstance building)
    {
        Util.Assert(!buildingList.Contains(building));

        buildingList.Add(building);
        if (building.buildingAsset.GetSubAsset<BuildingComponentAsset_ProdAdvanced>() != null)
        {
            shopsList.Add(building);
        }
    }

    /// <summary>
    /// Remove leaves a list unchanged when the building is absent, so calling this for a building
    /// that is not a shop, or not listed at all, is harmless.
    /// </summary>
    private void RemoveFromBuildingList(BuildingInstance building)
    {
        buildingList.Remove(building);
        shopsList.Remove(building);
    }

    /// <summary>
    /// Scans every building asset in every category, skipping and logging null entries and null
    /// models. Height is model height plus extra height, and the result is 0 when nothing
    /// qualifies.
    /// </summary>
    private float GetTallestBuildingHeight()
    {
        float maxHeight = 0.0f;
        foreach (KeyValuePair<string, BuildingCategory> kvp in LevelManager.Instance.builderAsset.categDic)
        {
            foreach (var building in kvp.Value.buildingList)
            {
                if (building == null)
                {
                    Debug.Log("null building in category " + kvp.Value.id);
                    continue;
                }
                else if (building.model == null)
                {
                    Debug.Log("null model in building " + building.id + " in category " + kvp.Value.id);
                    continue;
                }
                float height = building.model.GetHeight() + building.model.GetExtraHeight();
                if (maxHeight < height)
                {
                    maxHeight = height;
                }
            }
        }
        return maxHeight;
    }

    #endregion

    #region building plate logic

    /// <summary>
    /// Takes the most recently pooled plate, or instantiates a new one and records it in
    /// allBuildingPlates. It then fills the tutorial item id (the default value when tutorialId is
    /// null), picks the layer by close-up mode, and calls Hide then Show, so reused and new plates
    /// both go through both calls.
    /// </summary>
    public BuildingPlate AcquireBuildingPlate(TutorialItemIdEnum tutorialId = null, TutorialAsset tutorialAsset = null)
    {
        // Choose from list
        BuildingPlate buildingPlate = null;
        if (buildingPlatePool.Count > 0)
        {
            buildingPlate = buildingPlatePool[buildingPlatePool.Count - 1];
            buildingPlatePool.RemoveAt(buildingPlatePool.Count - 1);
        }
        else
        {
            buildingPlate = Object.Instantiate(buildingPlatePrefab); // Instantiate
            allBuildingPlates.Add(buildingPlate);
        }

        TutorialItem.SetLayer(buildingPlate.transform, TutorialManager.Instance.defaultLayer);
        TutorialItem item = buildingPlate.tutorialItem;
        if (item != null)
        {
            if (item.itemId == null)
                item.itemId = new TutorialItemIdEnum();
            item.itemId.Value = tutorialId == null ? DynamicEnum<TEnumTypeTutorialItemId>.DefaultValue : tutorialId.Value;
            item.tutorialAsset = tutorialAsset;
            if (tutorialAsset != null)
                item.apartOfAsset = tutorialAsset.id;
        }

        buildingPlate.gameObject.SetLayer(!m_bCloseUpMode ? TutorialManager.Instance.defaultLayer : buildingPlateCloseUpLayer);

        buildingPlate.Hide();
        buildingPlate.Show();
        return buildingPlate;
    }

    /// <summary>
    /// The reference check stops the same plate from being pooled twice. The plate is deactivated,
    /// detached and unlinked, but stays in allBuildingPlates.
    /// </summary>
    public void DisposeBuildingPlate(BuildingPlate buildingPlate)
    {
        // Check if valid and not already disposed
        if (buildingPlate != null && buildingPlatePool.FindIndex(x => ReferenceEquals(x, buildingPlate)) < 0)
        {
            buildingPlatePool.Add(buildingPlate);
            buildingPlate.gameObject.SetActive(false);
            buildingPlate.transform.SetParent(null);

            // Clear up
            buildingPlate.buildingInstance = null;
            buildingPlate.actor = null;
        }
    }
    /// <summary>
    /// Destroyed plates compare equal to null in Unity, so they are removed first and the loop only
    /// touches live plates.
    /// </summary>
    public void SetAllBuildingPlatesLayer(int layer)
    {
        allBuildingPlates.RemoveAll(x => x == null);
        foreach (BuildingPlate plate in allBuildingPlates)
            plate.gameObject.SetLayer(layer);
    }

    #endregion

    #region dron click

    /// <summary>
    /// Starts the focus with TapOnDronesBuilding as the end callback, so the tap happens only after
    /// LateUpdate finishes the camera move. droneBuilding must be set.
    /// </summary>
    internal void FocusThenTapDronesBuilding()
    {
        FocusOnBuilding(droneBuilding.buildingInstance, TapOnDronesBuilding);
    }

    public void FocusThenTapOnBuilding(BuildingInstance buildingInstance)
    {
        FocusOnBuilding(buildingInstance, () => { TapOnBuilding(buildingInstance); });
    }

    private void TapOnDronesBuilding()
    {
        TapOnBuilding(droneBuilding.buildingInstance);
    }

    #endregion

    #region fireworks

    /// <summary>
    /// A reused firework is returned as DisposeFirework left it, still inactive, because this
    /// method does not call SetActive(true).
    /// </summary>
    public Firework AcquireFirework()
    {
        if (fireworkPool.Count > 0)
        {
            Firework result = fireworkPool[fireworkPool.Count - 1];
            fireworkPool.RemoveAt(fireworkPool.Count - 1);
            return result;
        }
        // Instantiate
        return Object.Instantiate(fireworkPrefab); ;
    }

    /// <summary>
    /// Firework version of DisposeBuildingPlate: a null or already pooled firework is ignored,
    /// otherwise it is pooled and deactivated.
    /// </summary>
    public void DisposeFirework(Firework firework)
    {
        // Check if valid and not already disposed
        if (firework != null && fireworkPool.FindIndex(x => ReferenceEquals(x, firework)) < 0)
        {
            fireworkPool.Add(firework);

            firework.gameObject.SetActive(false);

        }
    }
    #endregion

    //input stuff

    void Awake()
    {
        // A value of zero or less would make OnLoad's modulo check meaningless, so it falls back
        // to 5.
        if (buildingsLoadedPerFrame <= 0)
            buildingsLoadedPerFrame = 5;
        canProcessInputEvents = false;
    }

    /// <summary>
    /// Shifts the two-cell history. After StoreRoadCell(12) then StoreRoadCell(13), firstRoadCell
    /// is 12 and secondRoadCell is 13.
    /// </summary>
    public void StoreRoadCell(int iCell)
    {
        firstRoadCell = secondRoadCell;
        secondRoadCell = iCell;
    }

    /// <summary>
    /// Compares the row and column steps between the two stored cells, using ColumnsEx as the row
    /// width. With ColumnsEx 10, cells 23 then 33 give row 2 to row 3 and the same column, so the
    /// result is north. Equal steps, including the same cell twice, fall through to east or west.
    /// </summary>
    public DirectionEnum GetPreferedRoadDirection()
    {
        if (firstRoadCell < 0 || secondRoadCell < 0)
            return DirectionEnum.none;

        int iColumns = LevelManager.Instance.townMap.ColumnsEx;
        int iOldRow = firstRoadCell / iColumns;
        int iOldCol = firstRoadCell % iColumns;
        int iCrtRow = secondRoadCell / iColumns;
        int iCrtCol = secondRoadCell % iColumns;
        int iRow = Mathf.Abs(iOldRow - iCrtRow);
        int iCol = Mathf.Abs(iOldCol - iCrtCol);

        if (iRow > iCol)
        {
            if (iCrtRow - iOldRow > 0)
                return DirectionEnum.north;
            return DirectionEnum.south;
        }

        if (iCrtCol - iOldCol > 0)
            return DirectionEnum.east;
        return DirectionEnum.west;
    }

    /// <summary>
    /// Walks backwards and destroys each GameObject. Destroy takes effect at the end of the frame,
    /// which is why OnLoad yields once after calling this.
    /// </summary>
    public void ClearBuildings()
    {
        int nCnt = buildingList.Count;

        while (--nCnt >= 0)
        {
            Destroy(buildingList[nCnt].gameObject);
            buildingList[nCnt] = null;
        }
        buildingList.Clear();
        shopsList.Clear();
        m_crtBuildingId = 0;
    }

    void InitBuildingStateSearchList()
    {
        if (m_buildingStateSearchList == null)
        {
            m_buildingStateSearchList = new List<BuildingStateData>
            {
                this.buildingStates.temporaryState,
                this.buildingStates.normalState,
                this.buildingStates.buildingState,
                this.buildingStates.moveState,
                this.buildingStates.hazardState
            };
        }
    }

    /// <summary>
    /// A null state entry or one flagged useBuildingMenu gives the building's own menu; otherwise
    /// the state's fixed menuItems are returned.
    /// </summary>
    public List<MenuButtonData> GetMenuItems(BuildingStateData buildingStateData, BuildingInstance buildingInstance)
    {
        if (buildingStateData == null || buildingStateData.useBuildingMenu)
            return buildingInstance.GetBuildingMenu();
        return buildingStateData.menuItems;
    }

    /// <summary>
    /// Returns the first state entry whose id matches the building's currentState, or null when
    /// none does.
    /// </summary>
    public BuildingStateData GetStateData(BuildingInstance buildingInstance)
    {
        InitBuildingStateSearchList();
        return m_buildingStateSearchList.Find(x => x.stateId.Value == buildingInstance.currentState);
    }

    /// <summary>
    /// The list lookup matches by name, not reference. Order matters: lists and UVs are updated,
    /// the clear statistic is recorded with an empty refund list, the selection and menu are
    /// cleared if this building is selected and serialisable, the save entry is removed, then
    /// OnRemove, map cell clearing, AfterRemove, and destruction after 0.01 seconds.
    /// </summary>
    public void RemoveBuilding(BuildingInstance building)
    {
        TownMap townMap = LevelManager.Instance.townMap;
        int nIndex = buildingList.FindIndex(x => x.name == building.name);
        if (nIndex >= 0)
            RemoveFromBuildingList(buildingList[nIndex]);

        townMap.UpdateUVs();

        Statistics.OnEventClearBuilding(building.buildingAsset, new List<ProductAmount>(), null);

        if (this.m_selectedBuilding && this.m_selectedBuilding.buildingAsset.serializeObject && this.m_selectedBuilding.name == building.name)
        {
            SelectBuilding(null, false);
            BuildingMenu.Instance.Close();
        }
        SerializationManager.Instance.RemoveBuilding(LevelManager.Instance.CurrentMapId, building);
        building.OnRemove();
        townMap.UpdateMap(building, null);
        building.AfterRemove();

        Destroy(building.gameObject, 0.01f);
    }

    /// <summary>
    /// For grid buildings the local position is shifted down by one and each axis rounded up: local
    /// (3.4, 0, 5.0) becomes (2.4, 0, 4.0) and then (3, 0, 4). Free-position buildings keep the
    /// unrounded local point. The new building starts at rotation 0.
    /// </summary>
    private BuildingInstance CreateBuildingImpl(Vector3 mapPos, BuildingAsset buildingAsset)
    {
        TownMap townMap = LevelManager.Instance.townMap;
        if (!buildingAsset.freePosition)
        {
            Vector3 wldpos = townMap.WorldToLocal(mapPos) - Vector3.one;
            mapPos = new Vector3(Mathf.Ceil(wldpos.x), 0, Mathf.Ceil(wldpos.z));
        }
        else
        {
            mapPos = townMap.WorldToLocal(mapPos);
        }

        BuildingInstance buildingInstance = BuildingInstance.CreateInstance(buildingAsset, mapPos, 0, townMap.gameObject);
        
        // Colours the placement shaders by whether the initial spot is valid before any further
        // set-up.
        buildingInstance.UpdatePlacementShaders(buildingInstance.ValidatePosition(townMap, buildingInstance.transform.localPosition));
        buildingInstance.id = m_crtBuildingId++;
        buildingInstance.SetName();
        buildingInstance.SetPlacing(true);
        buildingInstance.Select(true, true);
        buildingInstance.SetSuspended(true);
        buildingInstance.model.BuildingPlate.SetPlateState(BuildingPlate.PlateStates.NONE);
        buildingInstance.UpdatePlacementMesh(townMap, mapPos);

        // The building is listed before it is accepted, so OnMenuReject must remove it again.
        AddToBuildingList(buildingInstance);

        m_tempBuilding = buildingInstance;

        BuildingMenu.Instance.Open(GetMenuItems(buildingStates.temporaryState, buildingInstance), true);

        // HUD input stays captured until OnMenuAccept or OnMenuReject releases it.
        DisableInputOnHud();
        // SetSelectedBuilding highlights the building, and the highlight is then switched off
        // again, so a building being placed is never left highlighted.
        SetSelectedBuilding(buildingInstance);
        bool valid = m_selectedBuilding.ValidatePosition(townMap, mapPos);
        m_bAllowMoving = true;
        m_selectedBuilding.SetHighlight(false);

        // The same validity result goes to the tutorial callback and to the confirm button, so
        // both agree from the first frame.
        if (TutorialManager.HasActiveTutorial() && TutorialManager.Instance.buildingCorrectPlacementDelegate != null)
        {
            TutorialManager.Instance.buildingCorrectPlacementDelegate(valid);
        }

        BuildingMenu.Instance.EnableMenuButton(confirmButtonId.Value, valid);

        return buildingInstance;
    }

    public void CreateBuilding(Vector2 screenPosition, BuildingAsset buildingAsset)
    {
        TownMap townMap = LevelManager.Instance.townMap;
        UnityEngine.Vector3 vector = townMap.ScreenToWorld(screenPosition);
        CreateBuildingImpl(vector, buildingAsset);
        // The tutorial is told about the drop only after the building exists.
        if(TutorialManager.Instance != null)
            TutorialManager.Instance.OnEventFromLogic(TutorialAsset.InputType.dropBuilding);
    }

    /// <summary>
    /// True during placement of a new building or whenever anything is selected.
    /// </summary>
    public bool HasSelection()
    {
        return m_selectedBuilding != null || m_tempBuilding != null;
    }

    /// <summary>
    /// The new instance copies the old one's local position, rotation, id and name, so name-based
    /// lookups and the save entry keep matching. It is listed before the old one is removed, the
    /// upgrade record is serialised while the old object still exists, and only then is the old
    /// object destroyed immediately.
    /// </summary>
    public void UpgradeBuilding(BuildingInstance oldBuilding, BuildingAsset upgradeAsset, DroneAction fromDroneAction = null, string fromComponentType = "")
    {
        TownMap townMap = LevelManager.Instance.townMap;
        Vector3 position = oldBuilding.transform.localPosition;
        BuildingInstance newBuilding = BuildingInstance.CreateInstance(upgradeAsset, position, oldBuilding.model.GetRotation(), townMap.gameObject);
        newBuilding.id = oldBuilding.id;
        newBuilding.name = oldBuilding.name;
        newBuilding.SetSuspended(true);
        newBuilding.UpdatePlacementMesh(townMap, position);

        AddToBuildingList(newBuilding);
        Util.Assert(buildingList.Contains(oldBuilding));
        RemoveFromBuildingList(oldBuilding);

        newBuilding.oldBuildingAsset = oldBuilding.buildingAsset;
        newBuilding.fromDroneAction = fromDroneAction;
        newBuilding.fromComponentType = fromComponentType;

        newBuilding.OnAccept(townMap, false, true);
        newBuilding.OnUpgrade(oldBuilding);
        #region Pool Integration

        SerializationManager.Instance.SerializeData(new SerializationData_Upgrade(oldBuilding, newBuilding));
        DestroyImmediate(oldBuilding.gameObject);

        #endregion

    }


    /// <summary>
    /// Same replacement steps as UpgradeBuilding, but upgradeAsset here is the lower-level asset.
    /// The new building is marked working and finished through UpdateMap(true) and
    /// OnFinishBuilding(false) instead of OnAccept.
    /// </summary>
    public void DowngradeBuilding(BuildingInstance oldBuilding, BuildingAsset upgradeAsset, DroneAction fromDroneAction = null, string fromComponentType = "")
    {
        TownMap townMap = LevelManager.Instance.townMap;
        Vector3 position = oldBuilding.transform.localPosition;
        BuildingInstance newBuilding = BuildingInstance.CreateInstance(upgradeAsset, position, oldBuilding.model.GetRotation(), townMap.gameObject);
        newBuilding.id = oldBuilding.id;
        newBuilding.name = oldBuilding.name;
        newBuilding.SetSuspended(true);
        newBuilding.UpdatePlacementMesh(townMap, position);

        AddToBuildingList(newBuilding);
        Util.Assert(buildingList.Contains(oldBuilding));
        RemoveFromBuildingList(oldBuilding);
        newBuilding.IsWorking = true;
        newBuilding.oldBuildingAsset = oldBuilding.buildingAsset;
        newBuilding.fromDroneAction = fromDroneAction;
        newBuilding.fromComponentType = fromComponentType;
        newBuilding.UpdateMap(true);
        newBuilding.OnFinishBuilding(false);
        newBuilding.OnDownpgrade(oldBuilding);

        #region Pool Integration
        SerializationManager.Instance.SerializeData(new SerializationData_Upgrade(oldBuilding, newBuilding));
        DestroyImmediate(oldBuilding.gameObject);
        #endregion
    }

    /// <summary>
    /// Returns the first placed building that uses the given asset id, or null.
    /// </summary>
    BuildingInstance GetBuilding(BuildingAsset buildingAsset)
    {
        return buildingList.Find(x => x.buildingAsset.id == buildingAsset.id);
    }

    /// <summary>
    /// Passing -1 to IsLocked is the only check this does.
    /// </summary>
    public bool CheckRequirements(ProductAsset product)
    {
        return !product.IsLocked(-1);
    }

    /// <summary>
    /// Returns true when there is no Build component, no player-level restriction list, an empty
    /// list, or cheat mode. Otherwise the building is unlocked only if the maximum count at the
    /// player's current level is above zero.
    /// </summary>
    public bool CheckHasUnlockedBuilding(BuildingAsset buildingAsset)
    {
        BuildingComponentAsset_Build buildComponentAsset = buildingAsset.GetSubAsset<BuildingComponentAsset_Build>();
        if (buildComponentAsset == null || buildComponentAsset.playerLevelRestrictions == null 
            || buildComponentAsset.playerLevelRestrictions.Count <= 0 || MainGameObject.Instance.cheatMode)
            return true;

        return buildComponentAsset.GetMaximumCountAtLevel(buildingAsset, GameplayManager.Instance.player.CurrentLevel) > 0;
    }

    /// <summary>
    /// Uses the same early true cases as CheckHasUnlockedBuilding. buildCounter is constructions
    /// minus clears of this asset on the current map, so building three and clearing one counts as
    /// 2.
    /// </summary>
    public bool CheckRequirements(BuildingAsset buildingAsset)
    {
        BuildingComponentAsset_Build buildComponentAsset = buildingAsset.GetSubAsset<BuildingComponentAsset_Build>();
        if (buildComponentAsset == null || buildComponentAsset.playerLevelRestrictions == null || buildComponentAsset.playerLevelRestrictions.Count <= 0 || MainGameObject.Instance.cheatMode)
            return true;
        //hardcoded counter for buildBuilding event
        int buildCounter = Statistics.GetBuildingCount(buildingAsset.id, -1, -1, LevelManager.Instance.CurrentMapId, Statistics.BuildingOpType.construct);
        buildCounter -= Statistics.GetBuildingCount(buildingAsset.id, -1, -1, LevelManager.Instance.CurrentMapId, Statistics.BuildingOpType.clear);

        int allowedCnt = buildComponentAsset.GetMaximumCountAtLevel(buildingAsset,GameplayManager.Instance.player.CurrentLevel);

        // A negative allowed count means no level limit. When this is false, the whole method
        // returns false without looking at buildingRestrictions.
        bool supersededByPlayerLevel = allowedCnt < 0 || allowedCnt > buildCounter;

        if (supersededByPlayerLevel)
        {
            // Restrictions are checked in order. The first with a negative maxAllowedCount returns
            // true at once, and those whose maxAllowedCount is not above buildCounter are skipped.
            // If every one is skipped, the result stays true.
            for (int iBuildingRestriction = 0, iBuildingRestrictionMax = buildComponentAsset.buildingRestrictions.Count; iBuildingRestriction < iBuildingRestrictionMax; ++iBuildingRestriction)
            {
                if (buildComponentAsset.buildingRestrictions[iBuildingRestriction].maxAllowedCount < 0)
                    return true;

                // Only the first restriction that still has room decides the outcome, because
                // every path from here returns or breaks.
                if (buildCounter < buildComponentAsset.buildingRestrictions[iBuildingRestriction].maxAllowedCount)
                {
                    int totalCounter = 0;
                    int finishCounter = 0;
                    // A restriction with neither a building nor a category ends the loop and
                    // allows the build. Otherwise the totals come from the category or from the
                    // specific building: totalCounter is constructions minus clears, finishCounter
                    // is finishes minus clears.
                    if (buildComponentAsset.buildingRestrictions[iBuildingRestriction].building == null)
                    {
                        if (buildComponentAsset.buildingRestrictions[iBuildingRestriction].category == null)
                            break;
                        totalCounter = Statistics.GetBuildingCountInCategory(buildComponentAsset.buildingRestrictions[iBuildingRestriction].category.id, -1, -1, LevelManager.Instance.CurrentMapId, Statistics.BuildingOpType.construct);
                        totalCounter -= Statistics.GetBuildingCountInCategory(buildComponentAsset.buildingRestrictions[iBuildingRestriction].category.id, -1, -1, LevelManager.Instance.CurrentMapId, Statistics.BuildingOpType.clear);
                        finishCounter = Statistics.GetBuildingCountInCategory(buildComponentAsset.buildingRestrictions[iBuildingRestriction].category.id, -1, -1, LevelManager.Instance.CurrentMapId, Statistics.BuildingOpType.finish);
                        finishCounter -= Statistics.GetBuildingCountInCategory(buildComponentAsset.buildingRestrictions[iBuildingRestriction].category.id, -1, -1, LevelManager.Instance.CurrentMapId, Statistics.BuildingOpType.clear);
                    }
                    else
                    {
                        totalCounter = Statistics.GetBuildingCount(buildComponentAsset.buildingRestrictions[iBuildingRestriction].building.id, -1, -1, LevelManager.Instance.CurrentMapId, Statistics.BuildingOpType.construct);
                        totalCounter -= Statistics.GetBuildingCount(buildComponentAsset.buildingRestrictions[iBuildingRestriction].building.id, -1, -1, LevelManager.Instance.CurrentMapId, Statistics.BuildingOpType.clear);
                        finishCounter = Statistics.GetBuildingCount(buildComponentAsset.buildingRestrictions[iBuildingRestriction].building.id, -1, -1, LevelManager.Instance.CurrentMapId, Statistics.BuildingOpType.finish);
                        finishCounter -= Statistics.GetBuildingCount(buildComponentAsset.buildingRestrictions[iBuildingRestriction].building.id, -1, -1, LevelManager.Instance.CurrentMapId, Statistics.BuildingOpType.clear);
                    }

                    // A negative minimum or maximum disables that check. For example, with
                    // minRequiredCount 2 and only one finished required building, the method
                    // returns false.
                    if (buildComponentAsset.buildingRestrictions[iBuildingRestriction].minRequiredCount >= 0 && finishCounter < buildComponentAsset.buildingRestrictions[iBuildingRestriction].minRequiredCount)
                    {
                        return false;
                    }
                    if (buildComponentAsset.buildingRestrictions[iBuildingRestriction].maxRequiredCount >= 0 && totalCounter > buildComponentAsset.buildingRestrictions[iBuildingRestriction].maxRequiredCount)
                    {
                        return false;
                    }
                    break;
                }
            }
        }

        return supersededByPlayerLevel;
    }

    /// <summary>
    /// The first request for a prefab name instantiates the HUD, activates it, parents it under the
    /// UI holder and refreshes its layout. Later requests return the cached instance, even if a
    /// different prefab shares the name.
    /// </summary>
    public BuildingHud GetBuildingHud(BuildingHud buildingHudPrefab)
    {
        if (buildingHudList.ContainsKey(buildingHudPrefab.name))
        {
            return buildingHudList[buildingHudPrefab.name];
        }

        BuildingHud buildingHud = Instantiate(buildingHudPrefab);
        buildingHud.gameObject.SetActive(true);
        buildingHud.Rect2D.SetParent(MainGameObject.Instance.uiHolder);
        buildingHud.Rect2D.RefreshLayout();
        buildingHudList.Add(buildingHudPrefab.name, buildingHud);
        return buildingHud;
    }

    /// <summary>
    /// Returns null when the saved asset id is unknown, and OnLoad skips such entries. The id,
    /// database id and name are restored from the record, and the state is set before component
    /// data is loaded.
    /// </summary>
    private BuildingInstance CreateBuilding(BuildingInfo buildingInfo)
    {
        TownMap townMap = LevelManager.Instance.townMap;
        BuilderAsset builderAsset = LevelManager.Instance.builderAsset;

        BuildingAsset buildingAsset = builderAsset.GetBuilding(buildingInfo.assetId);
        if (buildingAsset == null)
            return null;

        Vector3 mapPos = new Vector3(buildingInfo.posX, 0, buildingInfo.posY);
        BuildingInstance buildingInstance = BuildingInstance.CreateInstance(buildingAsset, mapPos, buildingInfo.rotation, townMap.gameObject);

        buildingInstance.id = buildingInfo.id;
        buildingInstance.databaseId = buildingInfo.databaseId;
        m_crtBuildingId = Mathf.Max(buildingInfo.id + 1, m_crtBuildingId);

        buildingInstance.name = buildingInfo.name;

        AddToBuildingList(buildingInstance);

        buildingInstance.SetState(buildingInfo.stateId);
        buildingInstance.LoadFromString(buildingInfo.compData);

        // Buildings without a Build component are always active and forced into the normal state.
        // Others default an empty state id to normal and stay suspended unless that state is
        // normal or hazard. Without a manager instance, everything is suspended.
        if (Instance != null)
        {
            if (buildingInstance.GetComponent<BuildingComponent_Build>() == null)
            {
                buildingInstance.SetSuspended(false);
                buildingInstance.currentState = BuildingManager.Instance.buildingStates.normalState.stateId.Value;
                
            }
            else
            {
                if (string.IsNullOrEmpty(buildingInfo.stateId))
                    buildingInfo.stateId = BuildingManager.Instance.buildingStates.normalState.stateId.Value;
                bool suspended = buildingInfo.stateId != BuildingManager.Instance.buildingStates.normalState.stateId.Value && buildingInfo.stateId != BuildingManager.Instance.buildingStates.hazardState.stateId.Value;
                buildingInstance.SetSuspended(suspended);
            }
        }
        else
            buildingInstance.SetSuspended(true);

        buildingInstance.Select(false, false);
        return buildingInstance;
    }
    #region MISC

    /// <summary>
    /// Forces orthographic mode and equal start, target and return zoom at refOrthoScale. It sets a
    /// fixed pitch of 36 and yaw of 45 degrees, then moves the camera orthoCamDist back along its
    /// forward axis, so it looks at the world origin.
    /// </summary>
    void InitCamera()
    {
        Camera gameplayCamera = MainGameObject.Instance.gameplayCamera;
        gameplayCamera.orthographic = true;

        m_currentScale = m_startScale = refOrthoScale;

        returnZoomFactor = targetZoomFactor = startZoomFactor = m_startScale;

        gameplayCamera.transform.localEulerAngles = new Vector3(36, 45, 0);

        //calculate initial position
        gameplayCamera.transform.localPosition = -gameplayCamera.transform.forward * orthoCamDist;
    }

    /// <summary>
    /// Coroutine. It yields once after clearing so the deferred destroys finish, then creates
    /// buildings and pre-creates a hidden HUD for each working building that has one. Progress runs
    /// from 0.5 to 1.0; with 11 buildings, index 5 reports 0.5 + 5/20 = 0.75.
    /// </summary>
    public IEnumerator OnLoad(List<BuildingInfo> buildingInfoList)
    {
        InitCamera();
        ClearBuildings();

        yield return null;
        int cnt = buildingInfoList.Count;

        for (int bii = 0; bii < buildingInfoList.Count; bii++)
        {
            
            BuildingInfo info = buildingInfoList[bii];
            var buildingInstance = CreateBuilding(info);
            if(buildingInstance == null)
                continue;
            if(buildingInstance.buildingAsset.baseBuildingAsset.hud != null)
            {
                if (!buildingInstance.IsBuilding() && !buildingInstance.IsDisabled)
                {
                    var buildingHud = GetBuildingHud(buildingInstance.buildingAsset.baseBuildingAsset.hud);
                    buildingHud.gameObject.SetActive(false);
                }
            }

            //delay building loading
            if (buildingsLoadedPerFrame <= 0 || (bii % buildingsLoadedPerFrame) == 0)
            {
                MainGameObject.Instance.loadingScreen.newProgress = 0.5f + (bii * (1.0f / (2 * (buildingInfoList.Count - 1))));
                yield return null;
            }

        }

        // Loading finishes in this order: storyboard, OnAfterLoad (which enables input), then
        // guest spawning as a separate coroutine.
        MainGameObject.Instance.LoadStoryboard();
        OnAfterLoad();
        StartCoroutine(CoSpawnGuests());
    }


    /// <summary>
    /// Waits two seconds, then spawns the configured number of batches, waiting batchSpawnDelay
    /// seconds after each one.
    /// </summary>
    public IEnumerator CoSpawnGuests()
    {
        yield return new WaitForSeconds(2.0f);
        for (int i = 0; i < CharacterManager.Instance.characterManagerAsset.guestsData.initialGuestBatchCount; i++)
        {
            CharacterManager.Instance.SpawnGuests();
            yield return new WaitForSeconds(CharacterManager.Instance.characterManagerAsset.guestsData.batchSpawnDelay);
        }
    }

    /// <summary>
    /// Every building is written into the map cells before any AfterLoad runs, so AfterLoad sees
    /// the complete map. Nav meshes are rebuilt next, then the camera focuses on the entrance cell,
    /// links are updated, input is enabled, and the tallest height is computed last.
    /// </summary>
    void OnAfterLoad()
    {
        LevelManager sceneManager = LevelManager.Instance;
        TownMap townMap = sceneManager.townMap;

        townMap.TestTiles();

        foreach (BuildingInstance building in buildingList)
            townMap.UpdateMap(building, building);

        foreach (BuildingInstance building in buildingList)
            building.AfterLoad();

        townMap.UpdateNavMesh(true);
        townMap.localNavMeshBuilder.UpdateNavMesh(false);
        SetFocusScale();
        FocusOnPosition(townMap.GetCellCoord(TutorialManager.Instance.EntranceCelFocus), null);

        BuildingComponent_Link.UpdateLinks();
        canProcessInputEvents = true;
        MainGameObject.Instance.topBar.Refresh();
        if (NWPDDNAInventoryEventSender.Instance != null) { NWPDDNAInventoryEventSender.Instance.Init(); }
        UpdateCameraScale();

        CalculateTallestBuilding();
    }

    void CalculateTallestBuilding()
    {
        m_tallestBuildingHeight = GetTallestBuildingHeight();
    }

    /// <summary>
    /// Clamps the size and applies it to Camera.main only. m_currentScale is not changed here.
    /// </summary>
    private void SetScale(float fScale)
    {
        fScale = UnityEngine.Mathf.Clamp(fScale, minSize, maxSize);
        TheCamera.orthographicSize = fScale;
        ClampCameraPosition();
    }

    /// <summary>
    /// Converts a screen point to a cell index row * Columns + col, using the same minus-one local
    /// offset as the other cell lookups. Returns -1 outside the map.
    /// </summary>
    private int GetCellFromPoint(Vector2 point)
    {
        TownMap townMap = LevelManager.Instance.townMap;

        Vector3 worldPoint = townMap.ScreenToWorld(point);
        UnityEngine.Vector3 localPoint = townMap.WorldToLocal(worldPoint) - Vector3.one;
        int row, col;
        townMap.GetCellFromLocalCoord(localPoint, out row, out col);
        if (row < 0 || row >= townMap.Rows || col < 0 || col >= townMap.Columns)
        {
            return -1;
        }

        return row * townMap.Columns + col;
    }

    Vector3 GetMapTouchPoint(Vector2 point)
    {
        TownMap townMap = LevelManager.Instance.townMap;

        Vector3 worldPoint = townMap.ScreenToWorld(point);

        return worldPoint;
    }

    /// <summary>
    /// Casts a ray along the camera's forward axis onto the ground plane. A ray that does not hit
    /// the plane logs an error and returns the world origin.
    /// </summary>
    public Vector3 GetCameraTargetPoint()
    {
        UnityEngine.Camera camera = MainGameObject.Instance.gameplayCamera;

        Ray ray = new Ray(camera.transform.position, camera.transform.forward);

        groundPlane.SetNormalAndPosition(transform.TransformDirection(Vector3.up), Vector3.zero);
        float hitDist = 0.0f;

        if (groundPlane.Raycast(ray, out hitDist))
        {
            Vector3 worldLookAt = ray.GetPoint(hitDist);
            return worldLookAt;
        }

        Debug.LogError("bullshit camera orientation");

        return Vector3.zero;
    }

    /// <summary>
    /// Returns the shift that brings pos back inside a square limit on x and z. The variable
    /// boundZ, despite its name, limits x using map Width, and boundX limits z using Depth. With
    /// Width 100, CellSize 1, orthographic size 5 and 3 tiles the limit is 50 - 0.5 - 15 = 34.5, so
    /// x = 40 gives a correction of -5.5.
    /// </summary>
    Vector3 GetBounderyCorrection(Vector3 pos)
    {
        TownMap townMap = LevelManager.Instance.townMap;
        Vector3 vCorrection = Vector3.zero;

        float cameraMagicNumber = TheCamera.orthographicSize * cameraTiles;
        float boundZ = townMap.Width * 0.5f - bounderyMargin * townMap.CellSize - cameraMagicNumber;

        if (boundZ < pos.x)
        {
            vCorrection.x = boundZ - pos.x;
        }

        // If zooming out makes the limit negative, both x checks can apply and this second one
        // overwrites the first.
        if (-boundZ > pos.x)
        {
            vCorrection.x = -boundZ - pos.x;
        }

        float boundX = townMap.Depth * 0.5f - bounderyMargin * townMap.CellSize - cameraMagicNumber;

        if (boundX < pos.z)
        {
            vCorrection.z = boundX - pos.z;
        }

        if (-boundX > pos.z)
        {
            vCorrection.z = -boundX - pos.z;
        }

        return vCorrection;
    }

    /// <summary>
    /// Moving the camera by the correction of its look-at point moves that point by the same
    /// amount, which keeps the view centre inside the limits.
    /// </summary>
    void LimitCameraMovement()
    {
        Vector3 targetPoint = GetCameraTargetPoint();
        TheCamera.transform.localPosition += GetBounderyCorrection(targetPoint);
    }

    #endregion

    #region Selection

    /// <summary>
    /// Maps the canvas point to a cell using the minus-one local offset. An expansion object in
    /// that cell wins over the cell's own object. Returns null outside the map or when the object
    /// has no BuildingInstance.
    /// </summary>
    public BuildingInstance GetBuildingAtCanvasPos(Vector2 canvasPosition)
    {
        BuildingInstance buildingToTest = null;
        TownMap townMap = LevelManager.Instance.townMap;
        Gfx2DCanvas gfxCanvas = Gfx2DInputManager.Instance.canvas;
        Vector2 sPos = gfxCanvas.CanvasToScreen(canvasPosition);
        Vector3 localPos = townMap.WorldToLocal(townMap.ScreenToWorld(sPos)) - Vector3.one;
        int cell = townMap.GetCellFromLocalCoord(localPos);
        if (cell >= 0)
        {
            if (townMap.m_townMapCells[cell].expansionObject != null)
            {
                buildingToTest = townMap.m_townMapCells[cell].expansionObject.GetComponent<BuildingInstance>();
            }
            else if (townMap.m_townMapCells[cell].gameObject != null)
            {
                buildingToTest = townMap.m_townMapCells[cell].gameObject.GetComponent<BuildingInstance>();
            }
        }

        return buildingToTest;
    }

    /// <summary>
    /// Order matters: the new building's Select runs first, then OnUnselected on the previous
    /// selection (even when it is the same building), then the selection changes.
    /// WindowManager.currentBuilding is only updated when bSelect is true.
    /// </summary>
    public void SelectBuilding(BuildingInstance building, bool bSelect = true)
    {
        if (building != null)
        {
            building.Select(bSelect, false);
        }
        if (m_selectedBuilding != null)
        {
            m_selectedBuilding.OnUnselected();
        }
        SetSelectedBuilding(bSelect ? building : null);
        if (bSelect)
        {
            WindowManager.currentBuilding = building;
        }

        //get/update buildings list for quick switch when selecting production buildings
        if(building != null)
        {            
            // The found asset is used directly as the if condition, relying on Unity objects
            // converting to true when not null. The rebuilt list leaves out buildings in the
            // building state and buildings whose ProdAdvanced component is suspended.
            if (building.buildingAsset.componentList.Find(x => x.GetType() == typeof(BuildingComponentAsset_ProdAdvanced)))
            {
                productionBuildingInstances.Clear();
                for (int index = 0; index < buildingList.Count; index++)
                {
                    if (buildingList[index].GetCurrentStateId() != Instance.buildingStates.buildingState.stateId.Value)
                    {
                        for (int i = 0; i < buildingList[index].buildingAsset.componentList.Count; i++)
                        {
                            if (buildingList[index].buildingAsset.componentList[i].GetType() == typeof(BuildingComponentAsset_ProdAdvanced))
                            {
                                BuildingComponent_ProdAdvanced prodBuildingComponent = buildingList[index].GetComponent<BuildingComponent_ProdAdvanced>();
                                if (!prodBuildingComponent.IsSuspended)
                                {
                                    productionBuildingInstances.Add(buildingList[index]);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Calls Select(false) directly, then lets SelectBuilding run OnUnselected and clear the
    /// selection. currentHud is forgotten without being closed.
    /// </summary>
    public void UnselectCurrentBuilding()
    {
        if (m_selectedBuilding != null)
        {
            m_selectedBuilding.Select(false, false);
            SelectBuilding(m_selectedBuilding, false);
            SetSelectedBuilding(null);
        }

        currentHud = null;
    }

    private Vector3 GetBuildingCenter(BuildingInstance building)
    {
        return building.GetCenterPosition();
    }
    #endregion

    #region BuildingMenu

    /// <summary>
    /// Requires a selected building, since GetStateData reads its state. An empty menu closes the
    /// building menu instead of opening it.
    /// </summary>
    public void OpenBuildingMenu()
    {
        List<MenuButtonData> buildingMenu = GetMenuItems(GetStateData(m_selectedBuilding), m_selectedBuilding);
        if (buildingMenu.Count <= 0)
        {
            BuildingMenu.Instance.Close();
            return;
        }

        BuildingMenu.Instance.Open(buildingMenu);
    }

    /// <summary>
    /// An open HUD takes priority: the tap only backs out of it. While a BuildTool exists taps are
    /// ignored. A tap on a new building goes to HandleBuilding unless ProcessTap consumes it, and a
    /// tap on empty ground clears the selection.
    /// </summary>
    public void TapOnBuilding(BuildingInstance building)
    {
        if (currentHud != null)
        {
            currentHud.Back();
            return;
        }

        if (BuildTool.Instance)
            return;

        if (building != m_selectedBuilding)
        {
            if (building != null)
            {
                if (!building.ProcessTap())
                    HandleBuilding(building);
            }
            else
            {
                if (currentHud == null)
                {
                    SelectBuilding(null, false);
                    BuildingMenu.Instance.Close();
                }
                else
                {
                    currentHud.Back();
                }
            }
        }
        else
        {
            // Tapping the selected building again toggles the menu, closing it also deselects, and
            // ProcessTap runs in both cases.
            if (building != null)
            {
                if (BuildingMenu.Instance.IsOpen)
                {
                    SelectBuilding(null, false);
                    BuildingMenu.Instance.Close();
                }
                else
                {
                    BuildingMenu.Instance.Open();
                }

                building.ProcessTap();
            }
            else
            {
                if (BuildingMenu.Instance.IsOpen && m_selectedBuilding)
                {
                    SelectBuilding(null, false);
                    BuildingMenu.Instance.Close();
                }
            }
        }
    }

    /// <summary>
    /// A HUD is shown only for buildings whose base asset has one and that are neither under
    /// construction nor disabled. With no menu and no HUD the menu closes; otherwise the selection
    /// happens between the close and open steps so menu contents match the new selection.
    /// </summary>
    public void HandleBuilding(BuildingInstance building)
    {
        BuildingHud buildingHud = GetBuildingHud(building);
        List<MenuButtonData> buildingMenu = GetMenuItems(GetStateData(building), building);

        if (buildingMenu.Count <= 0 && buildingHud == null)
        {
            BuildingMenu.Instance.Close();
        }
        else
        {
            HandleBuildingMenuClose(buildingMenu);
            SelectBuilding(building, true);
            HandleBuildingMenuOpen(buildingMenu);
            HandleBuildingHud(buildingHud);
        }

        if (building.buildingAsset != null)
        {
            // SetFocusScale makes the start and target zoom equal, so this focus pans without
            // zooming.
            if (building.buildingAsset.focusOnTap)
            {
                SetFocusScale();
                FocusOnBuilding(building, null);
            }
        }
    }

    /// <summary>
    /// With start equal to target, LateUpdate skips the zoom blend. Through the targetZoomFactor
    /// setter, returnZoomFactor also becomes the current scale when that is positive.
    /// </summary>
    public void SetFocusScale()
    {
        startZoomFactor = targetZoomFactor = m_currentScale;
    }

    public void HandleBuildingMenu(List<MenuButtonData> buildingMenu)
    {
        HandleBuildingMenuClose(buildingMenu);
        HandleBuildingMenuOpen(buildingMenu);
    }

    /// <summary>
    /// Only closes the menu when there are no items. HandleBuildingMenuOpen only opens it when
    /// there are some, so HandleBuildingMenu does exactly one of the two.
    /// </summary>
    public void HandleBuildingMenuClose(List<MenuButtonData> buildingMenu)
    {
        if (buildingMenu.Count <= 0)
            BuildingMenu.Instance.Close();
    }

    public void HandleBuildingMenuOpen(List<MenuButtonData> buildingMenu)
    {
        if (buildingMenu.Count > 0)
        {
            BuildingMenu.Instance.Open(buildingMenu);
        }
    }

    /// <summary>
    /// A null HUD is skipped, but the cycle arrows are shown either way.
    /// </summary>
    public void HandleBuildingHud(BuildingHud hud)
    {
        if (hud != null)
        {
            SetCurrentHud(hud);
            this.currentHud.gameObject.SetActive(true);
            this.currentHud.Open();
            MainGameObject.Instance.hudObject.Hide();
        }

        BuildingMenu.Instance.ShowCicleArrows();
    }

    /// <summary>
    /// Ignores null, so it can only replace the current HUD, never clear it.
    /// </summary>
    public void SetCurrentHud(BuildingHud hud)
    {
        if (hud != null)
        {
            currentHud = hud;
        }
    }

    public BuildingHud GetBuildingHud(BuildingInstance building)
    {
        BuildingHud buildingHud = null;
        if (building.buildingAsset.baseBuildingAsset.hud != null)
        {
            if (!building.IsBuilding() && !building.IsDisabled)
            {
                buildingHud = GetBuildingHud(building.buildingAsset.baseBuildingAsset.hud);
            }
        }

        return buildingHud;
    }

    #endregion

    #region camera Control

    /// <summary>
    /// Does nothing when no building is under the finger or a placement is already active, and only
    /// closes the main HUD if it is open. Roads are tapped instead of moved. Other movable
    /// buildings are selected and put into move mode, after deselecting any non-road selection.
    /// </summary>
    void OnLongPress(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition)
    {
        BuildingInstance buildingToTest = GetBuildingAtCanvasPos(canvasPosition);

        if (buildingToTest == null || m_bAllowMoving)
            return;
        if (MainGameObject.Instance.hudObject.IsOpen())
        {
            MainGameObject.Instance.hudObject.Close();
            return;
        }

        if (buildingToTest.IsRoad())
        {
            if (m_selectedBuilding != null)
            {
                UnselectCurrentBuilding();
            }
            TapOnBuilding(buildingToTest);
        }
        else if (buildingToTest.CanMove())
        {
            if (m_selectedBuilding && !m_selectedBuilding.IsRoad())
            {
                UnselectCurrentBuilding();
            }
            SelectBuilding(buildingToTest,true);
            OnMenuMove();
        }
    }

    /// <summary>
    /// Exclusive menu mode and any physics InputHandler hit both consume the tap before building
    /// lookup. Roads are skipped here, so a road only reacts to a long press. onTapEvent fires only
    /// when the tap was not consumed earlier.
    /// </summary>
    void OnTap(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition)
    {
        WindowManager.returnBuilding = null;
        if (BuildingMenu.Instance.exclusiveMode)
            return;

        if (PickObject())
            return;

        BuildingInstance buildingToTest = GetBuildingAtCanvasPos(canvasPosition);

        if (buildingToTest == null || !buildingToTest.IsRoad())
            TapOnBuilding(buildingToTest);

        onTapEvent.Invoke();
    }

    /// <summary>
    /// Ignored during a pinch or the rotation snap. The zoom blends from the current scale to
    /// targetZoom while the camera pans to the building centre, or to the origin for null. After
    /// the user callback runs, startZoomFactor is set to the reached scale.
    /// </summary>
    public void ZoomInBuilding(float targetZoom, BuildingInstance building, FocusEndDelegate _focusEndDelegate)
    {
        if (m_mapCameraState == BuildingManager.MapCameraState.State_ZoomRotate || m_mapCameraState == BuildingManager.MapCameraState.State_FixRotate)
            return;

        startZoomFactor = m_currentScale;
        targetZoomFactor = targetZoom;

        m_focusEndDelegate = delegate()
        {
            if (_focusEndDelegate != null)
                _focusEndDelegate();
            startZoomFactor = targetZoom = m_currentScale;
        };

        m_cameraPos = MainGameObject.Instance.gameplayCamera.transform.localPosition;
        m_selectionStartTime = Time.time;
        m_selectionCamTarget = GetCameraTargetPoint();

        m_selectionBuildingCenter = building != null ? GetBuildingCenter(building) : Vector3.zero;

        selectionTimeMultiplied = selectionTime * (cameraSpeedMultiplier > 0 ? cameraSpeedMultiplier : 1);

        m_mapCameraState = MapCameraState.State_CameraCloseUp;
    }

    /// <summary>
    /// Same as ZoomInBuilding but pans to a given world position instead of a building centre.
    /// </summary>
    public void ZoomInPosition(float targetZoom, Vector3 position, FocusEndDelegate _focusEndDelegate)
    {
        if (m_mapCameraState == BuildingManager.MapCameraState.State_ZoomRotate || m_mapCameraState == BuildingManager.MapCameraState.State_FixRotate)
            return;

        startZoomFactor = m_currentScale;
        targetZoomFactor = targetZoom;

        m_focusEndDelegate = delegate()
        {
            if (_focusEndDelegate != null)
                _focusEndDelegate();
            startZoomFactor = targetZoom = m_currentScale;
        };

        m_cameraPos = MainGameObject.Instance.gameplayCamera.transform.localPosition;
        m_selectionStartTime = Time.time;
        m_selectionCamTarget = GetCameraTargetPoint();

        m_selectionBuildingCenter =  position;

        selectionTimeMultiplied = selectionTime * (cameraSpeedMultiplier > 0 ? cameraSpeedMultiplier : 1);

        m_mapCameraState = MapCameraState.State_CameraCloseUp;
    }


    /// <summary>
    /// Pans only. The zoom changes during the move only if a caller has already made
    /// startZoomFactor differ from targetZoomFactor. A null building pans to the world origin.
    /// </summary>
    public void FocusOnBuilding(BuildingInstance building, FocusEndDelegate _focusEndDelegate = null)
    {
        if (m_mapCameraState == BuildingManager.MapCameraState.State_ZoomRotate || m_mapCameraState == BuildingManager.MapCameraState.State_FixRotate)
            return;

        m_focusEndDelegate = _focusEndDelegate;

        m_cameraPos = MainGameObject.Instance.gameplayCamera.transform.localPosition;
        m_selectionStartTime = Time.time;
        m_selectionCamTarget = GetCameraTargetPoint();

        m_selectionBuildingCenter = building != null ? GetBuildingCenter(building) : Vector3.zero;

        selectionTimeMultiplied = selectionTime * (cameraSpeedMultiplier > 0 ? cameraSpeedMultiplier : 1);

        m_mapCameraState = MapCameraState.State_CameraCloseUp;
    }

    /// <summary>
    /// Same as FocusOnBuilding with an explicit destination point.
    /// </summary>
    public void FocusOnPosition(Vector3 position, FocusEndDelegate _focusEndDelegate = null)
    {
        if (m_mapCameraState == BuildingManager.MapCameraState.State_ZoomRotate || m_mapCameraState == BuildingManager.MapCameraState.State_FixRotate)
            return;

        m_focusEndDelegate = _focusEndDelegate;

        m_cameraPos = MainGameObject.Instance.gameplayCamera.transform.localPosition;
        m_selectionStartTime = Time.time;
        m_selectionCamTarget = GetCameraTargetPoint();

        m_selectionBuildingCenter = position;

        selectionTimeMultiplied = selectionTime * (cameraSpeedMultiplier > 0 ? cameraSpeedMultiplier : 1);

        m_mapCameraState = MapCameraState.State_CameraCloseUp;
    }

    /// <summary>
    /// Projects the screen centre onto the map and keeps its first two local components within half
    /// of Columns * CellSize and Rows * CellSize, less orthographicSize * cameraTiles. The camera
    /// is only moved when a limit applied, keeping its current z.
    /// </summary>
    private void ClampCameraPosition()
    {
        // Get camera worldPosition
        Vector2 screenCenter = TheCamera.pixelRect.center;
        TownMap townMap = LevelManager.Instance.townMap;
        Vector3 worldCameraPos = townMap.ScreenToWorld(screenCenter);
        Vector2 camLocalPos = townMap.WorldToLocal(worldCameraPos);

        float offset = TheCamera.orthographicSize * cameraTiles;
        bool changed = false;
        if (camLocalPos.x < -townMap.Columns * townMap.CellSize * 0.5f + offset)
        {
            camLocalPos.x = -townMap.Columns * townMap.CellSize * 0.5f + offset;
            changed = true;
        }
        else if (camLocalPos.x > townMap.Columns * townMap.CellSize * 0.5f - offset)
        {
            camLocalPos.x = townMap.Columns * townMap.CellSize * 0.5f - offset;
            changed = true;
        }

        if (camLocalPos.y < -townMap.Rows * townMap.CellSize * 0.5f + offset)
        {
            camLocalPos.y = -townMap.Rows * townMap.CellSize * 0.5f + offset;
            changed = true;
        }
        else if (camLocalPos.y > townMap.Rows * townMap.CellSize * 0.5f - offset)
        {
            camLocalPos.y = townMap.Rows * townMap.CellSize * 0.5f - offset;
            changed = true;
        }

        if (changed)
        {
            worldCameraPos = townMap.LocalToWorld(camLocalPos);
            worldCameraPos.z = TheCamera.transform.localPosition.z;
            TheCamera.transform.localPosition = worldCameraPos;
        }
    }

    /// <summary>
    /// Each scroll event moves the scale by exactly 0.1, whatever its size. The lower floor here is
    /// 1, and UpdateCameraScale then clamps to minSize and maxSize in orthographic mode.
    /// </summary>
    public void OnMouseScroll(float fScale)
    {
        m_currentScale += fScale > 0 ? 0.1f : -0.1f;

        if (m_currentScale < 1.0f)
        {
            m_currentScale = 1.0f;
        }

        UpdateCameraScale();
        ChangeScaleBuildingPlates(m_currentScale);
        LimitCameraMovement();
    }

    /// <summary>
    /// Unlike OnMouseScroll, this does not rescale the building plates.
    /// </summary>
    public void OnKeyboardZoom(float zoomDelta)
    {
        m_currentScale += zoomDelta;
        UpdateCameraScale();
        LimitCameraMovement();
    }

    /// <summary>
    /// Uses the mouse position rather than the input channel. Only the first collider hit counts,
    /// and returning true tells OnTap that the tap was consumed.
    /// </summary>
    public bool PickObject()
    {
        Ray ray = MainGameObject.Instance.gameplayCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hitInfo;
        if (Physics.Raycast(ray, out hitInfo))
        {
            InputHandler inputTap = hitInfo.transform.gameObject.GetComponent<InputHandler>();

            if (inputTap != null)
            {
                inputTap.OnTap();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Succeeds only when the hit collider has a Plate whose parent is a BuildingPlate linked to a
    /// building. That plate gets the tap and its building is returned; otherwise returns null.
    /// </summary>
    public BuildingInstance PickObjectBuildingHelper()
    {
        Ray ray = MainGameObject.Instance.gameplayCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hitInfo;
        if (Physics.Raycast(ray, out hitInfo))
        {
            Plate plate = hitInfo.transform.gameObject.GetComponent<Plate>();
            if (plate != null && plate.parentPlate != null)
            {
                BuildingPlate buildingPlate = plate.parentPlate as BuildingPlate;
                if (plate != null && buildingPlate != null && buildingPlate.buildingInstance != null)
                {
                    BuildingInstance buildingInstance = buildingPlate.buildingInstance;
                    plate.OnTap();
                    return buildingInstance;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Rotates the building being placed if there is one, otherwise the selection, which must then
    /// be set. The placement mesh is refreshed before the validity check that drives the confirm
    /// button and shaders.
    /// </summary>
    public void OnMenuRotate()
    {
        TownMap townMap = LevelManager.Instance.townMap;
        if (m_tempBuilding != null)
        {
            m_tempBuilding.Rotate();
            Vector3 localPosition = m_tempBuilding.transform.localPosition;
            m_tempBuilding.UpdatePlacementMesh(townMap, localPosition);
            BuildingMenu.Instance.EnableMenuButton(confirmButtonId.Value, m_tempBuilding.ValidatePosition(townMap, localPosition));
            m_tempBuilding.UpdatePlacementShaders(m_tempBuilding.ValidatePosition(townMap, localPosition));
        }
        else
        {
            m_selectedBuilding.Rotate();
            Vector3 localPosition = m_selectedBuilding.transform.localPosition;
            m_selectedBuilding.UpdatePlacementMesh(townMap, localPosition);
            BuildingMenu.Instance.EnableMenuButton(confirmButtonId.Value, m_selectedBuilding.ValidatePosition(townMap, localPosition));
            m_selectedBuilding.UpdatePlacementShaders(m_selectedBuilding.ValidatePosition(townMap, localPosition));
        }
    }

    /// <summary>
    /// The refund is computed and stored before RemoveBuilding, because computing it needs the
    /// building's components.
    /// </summary>
    public void SellBuildingDelegate()
    {
        Cost sellCost = GetSellingCost(m_selectedBuilding);
        if (sellCost != null)
        {
            StorageManager.Instance.Store(sellCost.mainCosts);
            if (NWPDDNA.Instance)
            {
                NWPDDNA.Instance.SendSellBuildingEvent(m_selectedBuilding.buildingAsset, sellCost.mainCosts);
            }
        }

        RemoveBuilding(m_selectedBuilding);
        SetSelectedBuilding(null);
        BuildingMenu.Instance.Close();
    }

    /// <summary>
    /// With no refund, the building is sold at once with no confirmation. Otherwise a confirmation
    /// is shown if storage can take the refund, else a storage-full message and nothing is sold.
    /// </summary>
    public void OnMenuSell()
    {
        Cost sellCost = GetSellingCost(m_selectedBuilding);

        if (sellCost == null)
        {
            SellBuildingDelegate();
            return;
        }

        if (sellCost == null || StorageManager.Instance.CanStore(sellCost.mainCosts))
        {
            MessageBox.MessageBoxData messageBoxData = new MessageBox.MessageBoxData(sellCost.mainCosts);
            messageBoxData.building = m_selectedBuilding;

            WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.ConfirmSell,
                messageBoxData,
                SellBuildingDelegate);
        }
        else
        {
            WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.StorageFull,
                new MessageBox.MessageBoxData(sellCost.mainCosts, true));
        }
    }

    /// <summary>
    /// Each main build cost is multiplied by sellFraction and truncated by the int cast, so 25 *
    /// 0.5 gives 12. Returns null when there is no Build component or the total is zero. A building
    /// with a Build component must also have a Sell component.
    /// </summary>
    public Cost GetSellingCost(BuildingInstance building)
    {
        Cost sellCost = new Cost();
        BuildingComponent_Build bCmpBuild = building.GetComponent<BuildingComponent_Build>();
        int totalValue = 0;
        if (bCmpBuild)
        {
            BuildingComponentAsset_Build bCmpAssetBuild = bCmpBuild.asset as BuildingComponentAsset_Build;

            BuildingComponentAsset_Sell bCmpAssetSell = building.GetComponent<BuildingComponent_Sell>().asset as BuildingComponentAsset_Sell;
            for (int nIndex = 0; nIndex < bCmpAssetBuild.actionCost.mainCosts.Count; ++nIndex)
            {
                int amount = (int) (bCmpAssetBuild.actionCost.mainCosts[nIndex].amount*bCmpAssetSell.sellFraction);
                sellCost.mainCosts.Add(new ProductAmount(bCmpAssetBuild.actionCost.mainCosts[nIndex].product, amount));
                totalValue += amount;
            }
        }

        if (totalValue > 0)
            return sellCost;
        
        return null;
    }

    /// <summary>
    /// Pairs with DisableInputOnHud: input is captured while a building is placed or moved and
    /// released on accept or reject.
    /// </summary>
    public void ReleaseInputOnHud()
    {
        BuildingPanelInput panelInput = MainGameObject.Instance.hudObject.GetComponent<BuildingPanelInput>();
        panelInput.SetupButtons();
        Gfx2DInputManager.ReleaseInput(panelInput);
    }

    public void DisableInputOnHud()
    {
        BuildingPanelInput panelInput = MainGameObject.Instance.hudObject.GetComponent<BuildingPanelInput>();
        panelInput.SetupButtons();
        Gfx2DInputManager.CaptureInput(panelInput);
    }

    /// <summary>
    /// Does nothing without a temp or selected building. A new building is accepted and serialised
    /// according to its asset's serializeObject flag, then the camera may focus on it. A moved
    /// building commits its position and reports its cell.
    /// </summary>
    public void OnMenuAccept()
    {
        if (m_selectedBuilding == null && m_tempBuilding == null)
            return;

        ReleaseInputOnHud();

        var townMap = LevelManager.Instance.townMap;

        BuildingAsset asset = null;
        BuildingInstance buildingInstance = null;
        if (m_tempBuilding)
        {
            asset = m_tempBuilding.buildingAsset;
            m_tempBuilding.OnAccept(townMap, asset.serializeObject, asset.serializeObject);

            buildingInstance = m_tempBuilding;

            SetFocusScale();
            if (asset.focusOnAccept)
                FocusOnBuilding(buildingInstance, null);

            m_tempBuilding = null;

            if (TutorialManager.Instance != null)
                TutorialManager.Instance.OnEventFromLogic(TutorialAsset.InputType.acceptBuilding);

            BuildingComponent_Build b = buildingInstance.GetComponent<BuildingComponent_Build>();
            // The drone notification is scheduled only when the notification manager exists, the
            // building has a Build component, and a drone is free.
            if (LocalNotificationManager.Instance && b && DroneLogic.helper.GetUsableDronesNumber() > 0)
                LocalNotificationManager.Instance.ScheduleDroneNotification(b, LocalNotificationManager.NotificationType.Building);
        }
        else if (m_selectedBuilding != null)
        {
            m_selectedBuilding.OnChangePosition(townMap);

            buildingInstance = m_selectedBuilding;

            int row, col;
            townMap.GetCellFromLocalCoord(buildingInstance.transform.localPosition, out row, out col);

            if (NWPDDNA.Instance)
            {
                NWPDDNA.Instance.SendBuildingMoveEvent(buildingInstance.buildingAsset, row, col);
            }

        }

        SetSelectedBuilding(null);
        m_bAllowMoving = false;

        MainGameObject.Instance.hudObject.Restore();

        // For chained assets, the next piece is placed next to the one just accepted. The cell is
        // shifted down by one to match the minus-one offset used at creation, then stored as the
        // latest road cell. For example, after (4,6) then (4,7) the direction is east, so (4,8) is
        // tried first.
        if (asset != null && asset.buildMultiple)
        {
            int crtRow;
            int CrtCol;
            townMap.GetCellFromLocalCoord(buildingInstance.transform.localPosition, out crtRow, out CrtCol);
            crtRow--;
            CrtCol--;
            StoreRoadCell(crtRow * townMap.ColumnsEx + CrtCol);
            int newCell = -1;
            switch (GetPreferedRoadDirection())
            {
                case DirectionEnum.north:
                    if (townMap.TestCell(crtRow + 1, CrtCol, buildingInstance))
                        newCell = (crtRow + 1) * townMap.ColumnsEx + CrtCol;
                    break;
                case DirectionEnum.east:
                    if (townMap.TestCell(crtRow, CrtCol + 1, buildingInstance))
                        newCell = crtRow * townMap.ColumnsEx + CrtCol + 1;
                    break;
                case DirectionEnum.south:
                    if (townMap.TestCell(crtRow - 1, CrtCol, buildingInstance))
                        newCell = (crtRow - 1) * townMap.ColumnsEx + CrtCol;
                    break;
                case DirectionEnum.west:
                    if (townMap.TestCell(crtRow, CrtCol - 1, buildingInstance))
                        newCell = crtRow * townMap.ColumnsEx + CrtCol - 1;
                    break;
            }



            // If the preferred cell fails, a neighbour valid for this building is tried, then any
            // neighbour at all. CreateBuildingImpl then makes the new piece the temp building and
            // the selection.
            if (newCell < 0) //first, try preffered direction, else go random
            {
                newCell = townMap.GetNeighborCell(crtRow, CrtCol, buildingInstance);
                if (newCell < 0)
                    newCell = townMap.GetNeighborCell(crtRow, CrtCol, null);
            }

            Vector3 targetPoint = townMap.GetCellCoord(newCell);

            buildingInstance = CreateBuildingImpl(targetPoint, asset);

            // These focus fields only take effect while the state is State_CameraCloseUp, for
            // example when focusOnAccept has already started a focus.
            m_cameraPos = MainGameObject.Instance.gameplayCamera.transform.localPosition;
            m_selectionStartTime = Time.time;
            m_selectionCamTarget = GetCameraTargetPoint();

            m_selectionBuildingCenter = GetBuildingCenter(buildingInstance);
        }
        else
        {
            BuildingMenu.Instance.Close();
        }

        // Links are not updated while the building is still under construction.
        if (buildingInstance.currentState != BuildingManager.Instance.buildingStates.buildingState.stateId.Value)
        {
            BuildingComponent_Link.UpdateLinks();
        }

        if (buildingInstance.IsDisabled)
        {
            if (currentHud != null)
            {
                currentHud.Back();
                currentHud = null;
            }
            MainGameObject.Instance.ingameInfoSystem.DisplayMessage("No road connection to the entrance!");
        }
    }

    /// <summary>
    /// A new building is destroyed at once. A moved building returns to its backed-up position and
    /// is written back into the map cells that OnMenuMove cleared. In both cases the selection,
    /// move flag, HUD and input capture are reset.
    /// </summary>
    public void OnMenuReject()
    {
        if (m_tempBuilding != null)
        {
            m_tempBuilding.OnDestroyed();
            m_tempBuilding.OnMenuReject();
            RemoveFromBuildingList(m_tempBuilding);
            DestroyImmediate(m_tempBuilding.gameObject);
        }
        else
        {
            m_selectedBuilding.RestorePosition();
            m_selectedBuilding.Select(false, false);
            m_selectedBuilding.UpdatePlacementShaders(true);

            TownMap townMap = LevelManager.Instance.townMap;
            townMap.UpdateMap(m_selectedBuilding, m_selectedBuilding);
            m_selectedBuilding.OnMenuReject();
        }

        SetSelectedBuilding(null);
        m_bAllowMoving = false;

        MainGameObject.Instance.hudObject.Restore();

        ReleaseInputOnHud();

        BuildingMenu.Instance.Close();
    }

    /// <summary>
    /// With no selection the window opens without a check. Otherwise the building's CanShowWindow
    /// decides. A notification-only call skips opening but still deselects.
    /// </summary>
    public void OnOpenWindow(string windowId, bool bNotificationOnly)
    {
        if (m_selectedBuilding == null || m_selectedBuilding.CanShowWindow(windowId))
        {
            WindowManager.currentBuilding = m_selectedBuilding;
            if (!bNotificationOnly)
            {
                WindowManager.Instance.OpenWindow(windowId);
                BuildingMenu.Instance.Close();
            }
            SelectBuilding(m_selectedBuilding, false);
            SetSelectedBuilding(null);
        }
    }

    /// <summary>
    /// Requires a selection. The position is backed up for OnMenuReject, the building's cells are
    /// cleared so they are free while it moves, and the move-state menu opens. Any HUD is closed
    /// and HUD input captured.
    /// </summary>
    public void OnMenuMove()
    {
        TownMap townMap = LevelManager.Instance.townMap;

        m_bAllowMoving = true;

        m_selectedBuilding.Select(true, true);
        m_selectedBuilding.BackupPosition();
        m_selectedBuilding.SetHighlight(false);

        BuildingMenu.Instance.Open(GetMenuItems(buildingStates.moveState, m_selectedBuilding), true);

        townMap.UpdateMap(m_selectedBuilding, null);
        m_selectedBuilding.UpdatePlacementMesh(townMap, m_selectedBuilding.transform.localPosition);
        m_selectedBuilding.UpdatePlacementShaders(m_selectedBuilding.ValidatePosition(townMap, m_selectedBuilding.transform.localPosition));

        if (currentHud)
        {
            currentHud.Close();
            currentHud = null;
        }

        DisableInputOnHud();
    }

    public void OnMenuProduction()
    {
    }

    public void OnMenuStorage()
    {
    }

    public void OnMenuMarket()
    {
    }

    public void OnMenuMissions()
    {
    }

    public void OnMenuNoticeBoard()
    {
    }

    public void OnMenuUpgrade()
    {
    }

    /// <summary>
    /// Closes the menu first, then upgrades the storage and refreshes the window. The upgrade HUD
    /// is closed only when the window is a StorageWindowContent.
    /// </summary>
    public void OnConfirmEndlessUpgrade()
    {
        BuildingMenu.Instance.Close();
        BuildingComponent_EndlessUpgrade bc = storage.GetComponent<BuildingComponent_EndlessUpgrade>();
        if (bc != null)
        {
            bc.DoUpgrade();
            WindowManager.Instance.window.GetContent(true).OnRefresh();
            StorageWindowContent storageWindowContent = WindowManager.Instance.window.GetContent(true) as StorageWindowContent;
            if (storageWindowContent) storageWindowContent.upgradeHud.Close();
        }
    }

    /// <summary>
    /// Returns a new list copied from the upgrade cost, or null when the storage has no
    /// endless-upgrade component.
    /// </summary>
    public List<ProductAmount> GetStorageUpgradeCost()
    {
        BuildingComponent_EndlessUpgrade bc = storage.GetComponent<BuildingComponent_EndlessUpgrade>();
        if (bc != null)
        {
            Cost cost = bc.GetUpgradeCost();
            return new List<ProductAmount>(cost.mainCosts);
        }

        return null;
    }

    /// <summary>
    /// Uses the next level's capacity when the table has one, else the current level's. With four
    /// entries, level 2 reads index 3 and level 3 also reads index 3.
    /// </summary>
    public int GetStorageUpgradeSlots()
    {
        BuildingComponentAsset_Storage storageAsset = storage.asset as BuildingComponentAsset_Storage;
        int level = 0;
        if (storageAsset.perLevelCapacity.Count > storage.buildingInstance.GetBuildingLevel() + 1)
            level = storage.buildingInstance.GetBuildingLevel() + 1;
        else
            level = storage.buildingInstance.GetBuildingLevel();

        return storageAsset.perLevelCapacity[level];
    }

    /// <summary>
    /// A null cost shows a message and stops. When TestConvertProducts returns false the upgrade
    /// runs at once; otherwise it is left to the OnConfirmEndlessUpgrade callback passed in.
    /// </summary>
    public void OnEndlessUpgrade()
    {
        BuildingComponent_EndlessUpgrade bc = storage.GetComponent<BuildingComponent_EndlessUpgrade>();
        if (bc != null)
        {
            Cost cost = bc.GetUpgradeCost();
            if (cost == null)
            {
                WindowManager.Instance.messageBox.ShowMessageDefault(null, null, null, "Can not upgrade", "Storage");
                return;
            }

            if (!StorageManager.Instance.TestConvertProducts(cost.mainCosts, OnConfirmEndlessUpgrade, NWPDDNA.TransactionEvent.SELL, false, true))
            {
                OnConfirmEndlessUpgrade();
            }
        }
    }


    public void OnCleanDebris()
    {
    }

    /// <summary>
    /// The second SelectBuilding call passes null with bSelect true, which clears the selection and
    /// also sets WindowManager.currentBuilding to null.
    /// </summary>
    public void OnConfirmCleanDebris()
    {
        BuildingMenu.Instance.Close();
        m_selectedBuilding.StartCleanup();
        SelectBuilding(m_selectedBuilding, false);
        SelectBuilding(null, true);
    }

    /// <summary>
    /// Same as OpenBuildingMenu, but does nothing without a selection.
    /// </summary>
    public void RefreshBuildingMenu()
    {
        if (m_selectedBuilding == null)
            return;

        List<MenuButtonData> buildingMenu = GetMenuItems(GetStateData(m_selectedBuilding), m_selectedBuilding);
        if (buildingMenu.Count <= 0)
        {
            BuildingMenu.Instance.Close();
        }
        else
        {
            BuildingMenu.Instance.Open(buildingMenu);
        }
    }
    #endregion

    public override void OnPreInit()
    {
    }

    /// <summary>
    /// Listeners are added here, so destroy and select events are only handled after
    /// initialisation.
    /// </summary>
    public override void OnInit()
    {
        base.OnInit();
        AddEventListeners();
    }

    private void AddEventListeners()
    {
        EventManager.AddEventListener(EventManager.EventTypes.BUILDING_DESTROY, OnBuildingDestroyed);
        EventManager.AddEventListener(EventManager.EventTypes.BUILDING_SELECT, OnBuildingSelected);
    }
    
    /// <summary>
    /// A non-null argument that is not a BuildingInstance becomes null through the as-cast, which
    /// clears the selection.
    /// </summary>
    private void OnBuildingSelected(object arg0)
    {
        if (arg0 != null)
        {
            BuildingInstance instance = arg0 as BuildingInstance;
            SelectBuilding(instance, true);
        }
    }

    private void OnBuildingDestroyed(object arg0)
    {
        if (arg0 != null)
        {
            BuildingInstance instance = arg0 as BuildingInstance;
            RemoveBuilding(instance);
        }
    }

    /// <summary>
    /// In orthographic mode the scale is clamped, shader quality follows it, and the tutorial
    /// camera copies the size while it is active. In perspective mode the scale is a distance, and
    /// the camera is placed that far back from its ground look-at point, or from the origin if the
    /// ray misses.
    /// </summary>
    public void UpdateCameraScale()
    {
        UnityEngine.Camera theCamera = MainGameObject.Instance.gameplayCamera;
        if (theCamera.orthographic)
        {
            m_currentScale = Mathf.Clamp(m_currentScale, minSize, maxSize);
            if(MainGameObject.Instance != null)
                MainGameObject.Instance.UpdateShaderQualityByZoom(m_currentScale, minSize, maxSize); 

            theCamera.orthographicSize = m_currentScale;
            if (TutorialManager.Instance != null && MainGameObject.Instance.tutorialBuildingCamera.gameObject.activeInHierarchy)
            {
                MainGameObject.Instance.tutorialBuildingCamera.orthographicSize = theCamera.orthographicSize;
            }
        }
        else
        {
            Ray ray = new Ray(theCamera.transform.position, theCamera.transform.forward);

            groundPlane.SetNormalAndPosition(transform.TransformDirection(Vector3.up), Vector3.zero);
            float hitDist = 0.0f;

            if (groundPlane.Raycast(ray, out hitDist))
            {
                Vector3 worldLookAt = ray.GetPoint(hitDist);
                TheCamera.transform.localPosition = worldLookAt - TheCamera.transform.forward * m_currentScale;
            }
            else
            {
                Debug.LogError("bullshit camera orientation");
                TheCamera.transform.localPosition = -TheCamera.transform.forward * m_currentScale;
            }
        }
    }

    public void SwitchCameraMode()
    {
    }

    /// <summary>
    /// The action runs before the selection is cleared, so the building is still selected while it
    /// handles the call.
    /// </summary>
    public void OnSpecificFunction(int id, Type componentType)
    {
        if (m_selectedBuilding == null)
            return;

        m_selectedBuilding.OnSpecificFunction(componentType, id);
        SetSelectedBuilding(null);
        BuildingMenu.Instance.Close();
    }

    /// <summary>
    /// Closes the menu only when the building has a speed-up component; otherwise the selection
    /// stays.
    /// </summary>
    public void OnSpeedUp()
    {
        if (m_selectedBuilding == null)
            return;

        IBuildingComponent_SpeedUp speedUp = m_selectedBuilding.GetComponent<IBuildingComponent_SpeedUp>();
        if (speedUp != null)
        {
            speedUp.OnSpeedUp();
            SetSelectedBuilding(null);
            BuildingMenu.Instance.Close();
        }
    }

    public BuildingInstance GetBuilding(Predicate<BuildingInstance> pred)
    {
        return buildingList.Find(pred);
    }

    public void RefreshBuildingHud()
    {
        if (currentHud != null) currentHud.Refresh(false);
    }

    /// <summary>
    /// Computes the arithmetic mean of the stored samples; (2,0,0) and (4,0,0) give (3,0,0). An
    /// empty window gives zero.
    /// </summary>
    private void CalculateCameraMedianSpeed()
    {
        m_MedianCameraSpeed = Vector3.zero;
        foreach (var v in m_CameraMapSpeedLatestFrames)
        {
            m_MedianCameraSpeed += v;
        }
        if (m_CameraMapSpeedLatestFrames.Count > 0)
        {
            m_MedianCameraSpeed /= (float)m_CameraMapSpeedLatestFrames.Count; 
        }
    }

    private void ResetCameraSpeedArray()
    {
        m_CameraMapSpeedLatestFrames.Clear();
    }

    /// <summary>
    /// Drops the oldest sample once the window is larger than mapDragLookAtFramesCnt.
    /// </summary>
    private void AddCameraSpeed(Vector3 v)
    {
        m_CameraMapSpeedLatestFrames.Add(v);
        if (m_CameraMapSpeedLatestFrames.Count > mapDragLookAtFramesCnt)
        {
            m_CameraMapSpeedLatestFrames.RemoveAt(0);
        }
    }

    /// <summary>
    /// Moves by direction within productionBuildingInstances and wraps around: with four entries,
    /// index 3 plus 1 becomes 0. If the selection is not in the list, index 0 is used.
    /// </summary>
    internal void SetNewProductionBuildingSelected(int direction)
    {
        if(m_selectedBuilding != null)
        {
            int selectedIndex = 0;

            for (int index = 0; index < productionBuildingInstances.Count; index++)
            {   
                if(productionBuildingInstances[index] == m_selectedBuilding)
                {
                    selectedIndex = index + direction;
                }
            }
            
            if(selectedIndex > productionBuildingInstances.Count - 1)
            {
                selectedIndex -= productionBuildingInstances.Count;
            }else if(selectedIndex < 0)
            {
                selectedIndex = productionBuildingInstances.Count + selectedIndex;
            }
            SelectBuilding(productionBuildingInstances[selectedIndex], true);
        }
    }

    #region custom input

    /// <summary>
    /// Frees both channel slots and idles the camera.
    /// </summary>
    private void InitInput()
    {
        m_listeningChannels[0] = null;
        m_listeningChannels[1] = null;
        m_mapCameraState = MapCameraState.State_Idle;
    }

    void DoLog(Gfx2DInputTypeEnum type, int count, Gfx2DInputManager.InputChannel inputChannel)
    {
    }

    /// <summary>
    /// Stores a copy, so later changes to the source channel are only seen when the next event
    /// copies it again.
    /// </summary>
    public void StartListeningChannel(Gfx2DInputManager.InputChannel inputChannel, int channelIndex)
    {
        m_listeningChannels[channelIndex] = new Gfx2DInputManager.InputChannel();
        m_listeningChannels[channelIndex].CopyValues(inputChannel);
    }

    /// <summary>
    /// A BuildTool sees every event first and can stop further handling by setting freezInput.
    /// </summary>
    public void OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
    {
        if (BuildTool.Instance)
        {
            BuildTool.Instance.OnReceiveInput(inputChannel, canvasPosition, inputType);
            if (BuildTool.freezInput)
                return;
        }

        switch (inputType)
        {

            // A release ends any pinch, may start inertia, frees the channel's slot, and moves
            // slot 1 into an empty slot 0.
            case Gfx2DInputTypeEnum.up:
                {
                    DoLog(inputType, 1, inputChannel);

                    if (m_mapCameraState == MapCameraState.State_ZoomRotate)
                    {
                        OnResizeEnd();
                    }

                    ResetDragCamera(inputChannel);

                    if (m_listeningChannels[0] != null)
                    {
                        if (m_listeningChannels[0].id == inputChannel.id)
                        {
                            m_listeningChannels[0] = null;
                        }
                    }
                    if (m_listeningChannels[1] != null)
                    {
                        if (m_listeningChannels[1].id == inputChannel.id)
                        {
                            m_listeningChannels[1] = null;
                        }
                    }

                    if (m_listeningChannels[0] == null)
                    {
                        m_listeningChannels[0] = m_listeningChannels[1];
                        m_listeningChannels[1] = null;
                    }

                    DoLog(inputType, 2, inputChannel);
                    break;
                }
            // A touch while a HUD is open backs out of it and cancels the tap. Any touch stops
            // inertia, and a second finger during idle or dragging starts a pinch.
            case Gfx2DInputTypeEnum.down:
                {
                    DoLog(inputType, 1, inputChannel);

                    if (m_mapCameraState == MapCameraState.State_ZoomRotate)
                    {
                        OnResizeEnd();
                    }

                    ResetDragCamera(inputChannel);

                    if (currentHud != null)
                    {
                        currentHud.Back();
                      
                        if(BuildingMenu.Instance.IsOpen)
                        {
                            UnselectCurrentBuilding();
                            BuildingMenu.Instance.Close();
                        }

                        Gfx2DInputManager.Instance.InvalidateTap(inputChannel);
                    }
                    m_startCameraInertiaTime = 0.0f;
                    if (m_listeningChannels[0] == null || m_listeningChannels[0].id == inputChannel.id)
                    {
                        StartListeningChannel(inputChannel, 0);
                    }
                    else
                    {
                        StartListeningChannel(inputChannel, 1);
                    }

                    if (m_mapCameraState == MapCameraState.State_InertialDrag)
                    {
                        m_mapCameraState = MapCameraState.State_Idle;
                    }

                    if (m_mapCameraState == MapCameraState.State_Idle || m_mapCameraState == MapCameraState.State_DragMap || m_mapCameraState == MapCameraState.State_DragBuilding)
                    {
                        if (m_listeningChannels[0] != null)
                        {
                            if (m_listeningChannels[1] != null)
                            {
                                StartResize();
                            }
                        }
                    }

                    DoLog(inputType, 2, inputChannel);
                    break;
                }

            // A single-finger drag that starts on the selected building while it can move drags
            // the building. Any other single-finger drag pans the map, and two fingers start a
            // pinch.
            case Gfx2DInputTypeEnum.beginDrag:
                {
                    DoLog(inputType, 1, inputChannel);

                    if (m_listeningChannels[0] == null || m_listeningChannels[0].id == inputChannel.id)
                    {
                        StartListeningChannel(inputChannel, 0);
                    }
                    else
                    {
                        StartListeningChannel(inputChannel, 1);
                    }

                    if (m_mapCameraState == MapCameraState.State_Idle)
                    {
                        if (m_listeningChannels[0] != null)
                        {
                            if (m_listeningChannels[1] == null)
                            {
                                if (PointerOnBuilding(m_selectedBuilding, inputChannel, inputChannel.startPosition) && m_bAllowMoving)
                                {
                                    StartDragBuilding(inputChannel, canvasPosition);

                                }
                                else
                                {
                                    StartDragMap(inputChannel, canvasPosition);
                                }
                            }
                            else
                            {
                                StartResize();
                            }
                        }
                    }

                    if (m_mapCameraState == MapCameraState.State_Idle || m_mapCameraState == MapCameraState.State_DragMap || m_mapCameraState == MapCameraState.State_DragBuilding)
                    {
                        if (m_listeningChannels[0] != null)
                        {
                            if (m_listeningChannels[1] != null)
                            {
                                StartResize();
                            }
                        }
                    }

                    DoLog(inputType, 2, inputChannel);
                    if(currentHud != null)
                    {
                        // Starting a drag closes every panel of the open HUD.
                        currentHud.CloseAll();
                    }
                    break;
                }
            // A drag event that arrives while idle also starts a map pan, even without a beginDrag
            // first.
            case Gfx2DInputTypeEnum.drag:
                {
                    DoLog(inputType, 1, inputChannel);

                    if (m_listeningChannels[0] == null || m_listeningChannels[0].id == inputChannel.id)
                    {
                        StartListeningChannel(inputChannel, 0);
                    }
                    else
                    {
                        StartListeningChannel(inputChannel, 1);
                    }

                    if (m_mapCameraState == MapCameraState.State_Idle)
                    {
                        if (m_listeningChannels[1] == null)
                        {
                            StartDragMap(inputChannel, canvasPosition);
                        }
                        else
                        {

                            StartResize();
                        }
                    }

                    if (m_mapCameraState == MapCameraState.State_Idle || m_mapCameraState == MapCameraState.State_DragMap || m_mapCameraState == MapCameraState.State_DragBuilding)
                    {
                        if (m_listeningChannels[0] != null)
                        {
                            if (m_listeningChannels[1] != null)
                            {
                                StartResize();
                            }
                        }
                    }

                    DoLog(inputType, 2, inputChannel);
                    break;
                }
            case Gfx2DInputTypeEnum.endDrag:
                {
                    longPress = false;
                    break;
                }

            // An open main HUD swallows the click. During placement a click that is not the end of
            // a long press snaps the building to the touched cell. Only a single-finger click
            // while idle counts as a tap.
            case Gfx2DInputTypeEnum.click:
            {
                if (m_listeningChannels[0] == null || m_listeningChannels[0].id == inputChannel.id)
                {
                    StartListeningChannel(inputChannel, 0);
                }
                else
                {
                    StartListeningChannel(inputChannel, 1);
                }
                    if (BuildTool.Instance)
                        return;

                if (MainGameObject.Instance.hudObject.IsOpen())
                {
                    MainGameObject.Instance.hudObject.Close();
                        Gfx2DInputManager.Instance.InvalidateTap(inputChannel);
                    return;
                }

                if (m_bAllowMoving && !longPress)
                {
                    DragBuilding(m_listeningChannels[0], m_listeningChannels[0].position, false);
                }

                if (m_mapCameraState == MapCameraState.State_Idle && m_listeningChannels[0] != null && m_listeningChannels[1] == null)
                {
                    OnTap(inputChannel, canvasPosition);
                }

                    longPress = false;

                break;
            }
            case Gfx2DInputTypeEnum.longPress:
                {
                    longPress = true;
                    OnLongPress(inputChannel, canvasPosition);
                    break;
                }
            default:
                break;

        }

        // Zoom and rotate flags only make sense with two fingers, so they are cleared whenever
        // fewer remain.
        if (m_listeningChannels[0] == null || m_listeningChannels[1] == null)
        {
            isZooming = isRotating = false;
        }
    }

    /// <summary>
    /// Only releasing the primary finger ends a drag. For a map drag the averaged speed decides
    /// between inertia and idle. For a building drag no speed is measured, so the state becomes
    /// InertialDrag only if m_startCameraInertiaTime is still nonzero.
    /// </summary>
    private void ResetDragCamera(Gfx2DInputManager.InputChannel inputChannel)
    {
        if (m_mapCameraState == MapCameraState.State_DragMap || m_mapCameraState == MapCameraState.State_DragBuilding)
        {
            if (m_listeningChannels[0] != null)
                if (m_listeningChannels[0].id == inputChannel.id)
                {
                    if (m_mapCameraState == MapCameraState.State_DragMap)
                    {
                        CalculateCameraMedianSpeed();
                        if (m_MedianCameraSpeed.magnitude > cameraSpeedTreshold)
                        {
                            m_startCameraInertiaTime = Time.time;
                        }
                    }
                    m_mapCameraState = m_startCameraInertiaTime > 0.0f ? MapCameraState.State_InertialDrag : MapCameraState.State_Idle;
                }
        }
    }

    /// <summary>
    /// OnceASecondUpdate is called from here, so it runs every frame and updates each active
    /// building.
    /// </summary>
    void Update()
    {
        OnceASecondUpdate();
    }


    private void OnceASecondUpdate()
    {
        foreach (BuildingInstance buildingPlate in buildingList)
            if (buildingPlate.gameObject.activeInHierarchy)
                buildingPlate.DoUpdate();
    }

    /// <summary>
    /// Runs after Update. Each frame it advances whichever camera state is active, and it does
    /// nothing until loading has enabled input.
    /// </summary>
    void LateUpdate()
    {
        if (!canProcessInputEvents)
        {
            return;
        }

        if (m_mapCameraState == MapCameraState.State_CameraCloseUp)
        {
            if (!m_bCloseUpMode)
            {
                // The offset is applied from the starting camera position each frame rather than
                // added up, so frame timing does not make it drift. The zoom blends only when
                // start and target differ.
                if (m_selectionStartTime > 0 && m_selectionStartTime + selectionTimeMultiplied > Time.time)
                {
                    float t = selectionCurve.Evaluate(selectionCurve.length * (Time.time - m_selectionStartTime) /
                                                      selectionTimeMultiplied);
                    MainGameObject.Instance.gameplayCamera.transform.localPosition = m_cameraPos +
                                                                                     (m_selectionBuildingCenter - m_selectionCamTarget)*t;
                    if (startZoomFactor != targetZoomFactor)
                    {
                        m_currentScale = Mathf.Lerp(startZoomFactor, targetZoomFactor, t);
                        ChangeScaleBuildingPlates(m_currentScale);
                        UpdateCameraScale();
                    }
                }
                else
                {
                    if (m_focusEndDelegate != null)
                    {
                        m_focusEndDelegate();
                        m_focusEndDelegate = null;
                    }
                    else
                    {
                        m_mapCameraState = MapCameraState.State_Idle;
                    }
                }
            }
            else
            {
                if (closeUpState == CloseUpState.finished)
                {
                    if (m_focusEndDelegate != null)
                    {
                        m_focusEndDelegate();
                        m_focusEndDelegate = null;
                    }
                    else
                    {
                        m_mapCameraState = MapCameraState.State_Idle;
                    }
                }
            }
        }
        else if (m_mapCameraState == MapCameraState.State_ZoomRotate)
        {
            // Dropped fingers are pruned first, so a lost second finger ends the pinch instead of
            // resizing with a stale position.
            CheckAutoRotate();

            if (m_listeningChannels[0] == null || m_listeningChannels[1] == null)
            {
                OnResizeEnd();
            }
            else
            {
                Resize();
            }

            ChangeScaleBuildingPlates(m_currentScale);

        }
        else if (m_mapCameraState == MapCameraState.State_DragBuilding)
        {
            DragBuilding(m_listeningChannels[0], m_listeningChannels[0].position);
        }
        else if (m_mapCameraState == MapCameraState.State_DragMap)
        {
            DragMap(m_listeningChannels[0], m_listeningChannels[0].position);
        }
        else if (m_mapCameraState == MapCameraState.State_FixRotate)
        {
            OnAutoRotate();
        }
        else if (m_mapCameraState == MapCameraState.State_InertialDrag)
        {
            OnInertialMovement();
        }
    }

    /// <summary>
    /// The parameter hides the field of the same name. Every non-null plate gets the same uniform
    /// scale, clamped into m_minMaxBuildingPlateScale.
    /// </summary>
    private void ChangeScaleBuildingPlates(float m_currentScale)
    {
        for (int i = 0; i < allBuildingPlates.Count; i++)
        {
            if (allBuildingPlates[i] != null)
            {
                float t = Mathf.Clamp((m_currentScale / refOrthoScale), m_minMaxBuildingPlateScale.x,
                    m_minMaxBuildingPlateScale.y);
                allBuildingPlates[i].SetScale(new Vector3(t, t, t));
            }
        }
    }

    public bool IsMovingBuilding()
    {
       return m_bAllowMoving; 
    }

    /// <summary>
    /// Frees slots whose channel is no longer active in the input manager, then moves slot 1 into
    /// an empty slot 0.
    /// </summary>
    private void CheckAutoRotate()
    {
        if (m_listeningChannels[0] != null)
        {
            if (
                Gfx2DInputManager.Instance.GetActiveInputChannel(m_listeningChannels[0].id) == null)
            {
                m_listeningChannels[0] = null;
            }
        }

        if (m_listeningChannels[1] != null)
        {
            if (
                Gfx2DInputManager.Instance.GetActiveInputChannel(m_listeningChannels[1].id) == null)
            {
                m_listeningChannels[1] = null;
            }
        }


        if (m_listeningChannels[0] == null)
        {
            m_listeningChannels[0] = m_listeningChannels[1];
            m_listeningChannels[1] = null;
        }
    }

    /// <summary>
    /// Converts the touch to a cell without the minus-one offset and tests it against the
    /// building's Rows by Columns footprint. With the anchor at (5,5) and a 2 by 3 footprint, rows
    /// 5 to 6 and columns 5 to 7 count.
    /// </summary>
    private bool PointerOnBuilding(BuildingInstance building, Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition)
    {
        if (building == null)
            return false;

        TownMap townMap = LevelManager.Instance.townMap;
        Gfx2DCanvas gfxCanvas = Gfx2DInputManager.Instance.canvas;
        Vector2 sPos = gfxCanvas.CanvasToScreen(canvasPosition);
        Vector3 localPos = townMap.WorldToLocal(townMap.ScreenToWorld(sPos));
        int row, col;
        townMap.GetCellFromLocalCoord(localPos, out row, out col);

        int row2, col2;
        townMap.GetCellFromLocalCoord(building.transform.localPosition, out row2, out col2);

        if (row >= row2 && col >= col2 &&
            row - row2 < building.Rows && col - col2 < building.Columns)
        {
            return true;
        }


        return false;
    }

    /// <summary>
    /// Rotates the saved camera offset around the saved ground point by a curve-scaled share of
    /// m_targetAngle. When time is up it applies the full angle exactly and returns to idle.
    /// </summary>
    void OnAutoRotate()
    {
        if (Time.time - m_startAutoRotateTime < rotationAdjustTime)
        {
            float t = rotationAdjustCurve.Evaluate(rotationAdjustCurve.length * ((Time.time - m_startAutoRotateTime) / rotationAdjustTime));

            float fDeltaRotate = m_targetAngle * t;
            Matrix4x4 rotMat = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, fDeltaRotate, 0), Vector3.one);
            Camera gameplayCamera = MainGameObject.Instance.gameplayCamera;
            gameplayCamera.transform.localPosition = m_groundPoint + rotMat.MultiplyVector(m_cameraOffset);
            gameplayCamera.transform.LookAt(m_groundPoint, Vector3.up);
        }
        else
        {
            m_startAutoRotateTime = 0;
            Matrix4x4 rotMat = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, m_targetAngle, 0), Vector3.one);
            Camera gameplayCamera = MainGameObject.Instance.gameplayCamera;
            gameplayCamera.transform.localPosition = m_groundPoint + rotMat.MultiplyVector(m_cameraOffset);
            gameplayCamera.transform.LookAt(m_groundPoint, Vector3.up);
            m_mapCameraState = MapCameraState.State_Idle;
        }
    }

    /// <summary>
    /// Moves by the averaged velocity times frame time times the curve value, then clamps to the
    /// map. When time is up the samples are cleared and the state goes idle.
    /// </summary>
    void OnInertialMovement()
    {
        if (Time.time - m_startCameraInertiaTime < cameraInertiaTime)
        {
            float t = cameraInertiaCurve.Evaluate(cameraInertiaCurve.length * ((Time.time - m_startCameraInertiaTime) / cameraInertiaTime));
            MainGameObject.Instance.gameplayCamera.transform.localPosition += m_MedianCameraSpeed * (Time.deltaTime * t);

            //clamp camera position so that we don't go beyond boundaries
            LimitCameraMovement();
        }
        else
        {
            ResetCameraSpeedArray();
            m_startCameraInertiaTime = 0.0f;
            m_mapCameraState = MapCameraState.State_Idle;
        }
    }

    public void StartDragBuildingP(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition)
    {
        StartDragBuilding(inputChannel, canvasPosition);
    }

    /// <summary>
    /// Requires a selection. The offset keeps the building's position relative to the finger for
    /// the whole drag.
    /// </summary>
    private void StartDragBuilding(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition)
    {
        TownMap townMap = LevelManager.Instance.townMap;
        Gfx2DCanvas gfxCanvas = Gfx2DInputManager.Instance.canvas;
        Vector2 sPos = gfxCanvas.CanvasToScreen(canvasPosition);
        Vector3 localPos = townMap.WorldToLocal(townMap.ScreenToWorld(sPos));
        m_buildingOffset = m_selectedBuilding.transform.localPosition - localPos;

        SetCameraStateDragBuilding();
    }

    public void SetCameraStateDragBuilding()
    {
        m_bIsMoving = true;
        m_mapCameraState = MapCameraState.State_DragBuilding;
    }

    public void DragBuildingP(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, bool useBuildingOffset = true)
    {
        DragBuilding(inputChannel, canvasPosition, useBuildingOffset);
    }

    /// <summary>
    /// With the offset, the position is rounded to whole units. Without it, the building snaps to
    /// the touched cell's coordinate minus 1.5 cells. Moves of 0.1 or less are ignored, so
    /// validation and shaders only refresh on real movement.
    /// </summary>
    private void DragBuilding(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, bool useBuildingOffset = true)
    {
        TownMap townMap = LevelManager.Instance.townMap;
        Gfx2DCanvas gfxCanvas = Gfx2DInputManager.Instance.canvas;
        Vector2 sPos = gfxCanvas.CanvasToScreen(canvasPosition);
        Vector3 localPos = townMap.WorldToLocal(townMap.ScreenToWorld(sPos));
        if (useBuildingOffset)
        {
            localPos += m_buildingOffset;
            localPos = new Vector3(Mathf.Round(localPos.x), 0, Mathf.Round(localPos.z));
        }
        else
        {
            localPos = townMap.GetCellCoord(townMap.GetCellFromLocalCoord(localPos)) - new Vector3(1.5f, 0, 1.5f) * townMap.CellSize;
        }

        if (m_selectedBuilding == null)
            return;
        if (Vector3.Distance(localPos, m_selectedBuilding.transform.localPosition) > 0.1f)
        {
            UpdateSelectedBuildingPosition(townMap, localPos);

            bool valid = m_selectedBuilding.ValidatePosition(townMap, localPos);

            if (TutorialManager.HasActiveTutorial() && TutorialManager.Instance.buildingCorrectPlacementDelegate != null)
            {
                TutorialManager.Instance.buildingCorrectPlacementDelegate(valid);
            }

            BuildingMenu.Instance.EnableMenuButton(confirmButtonId.Value, valid);
            m_selectedBuilding.UpdatePlacementShaders(valid);
        }
    }

    /// <summary>
    /// Moves the transform and rebuilds the placement mesh without validating the new spot.
    /// </summary>
    public void UpdateSelectedBuildingPosition(TownMap townMap, Vector3 localPos)
    {
        if (m_selectedBuilding != null)
        {
            m_selectedBuilding.transform.localPosition = localPos;
            m_selectedBuilding.UpdatePlacementMesh(townMap, localPos);
        }
    }

    /// <summary>
    /// Returns false when nothing is selected.
    /// </summary>
    public bool CurrentBuildingValidatePosition()
    {
        TownMap townMap = LevelManager.Instance.townMap;

        if (m_selectedBuilding != null)
        {
            return m_selectedBuilding.ValidatePosition(townMap, m_selectedBuilding.transform.localPosition);
        }

        return false;
    }

    /// <summary>
    /// Blocked during a tutorial, and the state then stays idle, so the next drag event tries
    /// again. The world point under the finger is recorded as the anchor for the pan.
    /// </summary>
    private void StartDragMap(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition)
    {
        if (TutorialManager.HasActiveTutorial())
        {
            return;
        }

        m_bIsMoving = false;

        m_startDragPoint = GetMapTouchPoint(inputChannel.position);

        m_cameraPos = MainGameObject.Instance.gameplayCamera.transform.localPosition;

        ResetCameraSpeedArray();
        m_lastCameraTime = Time.time;
        m_lastCameraPos = TheCamera.transform.localPosition;

        m_mapCameraState = MapCameraState.State_DragMap;
    }

    /// <summary>
    /// The touch is projected again each frame, and the camera moves by anchor minus touch, so the
    /// world point under the finger stays fixed. A velocity sample is added only when more than 10
    /// ms have passed since the last one.
    /// </summary>
    private void DragMap(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition)
    {
        if (TutorialManager.HasActiveTutorial())
        {
            return;
        }

        m_startCameraInertiaTime = 0;

        Vector3 touchPoint = GetMapTouchPoint(inputChannel.position);

        Vector3 targetPoint = GetCameraTargetPoint();
        Vector3 estDstPoint = targetPoint + m_startDragPoint - touchPoint;

        TheCamera.transform.localPosition += m_startDragPoint - touchPoint + GetBounderyCorrection(estDstPoint);

        LimitCameraMovement();


        Vector3 curCamPosition = TheCamera.transform.localPosition;

        float curTime = Time.time;
        float deltaTime = curTime - m_lastCameraTime;
        m_lastCameraTime += deltaTime;
        if (deltaTime > 0.01f)
        {
            AddCameraSpeed((curCamPosition - m_lastCameraPos) / deltaTime);
        }
        m_lastCameraPos = curCamPosition;
    }

    /// <summary>
    /// Stores the ground point the camera looks at and the camera's offset from it, which rotation
    /// uses as its pivot. A missed raycast logs an error and keeps the old values.
    /// </summary>
    private void SetCameraGroundPointAndOffset()
    {
        Camera camera = MainGameObject.Instance.gameplayCamera;
        Ray ray = new Ray(camera.transform.position, camera.transform.forward);

        groundPlane.SetNormalAndPosition(transform.TransformDirection(Vector3.up), Vector3.zero);
        float hitDist = 0.0f;
        if (groundPlane.Raycast(ray, out hitDist))
        {
            m_groundPoint = ray.GetPoint(hitDist);
            m_cameraOffset = camera.transform.position - m_groundPoint;
        }
        else
        {
            Debug.LogError("bullshit camera orientation");
        }
    }

    /// <summary>
    /// Records the finger distance (at least 1), the finger angle, the rotation pivot and the
    /// camera yaw, resets m_currentScale to m_startScale, and enters State_ZoomRotate.
    /// </summary>
    private void StartResize()
    {
        Camera camera = MainGameObject.Instance.gameplayCamera;
        m_cameraPos = camera.transform.localPosition;

        m_startDist = Mathf.Max(Vector2.Distance(m_listeningChannels[0].position, m_listeningChannels[1].position), 1.0f);
        m_touchLastPositions[0] = m_listeningChannels[0].position;
        m_touchLastPositions[1] = m_listeningChannels[1].position;
        m_multiTouchStartAngle = Mathf.Atan2(m_touchLastPositions[1].y - m_touchLastPositions[0].y, m_touchLastPositions[1].x - m_touchLastPositions[0].x) * Mathf.Rad2Deg;
        m_cameraAngle = 0;
        SetCameraGroundPointAndOffset();

        m_currentScale = m_startScale;

        m_startCameraAngle = MainGameObject.Instance.gameplayCamera.transform.localEulerAngles.y;

        m_mapCameraState = MapCameraState.State_ZoomRotate;
    }

    /// <summary>
    /// Skips frames in which neither finger moved. The current angle is raised by 360 until it is
    /// within 180 degrees below the start angle: a start of 170 and a current of -170 give 190.
    /// Until one threshold is crossed, the gesture only chooses between zoom and rotate.
    /// </summary>
    private void Resize()
    {
        if (TheCamera == null)
        {
            return;
        }
        if (m_touchLastPositions[0] == m_listeningChannels[0].position && m_touchLastPositions[1] == m_listeningChannels[1].position)
        {
            return;
        }
        m_touchLastPositions[0] = m_listeningChannels[0].position;
        m_touchLastPositions[1] = m_listeningChannels[1].position;

        Vector2 p0 = m_touchLastPositions[0];
        Vector2 p1 = m_touchLastPositions[1];

        float distCrt = Mathf.Max(Vector2.Distance(p0, p1), 1.0f);
        float angleStarted = m_multiTouchStartAngle;
        float angleCrt = Mathf.Atan2(p1.y - p0.y, p1.x - p0.x) * Mathf.Rad2Deg;

        for (; angleCrt < angleStarted - 180; angleCrt += 360) ;

        if (!isZooming && !isRotating)
        {
            if (Mathf.Abs(m_multiTouchStartAngle - angleCrt) >= detectRotateMinAngle)
            {
                isRotating = true;
                m_multiTouchStartAngle = angleCrt;
                m_startDist = distCrt;
                SetCameraGroundPointAndOffset();
            }
            else
            {
                if (Mathf.Abs(m_startDist - distCrt) > detectZoomMinDistance)
                {
                    isZooming = true;
                    m_multiTouchStartAngle = angleCrt;
                    m_startDist = distCrt;
                    SetCameraGroundPointAndOffset();
                }
            }
            return;
        }

        float cameraAngle = m_cameraAngle + angleCrt - angleStarted;

        if (m_currentAngle <= cameraAngle)
        {
            rotateDirection = 1;
        }
        else
        {
            rotateDirection = -1;
        }

        if (isRotating)
        {

            m_currentAngle = cameraAngle;

            Matrix4x4 rotMat = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, cameraAngle, 0), Vector3.one);
            Camera gameplayCamera = MainGameObject.Instance.gameplayCamera;
            gameplayCamera.transform.localPosition = m_groundPoint + rotMat.MultiplyVector(m_cameraOffset);
            gameplayCamera.transform.LookAt(m_groundPoint, Vector3.up);
        }


        // Zoom is the start scale divided by the distance ratio: start scale 5 with the fingers
        // moving from 200 to 400 apart gives 2.5.
        float deltaDist = distCrt / m_startDist;

        float newScale = Mathf.Clamp(m_startScale / deltaDist, minSize, maxSize);

        // Once the scale stops changing, for example at a clamp limit, rotation is switched on
        // from the current angle.
        if (Mathf.Approximately(m_currentScale, newScale) && !isRotating)
        {
            // unlock rotation
            m_multiTouchStartAngle = angleCrt;
            SetCameraGroundPointAndOffset();
            isRotating = true;
        }


        m_currentScale = newScale;

        UpdateCameraScale();
        LimitCameraMovement();
    }

    /// <summary>
    /// Snaps the yaw to the nearest 45 + 90k degrees. At 100 degrees, (100 + 315) / 90 rounds to 5,
    /// giving 495, a difference of 395 and, after wrapping, 35, which ends at 135. After a real
    /// rotation the snap goes in the gesture's direction: with direction -1, 35 becomes -55, which
    /// ends at 45.
    /// </summary>
    private void OnResizeEnd()
    {
        isZooming = isRotating = false;
        m_startScale = m_currentScale;

        m_startAutoRotateTime = Time.time;

        float crtCameraAngle = MainGameObject.Instance.gameplayCamera.transform.localEulerAngles.y;

        bool isRotateAction = false;
        isRotateAction = Mathf.Abs(crtCameraAngle - m_startCameraAngle) >= rotationTreshold;

        m_startCameraAngle = 0.0f;

        float targetAngle = Mathf.Round((crtCameraAngle + 315) / 90) * 90 + 45;

        m_targetAngle = targetAngle - crtCameraAngle;

        while (m_targetAngle > 180)
        {
            m_targetAngle -= 360;
        }

        while (m_targetAngle < -180)
        {
            m_targetAngle += 360;
        }

        if (isRotateAction && m_targetAngle * rotateDirection < 0)
        {
            m_targetAngle += 90 * rotateDirection;
        }
        m_cameraOffset = MainGameObject.Instance.gameplayCamera.transform.position - m_groundPoint;
        m_mapCameraState = MapCameraState.State_FixRotate;
    }

    #endregion

    #region cheats
    
    /// <summary>
    /// Works on a copy because each upgrade replaces entries in buildingList. Every ProdAdvanced
    /// building with upgrades is moved to its last upgrade, then the live list is walked to give
    /// each ProdAdvanced building a cook, full slots and maximum XP, and save it.
    /// </summary>
    public void ForceUnlockAllCooks()
    {
        List<BuildingInstance> buildings = new List<BuildingInstance>(buildingList); //don't work directly on buildingList because it can be modified (downgrade, upgrade)
        int crtCount = buildings.Count;
        int iBuilding = 0;
        do
        {
            BuildingInstance crtBuilding = buildings[iBuilding];
            BuildingComponent_ProdAdvanced prodAdvanced = crtBuilding.GetComponent<BuildingComponent_ProdAdvanced>();
            if (prodAdvanced != null)
            {
                BuildingComponent_Upgrade upgradable = crtBuilding.GetComponent<BuildingComponent_Upgrade>();
                if (upgradable != null)
                {
                    BuildingComponentAsset_Upgrade upgradableAsset = upgradable.asset as BuildingComponentAsset_Upgrade;
                    if (upgradableAsset.upgradeList.Count > 0)
                    {
                        BuildingAsset upgradeAsset = upgradableAsset.buildingAsset.GetLastUpgrade();
                        BuildingManager.Instance.UpgradeBuilding(crtBuilding, upgradeAsset);
                    }
                }
            }
            iBuilding++;
        } while (iBuilding < crtCount);

        foreach (BuildingInstance crtBuilding in buildingList)
        {
            //if has building comp prod advanced -> unlock cooks
            BuildingComponent_ProdAdvanced prodAdvancedComp = crtBuilding.GetComponent<BuildingComponent_ProdAdvanced>();
            if (prodAdvancedComp != null)
            {
                BuildingComponentAsset_ProdAdvanced crtAsset = prodAdvancedComp.asset as BuildingComponentAsset_ProdAdvanced;
                prodAdvancedComp.hasCook = true;
                prodAdvancedComp.cookSlots = prodAdvancedComp.GetMaxSlots();
                prodAdvancedComp.cookXp = crtAsset.GetMaxXP();
                crtBuilding.Save();
            }
        }
    }

    #endregion

    /// <summary>
    /// Menu set for one building state. When useBuildingMenu is true (the default), menuItems is
    /// ignored and the building supplies its own menu.
    /// </summary>
    [Serializable]
    public class BuildingStateData
    {
        public BuildingStateEnum stateId;
        public List<MenuButtonData> menuItems;
        public bool useBuildingMenu = true;
    }

    #region States Data

    [Serializable]
    public class BuildingStates
    {
        public BuildingStateData temporaryState;
        public BuildingStateData normalState;
        public BuildingStateData buildingState;
        public BuildingStateData moveState;
        public BuildingStateData partialState;
        public BuildingStateData hazardState;
        public BuildingStateData disabledState;
    }

    /// <summary>
    /// Idle goes to DragMap, DragBuilding or ZoomRotate on input. A map drag ends in InertialDrag
    /// or Idle, and a pinch ends in FixRotate, which returns to Idle. The focus methods enter
    /// CameraCloseUp, but not during ZoomRotate or FixRotate.
    /// </summary>
    public enum MapCameraState
    {
        State_Idle,
        State_DragMap,
        State_InertialDrag,
        State_DragBuilding,
        State_ZoomRotate,
        State_FixRotate,
        State_CameraCloseUp
    }
    #endregion

    [Serializable]
    public class FireworkDetails
    {
        public float delay = 0.5f;
        public float scale = 0.3f;
        public float yOffset = 1.0f;

        public int minFireworks = 3;
        public int minTiles = 4;
        public int extraFireworks = 1;
        public int extraTiles = 4;
    }
}
