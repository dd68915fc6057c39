using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The visible part of a building: its geometry under transformObject, the objects shown in each
/// building state, its footprint, its production animator and the plate floating above it. A copy
/// is made for each BuildingInstance, which sets buildingInstance and calls Init.
/// </summary>
public class BuildingModel : MonoBehaviour
{
    [Serializable]
    public class StateData
    {
        public BuildingStateEnum stateId;
        public List<GameObject> objects;
    }

    public delegate void AnimationDelegate();

    [HideInInspector]
    public BuildingInstance buildingInstance;

    public Transform transformObject;
    public PlacementMesh placementMesh;
    public List<StateData> states;
    public BuildingStateEnum defaultState;
    public Animator productionAnimator;
    public List<Renderer> mainModelRenderers;
    public float height = 1.0f;
    public float extraHeight = 0.0f;
    /// <summary>
    /// Scaled in height with the progress of the state, when set.
    /// </summary>
    public Transform progressBuildingMesh;

    [Header("Close-up")]
    public Transform movablePivot;
    public Transform cameraPlaceholder;
    public Transform cameraLookAtPlaceholder;
    public float heightOffset;
    public float radius = 5.0f;
    public float cameraSize = 3.0f;
    public float speedMultiplier = 1.0f;
    public float closeUpScrollSpeed = 1.0f;
    public Vector2 minMaxHeight = new Vector2(0.0f, 10.0f);

    /// <summary>
    /// Start and stop the production animation; Init points them at the production animator's
    /// "Start" and "Stop" triggers.
    /// </summary>
    [NonSerialized]
    public AnimationDelegate startAnimationEvent;
    [NonSerialized]
    public AnimationDelegate stopAnimationEvent;

    [NonSerialized]
    public BuildingStateEnum currentState = new BuildingStateEnum();

    private AnimationDelegate m_animationEndDelegate;
    private BuildingPlate m_buildingPlate;
    private int m_rotation = 0;
    private float m_progress = 0.0f;
    private Vector3 m_propScale = Vector3.one;
    private Vector3 m_propOffset = Vector3.zero;
    private Vector3 m_propRotation = Vector3.zero;

    public BuildingPlate BuildingPlate
    {
        get { return m_buildingPlate; }
    }

    /// <summary>
    /// Takes a plate from the building manager (none in the map editor), puts it above the
    /// footprint's centre and shows the default state.
    /// </summary>
    public void Init()
    {
        startAnimationEvent = StartProductionAnimation;
        stopAnimationEvent = StopProductionAnimation;

        if (buildingInstance != null)
        {
            BuildingModelHelper helper = productionAnimator != null ? productionAnimator.GetComponent<BuildingModelHelper>() : null;
            if (helper != null)
            {
                helper.buildingModel = this;
            }
        }

        if (m_buildingPlate == null && BuildingManager.Instance != null && buildingInstance != null)
        {
            m_buildingPlate = BuildingManager.Instance.AcquireBuildingPlate(buildingInstance.buildingAsset != null ? buildingInstance.buildingAsset.tutorialId : null, null);
            m_buildingPlate.buildingInstance = buildingInstance;
            m_buildingPlate.transform.SetParent(transform);
            PlacePlate();
            m_buildingPlate.ShowIcon(false);
        }

        SetState(defaultState != null ? defaultState.m_value : string.Empty);
    }

    private void PlacePlate()
    {
        Vector3 center = placementMesh != null ? new Vector3(placementMesh.Width * 0.5f, 0, placementMesh.Height * 0.5f) : Vector3.zero;
        center.y = GetHeight() + GetExtraHeight();
        m_buildingPlate.transform.localPosition = center;
    }

    public float GetHeight()
    {
        return height;
    }

    public float GetExtraHeight()
    {
        return extraHeight;
    }

    #region State

    /// <summary>
    /// Shows the objects of the state and hides those of the other states; an unknown state shows
    /// the default state's objects. The state's progress starts again from zero.
    /// </summary>
    public void SetState(string stateId)
    {
        currentState.m_value = stateId;
        m_progress = 0.0f;
        if (states == null)
        {
            return;
        }

        StateData shown = states.Find(x => x.stateId != null && x.stateId.m_value == stateId);
        if (shown == null && defaultState != null)
        {
            shown = states.Find(x => x.stateId != null && x.stateId.m_value == defaultState.m_value);
        }

        foreach (StateData state in states)
        {
            if (state != shown && state.objects != null)
            {
                foreach (GameObject obj in state.objects)
                {
                    if (obj != null)
                    {
                        obj.SetActive(false);
                    }
                }
            }
        }
        if (shown != null && shown.objects != null)
        {
            foreach (GameObject obj in shown.objects)
            {
                if (obj != null)
                {
                    obj.SetActive(true);
                }
            }
        }
        UpdateProgressMesh();
    }

    public float GetCurrentStateProgress()
    {
        return m_progress;
    }

    public void SetProgressBuildingMesh(float progress)
    {
        m_progress = Mathf.Clamp01(progress);
        UpdateProgressMesh();
        if (m_buildingPlate != null)
        {
            m_buildingPlate.SetProgress(m_progress);
        }
    }

