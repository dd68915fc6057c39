using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// A character walking the park (guest, hero, animal). It plays the animation states of
/// animatorDataList one after another, walking on the navmesh during moving states, and its mode
/// picks which update the character manager's OnUpdate runs.
/// </summary>
public class Actor : MonoBehaviour
{
    /// <summary>
    /// The modes by name, as Actor.Mode.roam.
    /// </summary>
    public static class Mode
    {
        public const ActorModeEnum standard = ActorModeEnum.standard;
        public const ActorModeEnum roam = ActorModeEnum.roam;
        public const ActorModeEnum custom = ActorModeEnum.custom;
        public const ActorModeEnum returnToStandard = ActorModeEnum.returnToStandard;
        public const ActorModeEnum unspawn = ActorModeEnum.unspawn;
    }

    public ActorModeEnum mode = ActorModeEnum.standard;
    public Animator animator;
    public NavMeshAgent navMeshAgent;
    public List<AnimatorData> animatorDataList;
    /// <summary>
    /// Extra collider that passes taps on to the actor's plate.
    /// </summary>
    public Plate additionalPlateCollision;

    [System.NonSerialized]
    public BuildingPlate plate;
    [System.NonSerialized]
    public AnimatorData mainState;
    [System.NonSerialized]
    public AnimatorData currentState;

    protected float currentStateTime;
    protected float currentStateDuration;
    protected int frameRate;

    /// <summary>
    /// The mode the actor was made with, which SetDefaultMode returns to.
    /// </summary>
    private ActorModeEnum m_defaultMode;
    private bool m_bInitialized;

    void Awake()
    {
        m_defaultMode = mode;
        if (animator == null)
        {
            animator = GetComponentInChildren<Animator>();
        }
        if (navMeshAgent == null)
        {
            navMeshAgent = GetComponent<NavMeshAgent>();
        }
    }

    /// <summary>
    /// Initialises the actor unless its spawner already did.
    /// </summary>
    public virtual void Start()
    {
        if (!m_bInitialized)
        {
            Init();
        }
    }

    public virtual void Init()
    {
        m_bInitialized = true;
        if (mainState == null)
        {
            mainState = GetMainState();
        }
        OnSpawn();
    }

    /// <summary>
    /// Called once the actor is set up; subclasses start their own behaviour here.
    /// </summary>
    public virtual void OnSpawn()
    {
    }

    public virtual void OnTap()
    {
    }

    /// <summary>
    /// Runs the update of the current mode; the character manager calls it every frame. A disabled
    /// actor stands still.
    /// </summary>
    public void OnUpdate()
    {
        if (!enabled)
        {
            return;
        }
        switch (mode)
        {
            case ActorModeEnum.standard:
            case ActorModeEnum.roam:
                DefaultUpdate();
                break;
            case ActorModeEnum.custom:
                CustomUpdate();
                break;
            case ActorModeEnum.returnToStandard:
                ToStandardUpdate();
                break;
            case ActorModeEnum.unspawn:
                UnspawnUpdate();
                break;
        }
    }

    /// <summary>
    /// Wanders: a moving state walks to a random road cell and ends on arrival, a standing state
    /// ends after its duration, and a new state follows.
    /// </summary>
    public virtual void DefaultUpdate()
    {
        if (animator == null || navMeshAgent == null)
        {
            enabled = false;
            return;
        }
        if (currentState == null)
        {
            SetState(GetNewState(false));
            return;
        }
        if (currentState.movingSpeed > 0.0f)
        {
            if (!navMeshAgent.pathPending && navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance)
            {
                if (!navMeshAgent.hasPath || navMeshAgent.velocity.sqrMagnitude == 0f)
                {
                    SetState(GetNewState(false));
                }
            }
        }
        else if (Time.time >= currentStateTime + currentStateDuration)
        {
            SetState(GetNewState(false));
        }
    }

    public virtual void CustomUpdate()
    {
    }

    public virtual void ToStandardUpdate()
    {
    }

    public virtual void UnspawnUpdate()
    {
    }

    public void SetDefaultMode()
    {
        mode = m_defaultMode;
    }

    /// <summary>
    /// The actor walks out of the park; the guest moves along the exit queue from here.
    /// </summary>
    public void SetUnspawnMode()
    {
        mode = ActorModeEnum.unspawn;
    }

    #region States

