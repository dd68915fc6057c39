using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The vehicle that visits the park while a timed event runs: one model per event quest of the
/// quest manager, in the same order, shown while its event lasts and sent away when it completes.
/// </summary>
public class VehicleController_Quest : MonoBehaviour
{
    public List<GameObject> eventVehicles;
    /// <summary>
    /// Played on the vehicle's animator when it comes in for a newly started event.
    /// </summary>
    public string arriveTrigger = "Arrive";

    void Awake()
    {
        if (QuestManager.Instance != null)
        {
            QuestManager.Instance.eventVehicleController = this;
        }
    }

    /// <summary>
    /// Shows the vehicle of the event the quest belongs to and hides the others; bArrive plays its
    /// arrival, otherwise it is simply there (a running event restored on load).
    /// </summary>
    public void SetVehicle(string questId, bool bArrive)
    {
        int idx = QuestManager.Instance.GetEventIndex(questId);
        for (int i = 0; i < eventVehicles.Count; i++)
        {
            eventVehicles[i].SetActive(i == idx);
        }
        if (bArrive && idx < eventVehicles.Count)
        {
            Animator animator = eventVehicles[idx].GetComponentInChildren<Animator>();
            if (animator != null)
            {
                animator.SetTrigger(arriveTrigger);
            }
        }
    }

    /// <summary>
    /// The event is over: its vehicle leaves.
    /// </summary>
    public void OnCompleteEvent(string questId)
    {
        int idx = QuestManager.Instance.GetEventIndex(questId);
        if (idx < eventVehicles.Count)
        {
            eventVehicles[idx].SetActive(false);
        }
    }
}
