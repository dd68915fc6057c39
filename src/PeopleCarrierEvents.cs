/*
 * Seats a random RideActor on every seat listed in seatTypeList, and each seat type carries the
 * animations its actors may use. CollectPassengersPoints adds newly found seat Transforms to the
 * first type. In OnUpdate, the resetSeats flag sets each seat's type number to its list index, and
 * the redistributeSeats flag moves seats into the list their number names. Populate and ClearPeeps
 * spawn and remove actors, and OnEvent forwards an event to every spawned actor.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class PeopleCarrierEvents : PeopleCarrierBase
{
    [System.Serializable] public class SeatData
    {
        public Transform seat;
        public int type;
    }

    [System.Serializable]
    public class AnimData
    {
        public CharacterAnimIdEnum animId;
        public bool mandatory;
    }

    [System.Serializable] public class SeatTypeData
    {
        public List<SeatData> seatList = new List<SeatData>();
        public List<AnimData> allowedAnimations = new List<AnimData>();
    }

    public List<SeatTypeData> seatTypeList;

    // Scenery
    public List<RideActor> actorList;

    public bool resetSeats;
    public bool redistributeSeats;

    List<RideActor> passengersList = new List<RideActor>();

    bool pendingClear;
    
    public override void Populate()
    {
        if (!Application.isPlaying) { return; }

        if (pendingClear)
        {
            pendingClear = false;
            return;
        }

        foreach (RideActor actor in passengersList)
        {
            GameObject.Destroy(actor.gameObject);
        }

        passengersList.Clear();

        int seatTypeCount = 0;
        foreach (SeatTypeData seatType in seatTypeList)
        {
            int seatCount = 0;
            // Spawns one actor per seat, with no count setting, and draws the prototype at random
            // from actorList.
            foreach (SeatData seatData in seatType.seatList)
            {
                // Generate Random Passenger
                int passengerTypeIndex = UnityEngine.Random.Range(0, actorList.Count);
                RideActor guest = GameObject.Instantiate<RideActor>(actorList[passengerTypeIndex]);
                // Activated explicitly, so an inactive prototype in actorList still yields a live
                // actor.
                guest.gameObject.SetActive(true);
                guest.transform.SetParent(seatData.seat);
                guest.transform.localPosition = Vector3.zero;
                guest.transform.localScale = Vector3.one;
                guest.transform.localRotation = Quaternion.identity;
                guest.SetAnimations(seatType.allowedAnimations);
                // Names encode the type and seat index: the fourth seat of the second type becomes
                // RideActor_1_3.
                guest.name = "RideActor_" + seatTypeCount + "_" + seatCount;
                
                // Save Passenger
                passengersList.Add(guest);

                ++seatCount;
            }

            ++seatTypeCount;
        }
    }

    public void ClearPeeps()
    {
        if(passengersList.Count == 0)
        {
            pendingClear = true;
        }
        foreach (RideActor actor in passengersList)
        {
            GameObject.Destroy(actor.gameObject);
        }

        passengersList.Clear();
    }

    public override void CollectPassengersPoints()
    {
        // Save all seat Transforms in a temporal list
        List<Transform> allSeats = new List<Transform>();
        // Guarantees a first seat type to receive the newly found seats.
        if (seatTypeList.Count < 1)
        {
            seatTypeList.Add(new SeatTypeData());
        }
        int numSeatTypes = seatTypeList.Count;
        for (int i = 0; i < numSeatTypes; ++i)
        {
            foreach(SeatData seat in seatTypeList[i].seatList)
            {
                allSeats.Add(seat.seat);
            }
        }

        // Find all Transform and check if they are seats and they are not already in the list
        Transform[] allChildren = carrierRoot.GetComponentsInChildren<Transform>();
        foreach (Transform tr in allChildren)
        {
            // New seats are leaves without a Renderer that no seat type already holds. They go
            // into list 0 with type number 0.
            if(tr.childCount == 0              &&
               tr.GetComponent<Renderer>() == null &&
               allSeats.FindIndex(x => ReferenceEquals(x, tr)) < 0)
            {
                SeatData seat = new SeatData();
                seat.seat = tr;
                seat.type = 0;
                seatTypeList[0].seatList.Add( seat );
            }
        }
    }

    void ResetSeats()
    {
        int numSeatTypes = seatTypeList.Count;
        for (int i = 0; i < numSeatTypes; ++i)
        {
            foreach (SeatData data in seatTypeList[i].seatList)
            {
                // Sets each seat's type number back to the index of the list holding it, which
                // discards edits not yet redistributed.
                data.type = i;
            }
        }
        resetSeats = false;
    }

    void RedistributeSeats()
    {
        int numSeatTypes = seatTypeList.Count;
        for (int i = 0; i < numSeatTypes; ++i)
        {
            int numSeats = seatTypeList[i].seatList.Count;
            // Walks backwards so RemoveAt does not shift seats still to be visited. A seat moved
            // to a later list already matches that list's index when the loop reaches it, so it
            // moves only once.
            for (int j = numSeats - 1; j >= 0; --j)
            {
                int seatType = seatTypeList[i].seatList[j].type;
                // A type number outside the list range leaves the seat where it is.
                if (seatType != i && seatType >= 0 && seatType < seatTypeList.Count)
                {
                    seatTypeList[seatType].seatList.Add(seatTypeList[i].seatList[j]);
                    seatTypeList[i].seatList.RemoveAt(j);
                }
            }
        }

        redistributeSeats = false;
    }

    public override void OnUpdate()
    {
        if(resetSeats)
        {
            ResetSeats();
        }

        if(redistributeSeats)
        {
            RedistributeSeats();
        }
    }

    /// <summary>
    /// Forwards the event to each actor from the latest Populate.
    /// </summary>
    public void OnEvent()
    {
        foreach(RideActor actor in passengersList)
        {
            actor.OnEvent();
        }
    }
}
