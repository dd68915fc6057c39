/*
 * Moves an animal along a waypoint path while cycling through timed animation states. Init builds
 * waypoint objects from the path's positions, extends or mirrors them into routes, and places the
 * actor at the first waypoint. OnSpawn then picks the starting state. Each CustomUpdate advances
 * progress along the path, turns the actor toward a point slightly ahead, and replaces the state
 * once its randomly chosen duration runs out. SetState fires the animator trigger and sets that
 * duration.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimalActor : Actor
{
    public const int APPLICATION_FRAME_RATE = 60;
    public AnimalPath CurrentPath;
    /// <summary>
    /// Distance travelled along the path in the current direction; it resets to 0 at each end.
    /// </summary>
    protected float progress;
    /// <summary>
    /// How far past progress the facing target is sampled; some fish subclasses raise it after
    /// Init.
    /// </summary>
    protected float frontDistance = .2f; // look ahead

    public override void Start()
    {
    }

    public override void Init()
    {
        // Runs before the checks below, since they read the forwardRoute it builds.
        CreateRouteFromPath();
        if (CurrentPath != null && CurrentPath.forwardRoute != null && CurrentPath.forwardRoute.Count > 0)
        {
            // Circular paths repeat the first two waypoints at the end so the route runs back
            // through the start; open paths instead get a reversed copy as returnRoute.
            if (CurrentPath.IsCircular)
            {
                CurrentPath.forwardRoute.Add(CurrentPath.forwardRoute[0]);
                CurrentPath.forwardRoute.Add(CurrentPath.forwardRoute[1]);
            }
            else
            {
                CurrentPath.returnRoute = new List<VehicleWaypoint>();
                for (int i = CurrentPath.forwardRoute.Count - 1; i >= 0; i--)
                {
                    CurrentPath.returnRoute.Add(
                        CurrentPath.forwardRoute[i]);
                }
            }

            transform.localPosition = CurrentPath.forwardRoute[0].transform.position;
        }
        else
        {
            // With no waypoints the actor is disabled, though base.Init still runs.
            gameObject.SetActive(false);
        }

        base.Init();
    }

    public override void OnSpawn()
    {
        if (mode == ActorModeEnum.Multiplayer)
        {
            base.OnSpawn();
        }
        else
        {
            if (mainState == null)
                mainState = GetMainState();
            if (mainState != null)
            {
                currentState = mainState;
                SetState(GetNewState(false));
            }

            if (CurrentPath == null)
            {
                SetState(mainState);
                transform.position = CurrentPath.forwardRoute[0].transform.position;
            }

            frameRate = Application.targetFrameRate;
        }
    }

    public virtual void SpawnAnimal()
    {

    }

    public override void SetState(AnimatorData state)
    {
        SetTrigger(state.stateTrigger);
        currentState = state;
        currentStateTime = Time.time;
        // Duration is a random whole number of animation loops when both iteration bounds and a
        // clip are set; e.g. iterations (2,4) with a 1.5 s clip round to 2, 3 or 4 loops, giving
        // 3, 4.5 or 6 s. Otherwise it is a random time within minMaxTime.
        if (currentState.iterations.x > 0f && currentState.iterations.y > 0f && currentState.animation != null)
        {
            int frames = Mathf.RoundToInt(Random.Range(currentState.iterations.x, currentState.iterations.y));
            currentStateDuration = frames * currentState.animation.length;
        }
        else
            currentStateDuration = Random.Range(currentState.minMaxTime.x, currentState.minMaxTime.y);
        OnSetState(currentState);
    }

    public override void CustomUpdate()
    {
        if (animator == null || currentState == null)
        {
            return;
        }

        if (CurrentPath == null)
        {
            return;
        }

        UpdateMovingState();
        UpdateElapsedTime();
    }

    public virtual void UpdateElapsedTime()
    {
        // if timed on, e.g.: idle, action, etc transition
        if (Time.time >= (currentStateTime + currentStateDuration))
        {
            // When the state's duration has elapsed, a newly chosen state replaces it.
            SetState(GetNewState((Random.Range(1, 3) > 2)));
        }
    }

    public virtual void UpdateMovingState()
    {
        if (currentState.movingSpeed > 0f && CurrentPath.forwardRoute != null && CurrentPath.forwardRoute.Count > 0)
        {
            // If this frame's step would reach PathLength, progress restarts at 0 instead of
            // advancing; e.g. PathLength 10, progress 9.2, speed 2 and deltaTime 0.5 give 10.2, so
            // it resets. Open paths also flip Returning so the next pass runs the other way.
            if (CurrentPath.PathLength <= (currentState.movingSpeed * Time.deltaTime + progress))
            {
                progress = 0f;
                if (!CurrentPath.IsCircular)
                {
                    CurrentPath.Returning = !CurrentPath.Returning;
                }
            }
            else
            {
                progress += currentState.movingSpeed * Time.deltaTime;
            }

            // The actor is placed at progress and turned toward the point frontDistance further
            // on, keeping its up axis vertical.
            transform.position = CurrentPath.GetPosition(progress, !CurrentPath.Returning);
            Vector3 tempPosition = CurrentPath.GetPosition(progress + frontDistance, !CurrentPath.Returning);
            transform.LookAt(tempPosition, Vector3.up);
        }
    }

    public virtual void CreateRouteFromPath()
    {
        // Creates one waypoint object per path position, parented to the path's container and
        // named with the actor type and a 1-based index; the list replaces forwardRoute.
        List<VehicleWaypoint> _vwList = new List<VehicleWaypoint>();
        for (int i = 0; i < CurrentPath.PathPositions.Length; i++)
        {
            GameObject _waypoint = GameObject.Instantiate(AnimalsManager.Instance.AnimalWaypointPrefab);
            _waypoint.name = GetType().ToString() + "_Waypoint_" + (i + 1);
            _waypoint.transform.SetParent(CurrentPath.ContainerTransform);
            _waypoint.transform.localPosition = CurrentPath.PathPositions[i];
            _vwList.Add(_waypoint.GetComponent<VehicleWaypoint>());
        }

        CurrentPath.forwardRoute = _vwList;
    }

    internal void ReplaceDefaultMaterial(Material lakeFishMaterial)
    {
        // Only the first SkinnedMeshRenderer found among the children gets the material.
        GetComponentInChildren<SkinnedMeshRenderer>().material = lakeFishMaterial;
    }
}
