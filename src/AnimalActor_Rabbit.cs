/*
 * Rabbit actor whose context-menu commands force the Action, Walk or Idle state by trigger name;
 * its Jump method selects the Action trigger.
 */
using UnityEngine;

public class AnimalActor_Rabbit : AnimalActor
{
    public override void UpdateElapsedTime()
    {
        // if timed on, e.g.: idle, action, etc transition
        if (Time.time >= (currentStateTime + currentStateDuration))
        {
            SetState(GetNewState((Random.Range(1, 3) > 2)));
        }
    }

    [ContextMenu("Action")]
    public void Jump()
    {
        SetState(animatorDataList.Find(x => x.stateTrigger == "Action"));
    }

    [ContextMenu("Walk")]
    public void Walk()
    {
        SetState(animatorDataList.Find(x => x.stateTrigger == "Walk"));
    }

    [ContextMenu("Idle")]
    public void Idle()
    {
        SetState(animatorDataList.Find(x => x.stateTrigger == "Idle"));
    }
    /// <summary>
    /// Empty overridable hooks; this class never calls them.
    /// </summary>
    public virtual void OnEnterIdle() { }
    public virtual void OnExitIdle() { }
    public virtual void OnEnterWalk() { }
    public virtual void OnExitWalk() { }
    public virtual void OnEnterAction() { }
    public virtual void OnExitAction() { }
}