    private void UpdateProgressMesh()
    {
        if (progressBuildingMesh != null)
        {
            Vector3 scale = progressBuildingMesh.localScale;
            scale.y = m_progress;
            progressBuildingMesh.localScale = scale;
        }
    }

    #endregion

    #region Transform

    public int GetRotation()
    {
        return m_rotation;
    }

    /// <summary>
    /// Turns the geometry and the footprint by quarter turns (wrapping at four), keeping the
    /// turned geometry on the footprint's cells.
    /// </summary>
    public void SetRotation(int rotation)
    {
        m_rotation = ((rotation % 4) + 4) % 4;
        if (placementMesh != null)
        {
            placementMesh.SetRotation(m_rotation);
        }
        ApplyTransform();
        if (m_buildingPlate != null)
        {
            PlacePlate();
        }
    }

    /// <summary>
    /// Scale, offset and rotation of a decoration, applied on top of the building's turn.
    /// </summary>
    public void SetTransform(Vector3 scaleFactor, Vector3 offset, Vector3 rotation)
    {
        m_propScale = scaleFactor;
        m_propOffset = offset;
        m_propRotation = rotation;
        ApplyTransform();
    }

    private void ApplyTransform()
    {
        if (transformObject == null)
        {
            return;
        }

        // A quarter turn about y maps (x, z) to (z, -x), so the turned footprint is moved back
        // onto positive coordinates by the unturned width or depth.
        float width = placementMesh != null ? ((m_rotation & 1) == 0 ? placementMesh.Width : placementMesh.Height) : 0.0f;
        float depth = placementMesh != null ? ((m_rotation & 1) == 0 ? placementMesh.Height : placementMesh.Width) : 0.0f;
        Vector3[] shifts = { Vector3.zero, new Vector3(0, 0, width), new Vector3(width, 0, depth), new Vector3(depth, 0, 0) };
        transformObject.localPosition = shifts[m_rotation] + m_propOffset;
        transformObject.localRotation = Quaternion.Euler(0, 90 * m_rotation, 0) * Quaternion.Euler(m_propRotation);
        transformObject.localScale = m_propScale;
    }

    #endregion

    /// <summary>
    /// Shows the footprint's cells only while the building is being placed.
    /// </summary>
    public void Select(bool bSelect, bool bShowPlacementMesh)
    {
        if (placementMesh != null)
        {
            placementMesh.gameObject.SetActive(bSelect && bShowPlacementMesh);
        }
    }

    #region Animation

    public void RegisterAnimationDelegate(AnimationDelegate animationDelegate)
    {
        m_animationEndDelegate += animationDelegate;
    }

    /// <summary>
    /// Called by BuildingAnimationBehavior when the production animation reaches its end state.
    /// </summary>
    public void OnAnimationEnd()
    {
        if (m_animationEndDelegate != null)
        {
            m_animationEndDelegate();
        }
    }

    private void StartProductionAnimation()
    {
        if (productionAnimator != null)
        {
            productionAnimator.ResetTrigger("Stop");
            productionAnimator.SetTrigger("Start");
        }
    }

    private void StopProductionAnimation()
    {
        if (productionAnimator != null)
        {
            productionAnimator.ResetTrigger("Start");
            productionAnimator.SetTrigger("Stop");
        }
    }

    public void ToggleProductionIdle(bool bIdle)
    {
        if (productionAnimator != null)
        {
            productionAnimator.SetBool("Idle", bIdle);
        }
    }

    #endregion

    #region Plate

    public void ShowIcon(bool bShow)
    {
        if (m_buildingPlate != null)
        {
            m_buildingPlate.ShowIcon(bShow);
        }
    }

    public bool IsIconVisible()
    {
        return m_buildingPlate != null && m_buildingPlate.IsIconVisible();
    }

    public void SetIcon(Sprite background, Sprite icon = null)
    {
        if (m_buildingPlate != null)
        {
            m_buildingPlate.SetIcon(background, icon);
        }
    }

    public void ShowProgressBar(bool bShow)
    {
        if (m_buildingPlate != null)
        {
            m_buildingPlate.ShowProgressBar(bShow);
        }
    }

    public void SetProgressBarText(string text)
    {
        if (m_buildingPlate != null)
        {
            m_buildingPlate.SetProgressText(text);
        }
    }

    public void ShowCollectTimerProgress()
    {
        if (m_buildingPlate != null)
        {
            m_buildingPlate.ShowCollectTimer(true);
        }
    }

    public void HideCollectTimerProgress()
    {
        if (m_buildingPlate != null)
        {
            m_buildingPlate.ShowCollectTimer(false);
        }
    }

    public void SetCollectTimerSeconds(float fSeconds)
    {
        if (m_buildingPlate != null)
        {
            m_buildingPlate.SetCollectTimerText(Util.DurationToString(Mathf.Max(0, Mathf.CeilToInt(fSeconds))));
        }
    }

    /// <summary>
    /// Position of the building in the drones' queue, shown on its plate; empty hides it.
    /// </summary>
    public void SetBuildingQuePos(string position)
    {
        if (m_buildingPlate != null)
        {
            m_buildingPlate.SetQueueText(position);
        }
    }

    #endregion
}
