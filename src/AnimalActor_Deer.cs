/*
 * Deer actor whose context-menu commands force the Jump, Walk or Idle state by trigger name, with
 * timed state changes working as in the base class.
 */
using UnityEngine;

public class AnimalActor_Deer : AnimalActor
{
    public override void UpdateElapsedTime()
    {
        // if timed on, e.g.: idle, action, etc transition
        if (Time.time >= (currentStateTime + currentStateDuration))
        {
            SetState(GetNewState((Random.Range(1, 3) > 2)));
        }
    }

    [ContextMenu("Jump")]
    public void Jump()
    {
        // The state is looked up by its trigger name in animatorDataList; Walk and Idle use the
        // same lookup.
        SetState(animatorDataList.Find(x => x.stateTrigger == "Jump"));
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
    /// Empty hooks for subclasses to override; nothing in this class calls them.
    /// </summary>
    public virtual void OnEnterIdle() { }
    public virtual void OnExitIdle() { }
    public virtual void OnEnterWalk() { }
    public virtual void OnExitWalk() { }
    public virtual void OnEnterJump() { }
    public virtual void OnExitJump() { }
}
