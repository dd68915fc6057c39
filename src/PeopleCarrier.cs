/*
 * Fills a carrier's seats with random guest prefabs at play time. CollectPassengersPoints gathers
 * seat Transforms under carrierRoot into actorHolderList. Populate, called from the base Start,
 * destroys earlier passengers, asks GetPassangersAmount how many to spawn and puts each on a
 * distinct random seat. ClearPeeps removes them, and a clear on an empty carrier makes the next
 * Populate do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class PeopleCarrier : PeopleCarrierBase
{
    public List<Transform> actorHolderList;

    // Scenery
    public List<Actor> actorList;
    public enum PassangersAmount
    {
        None,
        One,
        Quarter,
        Half,
        Full,
        Random,
    }

    public PassangersAmount passangersAmount = PassangersAmount.Random;
    
    List<Actor> passengersList = new List<Actor>();

    bool pendingClear;
    
    public override void Populate()
    {
        if (!Application.isPlaying) { return; }

        // When ClearPeeps has set this flag, this Populate spawns nothing and clears the flag, so
        // only one call is skipped.
        if (pendingClear)
        {
            pendingClear = false;
            return;
        }

        foreach (Actor actor in passengersList)
        {
            GameObject.Destroy(actor.gameObject);
        }

        passengersList.Clear();

        // Create a list of availabe free Seats
        int passangersCount = GetPassangersAmount();
        List<Transform> freeChairs = new List<Transform>();
        // Copies the seats so that picked ones can be removed, which gives every passenger a
        // different seat.
        for (int i = actorHolderList.Count - 1; i >= 0; --i)
        {
            freeChairs.Add(actorHolderList[i]);
        }

        // Generate actors
        for (int i = 0; i < passangersCount; ++i)
        {
            // Pick a Free Seat
            int freeSeatIndex = UnityEngine.Random.Range(0, freeChairs.Count);
            Transform freeChair = freeChairs[freeSeatIndex];
            freeChairs.RemoveAt(freeSeatIndex);

            // Generate Random Passenger
            int passengerTypeIndex = UnityEngine.Random.Range(0, CharacterManager.Instance.characterManagerAsset.guestsData.guestList.Count);
            // Instantiate takes its position and rotation in world space, so the local values are
            // reset below to put the guest exactly on the seat.
            Actor guest = GameObject.Instantiate<Actor>(CharacterManager.Instance.characterManagerAsset.guestsData.guestList[passengerTypeIndex],
                                                              Vector3.zero,
                                                              Quaternion.Euler(90, 0, 0),
                                                              freeChair);

            // Disable guest animations
            guest.GetComponentInChildren<Animator>().enabled = false;

            // Save Passenger
            passengersList.Add(guest);
            guest.transform.localPosition = Vector3.zero;
            guest.transform.localRotation = Quaternion.Euler(90, 0, 0);
        }
    }

    int GetPassangersAmount()
    {
        PassangersAmount passangersAmountToUse;
        // When the global populate mode on MainGameObject is enabled, it overrides this carrier's
        // own setting.
        if (MainGameObject.Instance.usePopulateMode)
        {
            passangersAmountToUse = MainGameObject.Instance.populateMode;
        }
        else
        {
            passangersAmountToUse = passangersAmount;
        }
        switch (passangersAmountToUse)
        {
            case PassangersAmount.One: return 1;
            // Integer division rounds down, so 10 seats give 2 for Quarter and 5 for Half.
            case PassangersAmount.Quarter: return actorHolderList.Count / 4;
            case PassangersAmount.Half: return actorHolderList.Count / 2;
            case PassangersAmount.Full: return actorHolderList.Count;
            // The upper bound of Range is exclusive, so Random yields 1 to Count - 1 and never
            // fills every seat.
            case PassangersAmount.Random: return UnityEngine.Random.Range(1, actorHolderList.Count);
            case PassangersAmount.None:
            default: return 0;
        }
    }

    public void ClearPeeps()
    {
        // Clearing an empty carrier sets pendingClear, so the following Populate is skipped.
        if (passengersList.Count == 0)
        {
            pendingClear = true;
        }
        foreach (Actor actor in passengersList)
        {
            GameObject.Destroy(actor.gameObject);
        }
        passengersList.Clear();
    }

    public override void CollectPassengersPoints()
    {
        actorHolderList.Clear();

        // The result includes carrierRoot itself and only active objects. Each leaf without a
        // Renderer is taken as a seat point.
        Transform[] allChildren = carrierRoot.GetComponentsInChildren<Transform>();
        foreach (Transform child in allChildren)
        {
            if (child.childCount == 0 && child.GetComponent<Renderer>() == null)
            {
                actorHolderList.Add(child);
            }
        }
    }
}