    /// <summary>
    /// The state the actor rests in: mainState when set, else the first standing state.
    /// </summary>
    public AnimatorData GetMainState()
    {
        if (mainState != null)
        {
            return mainState;
        }
        AnimatorData state = animatorDataList.Find(x => x.movingSpeed <= 0.0f);
        return state != null || animatorDataList.Count == 0 ? state : animatorDataList[0];
    }

    /// <summary>
    /// A random state of the list, other than the current one unless bAllowCurrent.
    /// </summary>
    public virtual AnimatorData GetNewState(bool bAllowCurrent)
    {
        List<AnimatorData> states = animatorDataList.FindAll(x => bAllowCurrent || x != currentState);
        if (states.Count == 0)
        {
            return currentState != null ? currentState : mainState;
        }
        return states[Random.Range(0, states.Count)];
    }

    /// <summary>
    /// Plays the state for its duration; a moving state starts a walk, a standing one stops it.
    /// </summary>
    public virtual void SetState(AnimatorData state)
    {
        if (state == null)
        {
            return;
        }
        SetTrigger(state.stateTrigger);
        currentState = state;
        currentStateTime = Time.time;
        currentStateDuration = GetStateDuration(state);
        if (state.movingSpeed > 0.0f)
        {
            StartMoving(state.movingSpeed);
        }
        else
        {
            StopMoving();
        }
        OnSetState(state);
    }

    /// <summary>
    /// Plays the first moving state of the list while walking to the target.
    /// </summary>
    public void SetDefaultMovingState(Vector3 target)
    {
        AnimatorData state = animatorDataList.Find(x => x.movingSpeed > 0.0f);
        if (state == null)
        {
            return;
        }
        SetTrigger(state.stateTrigger);
        currentState = state;
        currentStateTime = Time.time;
        currentStateDuration = GetStateDuration(state);
        StartMoving(state.movingSpeed, target);
        OnSetState(state);
    }

    /// <summary>
    /// Called after every state change.
    /// </summary>
    public virtual void OnSetState(AnimatorData state)
    {
    }

    public void SetTrigger(string trigger)
    {
        if (animator != null && !string.IsNullOrEmpty(trigger))
        {
            animator.SetTrigger(trigger);
        }
    }

    /// <summary>
    /// A whole number of plays of the animation when both iteration bounds are positive, e.g. 3
    /// plays of a 0.8 s clip last 2.4 s; otherwise a random time in minMaxTime.
    /// </summary>
    float GetStateDuration(AnimatorData state)
    {
        if (state.iterations.x > 0f && state.iterations.y > 0f && state.animation != null)
        {
            return Mathf.RoundToInt(Random.Range(state.iterations.x, state.iterations.y)) * state.animation.length;
        }
        return Random.Range(state.minMaxTime.x, state.minMaxTime.y);
    }

    #endregion

    #region Navigation

    /// <summary>
    /// Places the actor (local to its parent, the navmesh holder) and its agent.
    /// </summary>
    public void SetPosition(Vector3 position)
    {
        transform.localPosition = position;
        if (navMeshAgent != null && navMeshAgent.isOnNavMesh)
        {
            navMeshAgent.Warp(transform.position);
        }
    }

    /// <summary>
    /// Walks to a random road cell connected to the one the actor is on.
    /// </summary>
    public virtual void StartMoving(float speed)
    {
        if (LevelManager.Instance == null || LevelManager.Instance.townMap == null)
        {
            return;
        }
        TownMap townMap = LevelManager.Instance.townMap;
        int cell = townMap.GetClosestRoadCell(transform.position);
        if (cell < 0)
        {
            return;
        }
        StartMoving(speed, townMap.GetCellCoord(townMap.GetRandomConnectedRoadCell(cell)));
    }

    public void StartMoving(float speed, Vector3 target)
    {
        if (navMeshAgent == null || !navMeshAgent.isOnNavMesh)
        {
            return;
        }
        navMeshAgent.speed = speed;
        navMeshAgent.isStopped = false;
        navMeshAgent.SetDestination(target);
    }

    public void StopMoving()
    {
        if (navMeshAgent != null && navMeshAgent.isOnNavMesh)
        {
            navMeshAgent.ResetPath();
        }
    }

    #endregion

    #region Save

    public virtual string GetID()
    {
        return name;
    }

    public virtual string SaveToString()
    {
        return string.Empty;
    }

    public virtual void LoadFromString(string str)
    {
    }

    #endregion
}
