/*
 * Represents one placed building on the town grid and fans each lifecycle, input and update call
 * out to the building components that its asset lists. CreateInstance builds the object and its
 * model and then attaches the components, caching them in one array that every forwarding method
 * walks. Placement checks turn a local position into footprint cells and test each cell against
 * the placement mesh and for a linked road next to it. A loaded flag, set by accept, load, upgrade
 * or downgrade, gates the per-frame update. State changes, moves, builds and removals are written
 * through the serialization manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds only a public BuildingModel reference, set from outside, and has no behaviour of its own.
/// </summary>
public class BuildingModelHelper : MonoBehaviour
{
    public BuildingModel buildingModel;
}

public class BuildingInstance : MonoBehaviour
{
    public BuildingAsset buildingAsset;
    /// <summary>
    /// The asset this building replaced; OnFinishBuilding passes it to the statistics and analytics
    /// events with the new asset.
    /// </summary>
    public BuildingAsset oldBuildingAsset;
    public DroneAction fromDroneAction;
    public string fromComponentType;
    public BuildingModel model;

    /// <summary>
    /// Stays false until OnAccept, AfterLoad, OnUpgrade or OnDownpgrade runs, so DoUpdate does
    /// nothing for a building that is still being placed.
    /// </summary>
    private bool m_bIsLoaded = false;
    /// <summary>
    /// Quarter-turn count as the model last reported it; Rotate reads it back from the model, so
    /// the model decides how it wraps.
    /// </summary>
    private int m_rotation = 0;
    /// <summary>
    /// Rotation saved by BackupPosition and put back by RestorePosition, paired with
    /// m_backupPosition.
    /// </summary>
    private int m_backupRotation = 0;

    public BlendModeFlags Rotation
    {
        get
        {
            return GetRotationFlag(m_rotation);
        }
    }

    /// <summary>
    /// Maps quarter turns to a blend flag: 0 gives rotate0, 1 rotate90, 2 rotate180, 3 rotate270.
    /// Any other value, such as 4 or -1, falls through to rotate0 and is not reduced modulo 4.
    /// </summary>
    public static BlendModeFlags GetRotationFlag(int rotation)
    {
        switch(rotation)
        {
            case 0:
                return BlendModeFlags.rotate0;
            case 1:
                return BlendModeFlags.rotate90;
            case 2:
                return BlendModeFlags.rotate180;
            case 3:
                return BlendModeFlags.rotate270;
        }

        return BlendModeFlags.rotate0;
    }

    /// <summary>
    /// Backing field for IsWorking; writing it directly skips OnWorkingChangedEvent.
    /// </summary>
    public bool _isWorking = true;
    public delegate void OnWorkingChanged(bool working);
    public event OnWorkingChanged OnWorkingChangedEvent;

    public bool IsWorking
    {

        set 
        {
            // The event fires only when the value really changes, and before the field is updated,
            // so a handler that reads IsWorking during the event still sees the old value.
            if (_isWorking != value)
            {
                if (OnWorkingChangedEvent != null)
                {
                    OnWorkingChangedEvent(value);
                }
            }
            _isWorking = value; 
        }

        get
        {
            return _isWorking;
        }
        
    }

	[ReadOnly]
	public int	databaseId;
    public int id;

    public Vector3 m_backupPosition;
    private string m_currentStateImpl;
    /// <summary>
    /// Filled by CreateComponents from every BuildingComponent on this GameObject; every forwarding
    /// method walks it, so those methods need CreateComponents to have run first.
    /// </summary>
    private BuildingComponent[] AttachedBuildingComponents;
    /// <summary>
    /// Crowd value copied from the previous building's asset in OnUpgrade; it is 0 unless an
    /// upgrade set it.
    /// </summary>
    private int peepsPerRide;

    /// <summary>
    /// Footprint size comes from the model's placement mesh, so Rows and Columns need a model with
    /// a placement mesh.
    /// </summary>
    public int Rows
    {
        get
        {
            return model.placementMesh.rows;
        }
    }

    public int Columns
    {
        get
        {
            return model.placementMesh.columns;
        }
    }

    /// <summary>
    /// Reads and writes the same state as SetState, but the setter never serializes; call SetState
    /// with true when the change must be saved.
    /// </summary>
    public string currentState
    {
        get
        {
            return GetCurrentStateId();
        }
        set
        {
            SetState(value, false);
		}
    }

    public int GetStatusAsInt()
    {
        // Position of the current state id in the state enum's value list, or -1 when the id is
        // not in that list, such as before any state is set.
        return DynamicEnum<TEnumTypeBuildingState>.GetValueListS().FindIndex(x => x == m_currentStateImpl);
    }

    public static BuildingInstance GetBuildingAtCoord(Vector3 pos)
    {
        // A negative cell index means the position is off the map, so there is no building there.
        int iCell = LevelManager.Instance.townMap.GetCellFromLocalCoord(pos);
        if (iCell < 0)
        {
            return null;
        }

        if(LevelManager.Instance.townMap.m_townMapCells[iCell].gameObject != null)
        {
            return LevelManager.Instance.townMap.m_townMapCells[iCell].gameObject.GetComponent<BuildingInstance>();
        }

        return null;
    }

    public static BuildingInstance GetBuildingAtCoord(int iRow, int iCol)
    {
        // Bounds are checked against the extended grid (RowsEx and ColumnsEx), the same grid that
        // m_townMapCells is laid out on.
        if(iRow < 0 || iCol < 0)
        {
            return null;
        }

        if(iRow >= LevelManager.Instance.townMap.RowsEx || iCol >= LevelManager.Instance.townMap.ColumnsEx)
        {
            return null;
        }

        // Row-major index into the extended grid: with ColumnsEx 20, row 3 and column 4 give cell
        // 3*20+4 = 64.
        int iCell = iRow * LevelManager.Instance.townMap.ColumnsEx + iCol;
        if (LevelManager.Instance.townMap.m_townMapCells[iCell].gameObject != null)
        {
            return LevelManager.Instance.townMap.m_townMapCells[iCell].gameObject.GetComponent<BuildingInstance>();
        }
        
        return null;
    }

    /// <summary>
    /// Collects the distinct buildings directly left, right, above or below each footprint cell
    /// that the placement mesh marks as updating links. It leaves out this building and compares by
    /// reference, so a large neighbour that touches several cells is listed once.
    /// </summary>
    public List<BuildingInstance> GetNeighbors()
    {
        List<BuildingInstance> listNeighbors = new List<BuildingInstance>();

        int row, column;
        LevelManager.Instance.townMap.GetCellFromLocalCoord(transform.localPosition, out row, out column);
        // The same one-cell shift is applied in ValidatePosition and UpdatePlacementMesh, so all
        // three read the same footprint cells.
        row--;
        column--;
        for(int a=0; a<Rows; a++)
        {
            for(int b=0; b<Columns; b++)
            {
                if (model.placementMesh.IsUpdatingLinksCell(a, b, row, column))
                {
                    BuildingInstance inst = GetBuildingAtCoord(row + a, column + b + 1);
                    if (inst != null && !ReferenceEquals(inst, this) && listNeighbors.FindIndex(x => ReferenceEquals(x, inst)) < 0)
                    {
                        listNeighbors.Add(inst);
                    }

                    inst = GetBuildingAtCoord(row + a, column + b - 1);
                    if (inst != null && !ReferenceEquals(inst, this) && listNeighbors.FindIndex(x => ReferenceEquals(x, inst)) < 0)
                    {
                        listNeighbors.Add(inst);
                    }

                    inst = GetBuildingAtCoord(row + a + 1, column + b);
                    if (inst != null && !ReferenceEquals(inst, this) && listNeighbors.FindIndex(x => ReferenceEquals(x, inst)) < 0)
                    {
                        listNeighbors.Add(inst);
                    }

                    inst = GetBuildingAtCoord(row + a - 1, column + b);
                    if (inst != null && !ReferenceEquals(inst, this) && listNeighbors.FindIndex(x => ReferenceEquals(x, inst)) < 0)
                    {
                        listNeighbors.Add(inst);
                    }
                }
            }
        }

        return listNeighbors;
    }

    public void SetName()
    {
        // Gives the GameObject a name built from the asset id and the instance id, for example
        // asset "farm" with id 7 gives "farm_7".
        this.name = buildingAsset.id + "_" + id;
    }

    public bool IsBuilding()
    {
        // True only while the current state id equals the build state id from the building
        // manager, meaning the building is under construction.
        return m_currentStateImpl == BuildingManager.Instance.buildingStates.buildingState.stateId.Value;
    }

    public float GetProgress()
    {
        return model.GetCurrentStateProgress();
    }

    /// <summary>
    /// Creates an empty GameObject, attaches this behaviour and then a copy of the asset's model,
    /// and applies rotation and components. With a null model the error is logged and the instance
    /// is still returned, but without a model.
    /// </summary>
    public static BuildingInstance CreateInstance(BuildingAsset _buildingAsset, Vector3 pos, int rotation, GameObject parent)
    {
        GameObject instance = new GameObject();
        BuildingInstance buildingInstance = instance.AddComponent<BuildingInstance>();
        if(parent != null)
        {
            buildingInstance.transform.SetParent(parent.transform);
        }

        if(_buildingAsset.model == null)
        {
            Debug.LogError("null model in asset " + _buildingAsset.name);
        }
        else
        {

            buildingInstance.model = Instantiate(_buildingAsset.model) as BuildingModel;
            // The back-reference is set before Init, so the model can reach its owning instance
            // while it initialises.
            buildingInstance.model.buildingInstance = buildingInstance;
            buildingInstance.model.Init();

            buildingInstance.model.gameObject.transform.SetParent(buildingInstance.transform);
            // The model sits at the root's origin, so the root's local position alone decides
            // where the building is.
            buildingInstance.model.gameObject.transform.localPosition = Vector3.zero;
            buildingInstance.model.gameObject.SetActive(true);
            buildingInstance.model.Select(false, false);

            buildingInstance.transform.localPosition = pos;
            // The root always keeps identity rotation, and the turn is applied to the model only,
            // so grid maths can work from transform.localPosition without rotation.
            buildingInstance.transform.localRotation = Quaternion.identity;

            buildingInstance.model.SetRotation(rotation);
        }

        // The backup is seeded with the starting rotation, so a RestorePosition before any
        // BackupPosition still returns to the created rotation.
        buildingInstance.m_rotation = buildingInstance.m_backupRotation = rotation;
        buildingInstance.buildingAsset = _buildingAsset;
        // Components are created after the asset is set, and CreateComponents sets the asset again
        // from its argument.
        buildingInstance.CreateComponents(_buildingAsset);

        if(MapEditor.Instance != null)
        {
            // In the map editor every new building starts suspended, which also sets IsWorking to
            // false.
            buildingInstance.SetSuspended(true);
        }

        return buildingInstance;
    }

    public string GetCurrentStateId()
    {
        return m_currentStateImpl;
    }

    /// <summary>
    /// Stores the state id, tells the model to show it, and writes a building snapshot only when
    /// bSerialize is true.
    /// </summary>
    public void SetState(string stateId, bool bSerialize = false)
    {
        m_currentStateImpl = stateId;

        model.SetState(stateId);

        if(bSerialize)
        {
            SerializationManager.Instance.SerializeData(new SerializationData_Building(this));
        }
    }

    public void DestroyComponent(BuildingComponent buildingComponent)
    {
        // The component is only suspended; it stays attached and stays in
        // AttachedBuildingComponents.
        buildingComponent.IsSuspended = true;
    }

    private float m_cachedHeight = -1;
    public float GetHeight()
    {
        // A cached value of 0 or less counts as not cached, so a model whose height is 0 is
        // queried again on every call.
        if(m_cachedHeight <= 0)
        {
            m_cachedHeight = model.GetHeight();
        }
        return m_cachedHeight;
    }

    public void BackupPosition()
    {
        // Saves position and rotation before a move, so RestorePosition can undo it if the move is
        // cancelled.
        m_backupPosition = transform.localPosition;
        m_backupRotation = m_rotation;
    }

    public void RestorePosition()
    {
        transform.localPosition = m_backupPosition;
        // Both the model and m_rotation are restored, so Rotation and the visible model agree
        // again.
        model.SetRotation(m_backupRotation);
        m_rotation = m_backupRotation;
    }

    public void OnMenuReject()
    {
        foreach(BuildingComponent component in AttachedBuildingComponents)
        {
            component.OnMenuReject();
        }
    }

    /// <summary>
    /// Checks the four orthogonal neighbours of one extended-grid cell and stops at the first one
    /// that is a linked road.
    /// </summary>
    bool TestIsLinked(TownMap townMap, int iCell)
    {
        if (IsRoadLinked(townMap, iCell, 1, 0))
        {
            return true;
        }

        if (IsRoadLinked(townMap, iCell, -1, 0))
        {
            return true;
        }

        if (IsRoadLinked(townMap, iCell, 0, -1))
        {
            return true;
        }

        if (IsRoadLinked(townMap, iCell, 0, 1))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Converts an extended-grid cell to map coordinates by removing the south and west extension,
    /// range-checks the offset neighbour on the unextended map, then rebuilds the extended index.
    /// With ColumnsEx 30, south 2, west 3 and iCell 95, row is 3-2 = 1 and column 5-3 = 2. Offset
    /// (1,0) gives index (1+2)*30+3+3 = 96, the cell to the east.
    /// </summary>
    private bool IsRoadLinked(TownMap townMap, int iCell, int offsetX, int offsetZ)
    {
        int row = (iCell / townMap.ColumnsEx) - townMap.mapExtension.south;
        int column = (iCell % townMap.ColumnsEx) - townMap.mapExtension.west;

        // Neighbours outside the real map, including cells only in the extension strip, never
        // count as linked roads.
        if(row + offsetZ >= townMap.Rows || row + offsetZ < 0)
        {
            return false;
        }

        if(column + offsetX >= townMap.Columns || column + offsetX < 0)
        {
            return false;
        }

        int index = (offsetZ + row + townMap.mapExtension.south) * townMap.ColumnsEx + offsetX + column + townMap.mapExtension.west;
        if (townMap.m_townMapCells[index].gameObject != null)
        {
            // A cell counts only if its object carries a road component whose link component
            // reports that it is linked.
            BuildingComponent_Road roadComponent = townMap.m_townMapCells[index].gameObject.GetComponent<BuildingComponent_Road>();
            if (roadComponent != null)
            {
                BuildingComponent_Link linkComponent = roadComponent.GetComponent<BuildingComponent_Link>();
                if(linkComponent.IsLinked())
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void Rotate()
    {
        // The model gets one more quarter turn and reports back its rotation, which keeps any
        // wrap-around in the model.
        model.SetRotation(m_rotation + 1);
        m_rotation = model.GetRotation();
    }

    public bool ValidatePosition(TownMap townMap, Vector3 position)
    {
        // A model with no placement mesh accepts any position.
        if(model.placementMesh == null)
        {
            return true;
        }

        int row, column;
        townMap.GetCellFromLocalCoord(position, out row, out column);
        row--;
        column--;

        int iRows = this.Rows;
        int iColumns = this.Columns;

        // The road check is waived in the map editor or for assets that do not need a road;
        // otherwise it starts false and must be proved by a footprint cell.
        bool isLinkedToRoads = (MapEditor.Instance != null) ? true : !buildingAsset.requiresRoad;

        for (int a = 0; a < iRows; a++)
        {
            for (int b = 0; b < iColumns; b++)
            {
                // Each cell is tested for a road link until one passes; after that only the
                // placement mesh check runs.
                if(!isLinkedToRoads)
                {
                    int iCell = (a + row) * townMap.ColumnsEx + column + b;
                    isLinkedToRoads = TestIsLinked(townMap, iCell);

                }

                // Any single invalid cell rejects the position at once, whatever the road result.
                if(!model.placementMesh.IsValidCell(a, b, row, column))
                {
                    return false;
                }
            }
        }

        // Every cell was valid, so the answer now depends only on whether a road link was found.
        return isLinkedToRoads;
    }

    public void UpdatePlacementMesh(TownMap townMap, Vector3 position)
    {
        if (model.placementMesh == null)
        {
            return;
        }

        int row, column;
        townMap.GetCellFromLocalCoord(position, out row, out column);
        row--;
        column--;

        int iRows = this.Rows;
        int iColumns = this.Columns;

        // The first loop only looks for a road link and stops once one is found. The second loop
        // colours every cell, so with no link the whole footprint shows as invalid.
        bool isLinkedToRoads = (MapEditor.Instance != null) ? true : !buildingAsset.requiresRoad;
        for (int a = 0; a < iRows; a++)
        {
            if(isLinkedToRoads)
            {
                break;
            }

            for (int b = 0; b < iColumns; b++)
            {
                if(!isLinkedToRoads)
                {
                    int iCell = (a + row) * townMap.ColumnsEx + column + b;
                    isLinkedToRoads = TestIsLinked(townMap, iCell);
                }
                else
                {
                    break;
                }
            }
        }

        for(int a=0; a< iRows; a++)
        {
            for(int b=0; b<iColumns; b++)
            {
                // A cell shows as valid only if the placement mesh accepts it and the footprint as
                // a whole reaches a road.
                model.placementMesh.ChangeCellStatus(model.placementMesh.IsValidCell(a, b, row, column) && isLinkedToRoads, a, b);
            }
        }

        model.placementMesh.UpdateColors();
        // The components are told of the drag after the mesh colours are refreshed.
        OnDrag();
    }

    /// <summary>
    /// OnAccept and OnChangePosition have parameters of the same name that hide this property, so
    /// UpdateMap is the method here that reads it.
    /// </summary>
    private TownMap townMap
    {
        get
        {
            LevelManager levelManager = LevelManager.Instance;
            if(levelManager != null)
            {
                // The level manager's map wins when one exists, then the map editor singleton,
                // then a scene search, which is the slowest way to find it.
                return LevelManager.Instance.townMap;
            }

            MapEditor mapEditor = MapEditor.Instance;
            if(mapEditor != null)
            {
                return mapEditor.townMap;
            }

            mapEditor = FindObjectOfType<MapEditor>();
            if(mapEditor != null)
            {
                return mapEditor.townMap;
            }

            return null;
        }
    }

    public void Select(bool bSelect, bool bShowPlacementMesh)
    {
        // The model updates its selection look before the components get OnSelected.
        model.Select(bSelect, bShowPlacementMesh);
        if(bSelect)
        {
            OnSelected();
        }
        else
        {
            OnUnselected();
        }
    }

    /// <summary>
    /// Moves state from the replaced instance. Each component takes over from the component of the
    /// same type on the old building, and heroes tied to the old building are rebound and saved.
    /// </summary>
    public void OnUpgrade(BuildingInstance from)
    {
        foreach(BuildingComponent component in AttachedBuildingComponents)
        {
            // Components with no counterpart on the old building get no OnUpgrade call.
            BuildingComponent compareComponent = from.GetComponent(component.GetType()) as BuildingComponent;
            if(compareComponent != null)
            {
                component.OnUpgrade(compareComponent);
            }
        }

        foreach(HeroActor actor in CharacterManager.Instance.heroList)
        {
            if(actor.parentBuilding == from)
            {
                actor.parentBuilding = this;
                actor.SaveToString();
            }
        }
        // Kept so GetCrowdAttraction can go on reporting the old building's crowd value while this
        // one is built.
        this.peepsPerRide = from.buildingAsset.peepsPerRide;

        // Marking the building loaded lets DoUpdate start driving its components.
        m_bIsLoaded = true;    
        
        // A notification is scheduled only when the notification manager exists, at least one
        // drone is usable and this building has a build component. The Upgrade component on the
        // old building is checked before the Repair component.
        if (LocalNotificationManager.Instance && DroneLogic.helper.GetUsableDronesNumber() > 0)
        {
            BuildingComponent_Build buildComponent = this.GetComponent<BuildingComponent_Build>();
            if (buildComponent)
            {
                if (from.GetComponent<BuildingComponent_Upgrade>() != null)
                {
                    LocalNotificationManager.Instance.ScheduleDroneNotification(buildComponent, LocalNotificationManager.NotificationType.Building, null);
                }
                else if (from.GetComponent<BuildingComponent_Repair>() != null)
                {
                    LocalNotificationManager.Instance.ScheduleDroneNotification(buildComponent, LocalNotificationManager.NotificationType.Repair, null);
                }
            }
        }
    }

    /// <summary>
    /// Same component handover as OnUpgrade, but heroes are not rebound, no crowd value is copied
    /// and no notification is scheduled.
    /// </summary>
    public void OnDownpgrade(BuildingInstance from)
    {
        foreach (BuildingComponent component in AttachedBuildingComponents)
        {
            BuildingComponent compareComponent = from.GetComponent(component.GetType()) as BuildingComponent;
            if (compareComponent != null)
            {
                component.OnDowngrade(compareComponent);
            }
        }
        m_bIsLoaded = true;
    }

    internal TutorialItemHelper GetTutorialItem(BuildingComponentEvent onEvent)
    {
        BuildingComponent_Tutorial buildingComponent_Tutorial = gameObject.GetComponent<BuildingComponent_Tutorial>();
        if(buildingComponent_Tutorial != null)
        {
            return buildingComponent_Tutorial.GetTutorialItem(onEvent);
        }
        return null;
    }

    /// <summary>
    /// While under construction or being placed, the copied value is returned. For example, an
    /// upgrade from an asset with 40 peeps reports 40 until it finishes, then the new asset's own
    /// value.
    /// </summary>
    public int GetCrowdAttraction()
    {
        if(IsBuilding() || isPlacing)
        {
            return peepsPerRide;
        }

        return buildingAsset.peepsPerRide;
    }

    private bool IsCompleted()
    {
        return GetProgress() == 1.0f;
    }

    public void PostUpgrade()
    {
        foreach(BuildingComponent component in AttachedBuildingComponents)
        {
            component.PostUpgrade();
        }
    }

    /// <summary>
    /// Order matters here: the map is updated before deselecting and leaving placing mode, then the
    /// components accept, and only then is the construction record written if bSaveData is true.
    /// </summary>
    public void OnAccept(TownMap townMap, bool bSaveData, bool saveToMap = true)
    {
        m_bIsLoaded = true;
        UpdateMap(saveToMap);
        Select(false, false);
        SetPlacing(false);
        foreach(BuildingComponent component in AttachedBuildingComponents)
        {
            component.OnAccept(townMap);
        }

        if(bSaveData)
        {
            SerializationManager.Instance.SerializeData(new SerializationData_Build(this, Statistics.BuildingOpType.construct));
        }
    }

    public void UpdateMap(bool saveToMap = true)
    {
        if (saveToMap)
        {
            // Uses the townMap property, not any map passed to the caller.
            townMap.UpdateMap(this, this);
        }
    }

    public void OnOpenContextMenu()
    {
        foreach (BuildingComponent component in AttachedBuildingComponents)
        {
            component.OnOpenContextMenu();
        }
    }

    /// <summary>
    /// The passed map is updated first. The move record is serialized before the components hear of
    /// the new position.
    /// </summary>
    public void OnChangePosition(TownMap townMap)
    {
        townMap.UpdateMap(this, this);
        Select(false, false);

        SerializationManager.Instance.SerializeData(new SerializationData_Move(this));
        
        foreach(BuildingComponent component in AttachedBuildingComponents)
        {
            component.OnChangePosition(townMap);
        }
    }

    public void OnDrag()
    {
        foreach (BuildingComponent component in AttachedBuildingComponents)
        {
            component.OnDrag();
        }
    }

    public void OnSelected()
    {
        foreach (BuildingComponent component in AttachedBuildingComponents)
        {
            component.OnSelected(true);
        }
    }

    public void OnUnselected()
    {
        foreach (BuildingComponent component in AttachedBuildingComponents)
        {
            component.OnSelected(false);
        }
    }

    /// <summary>
    /// Suspending also switches IsWorking off, which fires the event if it was on. Resuming leaves
    /// IsWorking as it is.
    /// </summary>
    public void SetSuspended(bool bSuspended = true)
    {
        if(bSuspended)
        {
            IsWorking = false;
        }
        foreach(BuildingComponent component in AttachedBuildingComponents)
        {
            component.IsSuspended = bSuspended;
        }
    }
    
    internal bool isPlacing = false;
    /// <summary>
    /// The flag is kept here as well as pushed to each component, because GetCrowdAttraction reads
    /// it.
    /// </summary>
    public void SetPlacing(bool bPlacing)
    {
        isPlacing = bPlacing;
        foreach (BuildingComponent component in AttachedBuildingComponents)
        {
            component.IsPlacing = bPlacing;
        }
    }

    /// <summary>
    /// Called after the building is restored from save data; it enables updates and lets each
    /// component finish its own setup.
    /// </summary>
    public void AfterLoad()
    {
        m_bIsLoaded = true;
        foreach(BuildingComponent component in AttachedBuildingComponents)
        {
            component.AfterLoad();
        }
    }

    public void OnDestroyed()
    {
        foreach(BuildingComponent component in AttachedBuildingComponents)
        {
            component.OnDestroyed();
        }
    }

    public void Save()
    {
        // Only in a level, so a building in the map editor is not written.
        if (LevelManager.Instance != null)
        {
            SerializationManager.Instance.SerializeData(new SerializationData_Building(this));
        }
    }

    /// <summary>
    /// Switches to the normal state and saves that, hides the icon, resumes the components and lets
    /// them finish. It then saves again, reports the build, runs optional fireworks and refreshes
    /// the population widget.
    /// </summary>
    public void OnFinishBuilding(bool withFireworks = true)
    {
        SetState(BuildingManager.Instance.buildingStates.normalState.stateId.Value, true);
        model.ShowIcon(false);
        SetSuspended(false);

        foreach (BuildingComponent component in AttachedBuildingComponents)
        {
            component.OnFinishBuilding();
        }

        Save();

        Statistics.OnEventFinishBuilding(buildingAsset, oldBuildingAsset);
        if (NWPDDNA.Instance)
        {
            // The analytics event gets an empty product list.
            NWPDDNA.Instance.SendCompleteBuildingEvent(buildingAsset, new List<ProductAmount>(), oldBuildingAsset);
        }
        if(withFireworks)
        {
            InitFireworks();
        }

        CharacterManager.Instance.UpdatePopulationWidget();

        // Setting the flag first gets SetHighlight past its same-value early return, so any
        // outline shaders are swapped back.
        highlighted = true;
        SetHighlight(false);
    }

    /// <summary>
    /// Tracks whether outline shaders are on; SetHighlight changes it only after all its guards
    /// pass.
    /// </summary>
    bool highlighted = false;

    public void OnLoad(BuildingInfo buildingInfo, TownMap townMap)
    {
        foreach(BuildingComponent component in AttachedBuildingComponents)
        {
            component.OnLoad(buildingInfo, townMap);
        }
    }

    public void OnRemove()
    {
        foreach(BuildingComponent component in AttachedBuildingComponents)
        {
            component.OnRemove();
        }
    }

    public void AfterRemove()
    {
        foreach(BuildingComponent component in AttachedBuildingComponents)
        {
            component.AfterRemove();
        }
    }

    /// <summary>
    /// Adds one component for each entry in the asset's component list and calls OnCreate on it. An
    /// entry whose add or OnCreate throws is skipped, and the others are still created.
    /// </summary>
    public void CreateComponents(BuildingAsset _buildingAsset)
    {
        buildingAsset = _buildingAsset;
        foreach (BuildingComponentAsset componentAsset in buildingAsset.componentList)
        {
            try
            {
                BuildingComponent newComponent = gameObject.AddComponent(componentAsset.GetAssociatedComponent()) as BuildingComponent;
                newComponent.OnCreate(componentAsset);
            }
            catch
            {
            }
        }

        if(AttachedBuildingComponents != null)
        {
            AttachedBuildingComponents = null;
        }
        // GetComponents picks up every BuildingComponent on the GameObject, including any that
        // were already attached before this call.
        AttachedBuildingComponents = GetComponents<BuildingComponent>();
    }

    /// <summary>
    /// Produces "Name=data|" for each component with non-empty data, for example "Road=1|Build=3|",
    /// keeping the trailing separator.
    /// </summary>
    public virtual string SaveToString()
    {
        string strResult = string.Empty;
        foreach(BuildingComponent component in AttachedBuildingComponents)
        {
            string componentSave = component.SaveToString();
            if(!string.IsNullOrEmpty(componentSave))
            {
                strResult += component.GetComponentName() + "=" + componentSave + "|";
            }
        }
        return strResult;
    }

    /// <summary>
    /// Reverses SaveToString: splits on '|' and gives each component the text after its "Name="
    /// prefix. Component data therefore must not contain '|'.
    /// </summary>
    public virtual void LoadFromString(string strVal)
    {
        if(string.IsNullOrEmpty(strVal))
        {
            return;
        }

        char[] separator = new char[] { '|' };
        string[] tableValues = strVal.Split(separator);
        int iTableValues = tableValues.Length;

        foreach (BuildingComponent component in AttachedBuildingComponents)
        {
            string componentName = component.GetComponentName();
            if (!string.IsNullOrEmpty(componentName))
            {
                string strComponentName = componentName + "=";
                int iComponentName = strComponentName.Length;
                for (int a = 0; a < iTableValues; a++)
                {
                    // An entry that is exactly "Name=" with nothing after it is not passed on; the
                    // "=" in the prefix also keeps "Road=" from matching "RoadX=".
                    if (tableValues[a].Length > iComponentName)
                    {
                        if (tableValues[a].Substring(0, iComponentName) == strComponentName)
                        {
                            component.LoadFromString(tableValues[a].Substring(iComponentName));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Buttons are added in component order, each component appending to the shared list.
    /// </summary>
    public List<MenuButtonData> GetBuildingMenu()
    {
        List<MenuButtonData> list = new List<MenuButtonData>();
        BuildingMenuAsset buildingMenuAsset = LevelManager.Instance.builderAsset.buildingMenuAsset;
        foreach(BuildingComponent component in AttachedBuildingComponents)
        {
            component.AddMenuButtons(buildingMenuAsset, list);
        }

        return list;
    }

    private Vector3 GetFireworkPosition()
    {
        // A random point over the footprint, such as x in 0 to 2 and z in 0 to 3 for a 2 by 3
        // mesh, lifted above the roof by the configured y offset.
        float xExpansion = UnityEngine.Random.Range(0f, model.placementMesh.Width);
        float zExpansion = UnityEngine.Random.Range(0f, model.placementMesh.Height);

        float yOffset = GetHeight() + BuildingManager.Instance.fireworkDetails.yOffset;
        Vector3 localPosition = new Vector3(xExpansion, yOffset, zExpansion) + transform.localPosition;
        return localPosition;
    }

    /// <summary>
    /// Takes the oldest queued firework, shows it at a random roof point with the configured scale,
    /// then spawns it.
    /// </summary>
    private void StartFirework()
    {
        FireworkData data = pendingFireworks[0];
        pendingFireworks.RemoveAt(0);
        Firework firework = data.firework;
        firework.gameObject.SetActive(true);
        Vector3 fwPos = GetFireworkPosition();

        firework.transform.localPosition = fwPos;

        firework.transform.localScale = Vector3.one * BuildingManager.Instance.fireworkDetails.scale;
        firework.OnSpawn();
    }

    public void InitFireworks()
    {
        int iNumFireworks = BuildingManager.Instance.fireworkDetails.minFireworks;
        int iNumTiles = Mathf.RoundToInt(model.placementMesh.Width * model.placementMesh.Height);
        iNumFireworks += (iNumTiles - BuildingManager.Instance.fireworkDetails.minTiles + BuildingManager.Instance.fireworkDetails.extraTiles - 1) * BuildingManager.Instance.fireworkDetails.extraFireworks / BuildingManager.Instance.fireworkDetails.extraTiles;
        iNumFireworks = 3;

        // Each firework is launched from a coroutine on this building, so they play out over time.
        StartCoroutine(FireworksCO(iNumFireworks));
    }

    public class FireworkData
    {
        public Firework firework;
        public float startTime;
    }

    public List<FireworkData> pendingFireworks = new List<FireworkData>();

    /// <summary>
    /// Each firework is started at once and the wait before the next one grows. With a delay of 0.5
    /// the starts are at 0, 0.5 and 1.5 seconds.
    /// </summary>
    private IEnumerator FireworksCO(int count)
    {
        for (int i = 0; i < count; i++)
        {
            FireworkData data = new FireworkData();
            data.firework = BuildingManager.Instance.AcquireFirework();
            float delay = (i + 1) * BuildingManager.Instance.fireworkDetails.delay;
            pendingFireworks.Add(data);
            StartFirework();
            yield return new WaitForSeconds(delay);
        }
    }

    public void DoUpdate()
    {
        // Nothing is ticked until the building has been accepted, loaded or replaced through
        // upgrade or downgrade.
        if(!m_bIsLoaded)
        {
            return;
        }

        OnUpdate();
    }

    /// <summary>
    /// Reused across frames instead of declaring a local in the loop.
    /// </summary>
    BuildingComponent compTemp;
    public void OnUpdate()
    {
        for(int a=0; a<AttachedBuildingComponents.Length; a++)
        {
            compTemp = AttachedBuildingComponents[a];
            compTemp.OnUpdate();
        }
    }

    public bool ProcessTap()
    {
        bool bNotify = false;
        // Every component gets the tap, even after one has already handled it; the result is true
        // if any of them did.
        for(int a=0; a<AttachedBuildingComponents.Length; a++)
        {
            BuildingComponent component = AttachedBuildingComponents[a];
            if(component.ProcessTap())
            {
                bNotify = true;
            }
        }

        return bNotify;
    }

    public bool StartCleanup()
    {
        return true;
    }

    public void Remove()
    {
        // The clear record is written before the manager removes the building.
        SerializationManager.Instance.SerializeData(new SerializationData_Build(this, Statistics.BuildingOpType.clear));

        BuildingManager.Instance.RemoveBuilding(this);
    }

    /// <summary>
    /// Returns the first positive level in component order, or 0 if no component reports one.
    /// </summary>
    public int GetBuildingLevel()
    {
        for(int a=0; a<AttachedBuildingComponents.Length; a++)
        {
            BuildingComponent component = AttachedBuildingComponents[a];
            int iResult = component.GetLevel();
            if(iResult > 0)
            {
                return iResult;
            }
        }

        return 0;
    }

    public void SetupCustomMenuButton(System.Type componentType, BuildingMenuButton button)
    {
        BuildingComponent[] attachedComponents = AttachedBuildingComponents;
        // Walks components in reverse and matches by asset type, either the exact type or a
        // subclass. A null type matches no component.
        for(int a=attachedComponents.Length-1; a >= 0; a--)
        {
            if(attachedComponents[a].asset.GetType() == componentType || (componentType != null && attachedComponents[a].asset.GetType().IsSubclassOf(componentType)))
            {
                attachedComponents[a].SetupCustomMenuButton(button, componentType);
            }
        }
    }

    /// <summary>
    /// Same reverse type match as SetupCustomMenuButton, passing iParam to each matching component.
    /// </summary>
    public void OnSpecificFunction(System.Type componentType, int iParam)
    {
        BuildingComponent[] attachedComponents = AttachedBuildingComponents;
        for (int a = attachedComponents.Length - 1; a >= 0; a--)
        {
            if (attachedComponents[a].asset.GetType() == componentType || attachedComponents[a].asset.GetType().IsSubclassOf(componentType))
            {
                attachedComponents[a].SpecificFunction(iParam, componentType);
            }
        }
    }

    public void OnTap()
    {
        BuildingManager.Instance.TapOnBuilding(this);
    }

    public string GetBuildingText()
    {
        // Component texts are appended straight after the display name with no separator.
        string strResult = buildingAsset.displayName;
        foreach(BuildingComponent component in AttachedBuildingComponents)
        {
            strResult += component.GetText();
        }

        return strResult;
    }

    public Vector3 GetCenterPosition()
    {
        // Offset by half the footprint, for example Width 2 and Height 3 give +1 on x and +1.5 on
        // z.
        return transform.localPosition + new Vector3(model.placementMesh.Width * 0.5f, 0, model.placementMesh.Height * 0.5f);
    }

    public float GetDroneHeight(DroneAction action)
    {
        // The action is not used, and the height is read from the model each time rather than
        // through the GetHeight cache.
        return model.GetHeight();
    }

    bool m_bDisabled = false;
    public bool IsDisabled
    {
        get
        {
            return m_bDisabled;
        }
    }

	private BuildingComponent_Workshop workshopComponent;
	public BuildingComponent_Workshop WorkshopComponent
	{
		get
		{
			// Looked up once on first use and cached; the setter replaces the cached value.
			if (workshopComponent == null)
			{
				workshopComponent = GetComponent<BuildingComponent_Workshop>();
			}
			return workshopComponent;
		}
		set {
			workshopComponent = value;
		}
	}

	/// <summary>
	/// Disabling stops the production animator, suspends every component and shows the disabled
	/// icon from the building plate asset. Enabling undoes the first two and hides the icon.
	/// </summary>
	public void Disable(bool bDisabled)
    {
        m_bDisabled = bDisabled;

        if(model.productionAnimator != null)
        {
            model.productionAnimator.enabled = !bDisabled;
        }

		SetSuspended(bDisabled);
		
        if(bDisabled)
        {
            model.ShowIcon(true);
            model.SetIcon(model.BuildingPlate.buildingPlateAsset.disabledBkgSprite, model.BuildingPlate.buildingPlateAsset.disabledSprite);
        }
        else
        {
            model.ShowIcon(false);
        }
    }
	
	public int GetInstanceCount()
	{
		int count = 0;
		
		
		return count;
	}

    public bool IsRoad()
    {
        foreach(BuildingComponent component in AttachedBuildingComponents)
        {
            // A building is a road if any of its components is a road component.
            if(component as BuildingComponent_Road != null)
            {
                return true;
            }
        }

        return false;
    }

    public bool CanMove()
    {
        foreach (BuildingComponent component in AttachedBuildingComponents)
        {
            // A Move component must be present and also enabled.
            if (component as BuildingComponent_Move != null)
            {
                if(component.enabled)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Sets each material's _Tint to its own available or unavailable colour; materials that lack
    /// these properties are left as they are.
    /// </summary>
    public void UpdatePlacementShaders(bool validPosition)
    {
        foreach (Renderer r in model.mainModelRenderers)
        {
            // Reading Renderer.materials in Unity gives per-renderer material instances, so the
            // tint changes only this building.
            foreach (Material m in r.materials)
            {
                if (m.HasProperty("_Tint"))
                {
                    if (validPosition)
                    {
                        if (m.HasProperty("_AvailableColor"))
                        {
                            m.SetColor("_Tint", m.GetColor("_AvailableColor"));
                        }
                    }
                    else
                    {
                        if (m.HasProperty("_UnavailableColor"))
                        {
                            m.SetColor("_Tint", m.GetColor("_UnavailableColor"));
                        }
                    }
                }
            }
        }
    }

    public void SetHighlight(bool active)
    {
        // Nothing happens when the state already matches, when no manager or default outline
        // settings exist, or when the asset turns highlighting off.
        if (highlighted == active || !BuildingManager.Instance || !BuildingManager.Instance.outlineProps || !buildingAsset.useHighlight)
        {
            return;
        }

        BuildingModel.StateData actualState = model.states.Find(x => x.stateId.Value == model.currentState.Value);
        // The asset's own outline settings win over the manager's defaults.
        OutlineProperties outlineProps = buildingAsset.outlineProps ? buildingAsset.outlineProps : BuildingManager.Instance.outlineProps;


        if (actualState == null || outlineProps == null)
        {
            return;
        }

        highlighted = active;

        foreach (GameObject obj in actualState.objects)
        {
            Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();

            foreach (Renderer renderer in renderers)
            {
                for (int i = 0; i < renderer.materials.Length; i++)
                {
                    if (active)
                    {
                        for (int j = 0; j < outlineProps.shadersToChange.Count; j++)
                        {
                            // Turning on matches by shader name and swaps in the outline shader
                            // with its length, colour and stencil values. Turning off matches by
                            // shader reference and swaps the original shader back.
                            if (renderer.materials[i].shader.name == outlineProps.shadersToChange[j].outlineSwapShader.name)
                            {
                                renderer.materials[i].shader = outlineProps.shadersToChange[j].outlineShader;
                                renderer.materials[i].SetFloat(outlineProps.shaderOutlineLength, outlineProps.length);
                                renderer.materials[i].SetColor(outlineProps.shaderOutlineColor, outlineProps.color);
                                renderer.materials[i].SetFloat(outlineProps.shaderStencilProp, outlineProps.stencil);
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (int j = 0; j < outlineProps.shadersToChange.Count; j++)
                        {
                            if (renderer.materials[i].shader == outlineProps.shadersToChange[j].outlineShader)
                            {
                                renderer.materials[i].shader = outlineProps.shadersToChange[j].outlineSwapShader;
                                break;

                            }
                        }
                    }
                }
            }
        }
    }
    
	/// <summary>
	/// Whether or not this building can show the passed window
	/// </summary>
	public bool CanShowWindow(string windowId)
	{
		// Any one component can veto the window; with no components the answer is true.
		foreach(BuildingComponent component in AttachedBuildingComponents)
		{
			if (!component.CanShowWindow( windowId ))
			{
			    return false;
			}
		}
	    return true;
	}
}
