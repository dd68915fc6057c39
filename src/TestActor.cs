/*
 * Moves a park guest along a chain of waypoints to an entrance barrier, where it plays a coin
 * animation, waits for the barrier and walks on. Tapping a guest that holds a procedural
 * side-quest index opens that quest's hud. Each Waypoint holds at most one guest through
 * currentActor, which MoveToWaypoint claims and releases, so guests queue one behind another.
 * CustomUpdate handles the normal walk and UnspawnUpdate the walk out. CustomUpdate does nothing
 * while bSuspended is set; InsertCoin sets it, and OnInsertCoinEnd or OnBarrierOpen clears it.
 */
using UnityEngine;

public class TestActor : Actor
{
	/// <summary>
	/// A value of -1 means no side quest. DisposeBuildingPlate sets it back to -1, and IsAvailable
	/// treats only negative values as free.
	/// </summary>
	public int procQuestDataIdx = -1;
	public Waypoint currentWaypoint { get; set; }
	public Transform coinHolderNode;

	public enum Path
	{
		none,
		left,
		right
	}

	public Path path { get; set; }

	public override void OnTap()
	{
		base.OnTap();

		if (procQuestDataIdx >= 0)
		{
			QuestManager.Instance.currentSideQuestIdx = procQuestDataIdx;

			BuildingHud hud = BuildingManager.Instance.GetBuildingHud(QuestManager.Instance.questManagerAsset.proceduralQuestsData.hudPrefab);
			if (hud == null) return;

			// Each tap does only one UI step. An open hud is backed out of, or an open building
			// menu is closed, and the quest hud opens only when neither was open.
			if (BuildingManager.Instance.currentHud)
			{
				BuildingManager.Instance.currentHud.Back();
			}
			else if (BuildingMenu.Instance.IsOpen)
			{
				BuildingMenu.Instance.Close();
				BuildingManager.Instance.UnselectCurrentBuilding();
			}
			else
			{
				BuildingManager.Instance.currentHud = hud;
				hud.gameObject.SetActive(true);
				hud.Open();
			}
		}
	}

	private void OnDestroy()
	{
		// The waypoint is released only if this guest still holds it, so another guest's claim is
		// never cleared.
		if (currentWaypoint != null && currentWaypoint.currentActor == this)
		{
			currentWaypoint.currentActor = null;
		}
	}

	public bool IsAvailable()
	{
		return procQuestDataIdx < 0 && mode != Mode.unspawn;
	}

	public void AcquireBuildingPlate(TutorialItemIdEnum plateTutorialItemId, TutorialAsset plateTutorialAsset)
	{
		// Does nothing if a plate is already attached, so repeated calls never take a second
		// plate.
		if (plate == null && BuildingManager.Instance != null)
		{
			// The tutorial plate goes to one actor at a time. It is used only when no actor holds
			// the tutorial and this guest's side quest passes the check, and this guest then
			// becomes the tutorial's actor.
			if (TutorialManager.Instance.currentActor == null)
			{
				bool success = QuestManager.Instance.CheckSideQuest(QuestManager.Instance.GetActiveSideQuest(procQuestDataIdx));
				if (success)
				{
					plate = BuildingManager.Instance.AcquireBuildingPlate(plateTutorialItemId, plateTutorialAsset);
					TutorialManager.Instance.currentActor = this;
				}
				else
				{
					plate = BuildingManager.Instance.AcquireBuildingPlate();
				}
			}
			else
			{
				plate = BuildingManager.Instance.AcquireBuildingPlate();
			}

			plate.buildingInstance = null;
			plate.actor = this;
			plate.gameObject.SetActive(true);
			plate.transform.parent = transform;

			var localPos = Vector3.zero;
			// Places the plate 1 unit above the actor's origin, since GetHeight returns 1 and
			// GetExtraHeight returns 0.
			localPos.y = GetHeight() + GetExtraHeight();
			plate.transform.localPosition = localPos;

			plate.SetPlateState(BuildingPlate.PlateStates.COLLECT);

			plate.SetIcon(QuestManager.Instance.questManagerAsset.proceduralQuestsData.sprite);

			// handle additional collision collider
			if (additionalPlateCollision)
			{
				additionalPlateCollision.parentPlate = plate;
				additionalPlateCollision.GetComponent<Collider>().enabled = true;
			}
		}
	}

	private float GetHeight()
	{
		return 1.0f;
	}

	private float GetExtraHeight()
	{
		return 0.0f;
	}

	public void DisposeBuildingPlate()
	{
		if (plate != null)
		{
			// Resetting procQuestDataIdx makes the guest available for a new side quest again,
			// unless it is unspawning.
			plate.gameObject.SetActive(false);
			BuildingManager.Instance.DisposeBuildingPlate(plate);
			plate = null;
			procQuestDataIdx = -1;

			// handle additional collision collider
			if (additionalPlateCollision)
			{
				additionalPlateCollision.parentPlate = null;
				additionalPlateCollision.GetComponent<Collider>().enabled = false;
			}
		}
	}

	public bool bSuspended = false;
	private GameObject coin;
	
	public void OnInsertCoinEnd()
	{
		// The guest's path picks which of the two entrances opens, and that entrance records this
		// guest as its current actor.
		ParkEntrance.EntranceData data = path == Path.right ? BuildingManager.Instance.parkEntrance.rightEntrance : BuildingManager.Instance.parkEntrance.leftEntrance;
		data.currentActor = this;
		data.Open();

		SetState(mainState);
		bSuspended = false;

		BuildingManager.Instance.parkEntrance.DisposeCoin(coin);

		BuildingComponent_Entrance entrance = BuildingManager.Instance.parkEntrance.buildingInstance.GetComponent <BuildingComponent_Entrance>();
		entrance.OnInsertCoin();
	}

	public void InsertCoin()
	{
		// Faces the guest along the barrier waypoint, which CustomUpdate stores in barrierWp
		// before calling this.
		transform.rotation = barrierWp.transform.rotation;

		ParkEntrance.EntranceData data = path == Path.right ? BuildingManager.Instance.parkEntrance.rightEntrance : BuildingManager.Instance.parkEntrance.leftEntrance;
		SetTrigger(data.guestAnimationTrigger);

		bSuspended = true;

		// The coin is attached inactive under coinHolderNode, with zero offset and unit scale.
		// OnInsertCoinEnd hands it back to the park entrance.
		coin = BuildingManager.Instance.parkEntrance.AcquireCoin();
		coin.SetActive(false);
		coin.transform.parent = coinHolderNode;
		coin.transform.localPosition = Vector3.zero;
		coin.transform.localEulerAngles = Vector3.zero;
		coin.transform.localScale = Vector3.one;

		TutorialManager.Instance.OnEventFromLogic(TutorialAsset.InputType.guestArrived);

		if (TutorialManager.Instance != null)
		{
			if (TutorialManager.Instance.guestArrivedTutorialDelegate != null)
			{
				// The guest-arrived delegate runs once and is then cleared, so the next guest does
				// not run it again.
				TutorialManager.Instance.guestArrivedTutorialDelegate.Invoke();
				TutorialManager.Instance.guestArrivedTutorialDelegate = null;
			}
		}
	}

	public void OnBarrierOpen()
	{
		bSuspended = false;
		MoveToWaypoint(barrierWp.nextWp);
	}

	public void OnBarrierClose()
	{
		// Reactivating and freeing the barrier waypoint lets the next queued guest walk onto it.
		barrierWp.gameObject.SetActive(true);
		barrierWp.currentActor = null;
		TutorialManager.Instance.OnEventFromLogic(TutorialAsset.InputType.guestEntered);
	}

	Waypoint barrierWp = null;

	public void CloseBarrier()
	{
		ParkEntrance.EntranceData data = path == Path.right ? BuildingManager.Instance.parkEntrance.rightEntrance : BuildingManager.Instance.parkEntrance.leftEntrance;
		data.Close();
	}

	public void SetUnspawnMode(Waypoint unSpawnWaypoint)
	{
		SetUnspawnMode();
		MoveToWaypoint(unSpawnWaypoint);
	}

	public override void CustomUpdate()
	{
		if (bSuspended)
		{
			return;
		}

		if (animator == null || currentState == null)
		{
			enabled = false;
			return;
		}

		// A moving state means the guest is walking to currentWaypoint. Arrival needs no pending
		// path, a position within stopping distance, and either no path or zero velocity.
		if (currentState.movingSpeed > 0.0f)
		{
			if (!navMeshAgent.pathPending && navMeshAgent.isOnNavMesh && navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance)
			{
				if (!navMeshAgent.hasPath || navMeshAgent.velocity.sqrMagnitude == 0f)
				{
					// entrance barrier
					if (currentWaypoint.barrier != null)
					{
						// The barrier waypoint is stored and deactivated. Guests behind check
						// activeSelf, so they cannot step onto it until OnBarrierClose reactivates
						// it.
						barrierWp = currentWaypoint;
						barrierWp.gameObject.SetActive(false);
						
						InsertCoin();
					}
					else 
					if (currentWaypoint.nextWp == null)
					{
						// At the last waypoint of the chain the entrance barrier closes and the
						// guest returns to default mode.
						CloseBarrier();

						SetDefaultMode();
					}
					else
					{
						// At an intermediate waypoint the guest idles in its main state, and the
						// branch below moves it on once the next waypoint is free.
						SetState(GetMainState());
					}
				}
			}
		}
		else
		{
			// An idle guest standing on a barrier waypoint does not advance here; OnBarrierOpen
			// moves it past the barrier.
			if (currentWaypoint.nextWp.currentActor == null && currentWaypoint.nextWp.gameObject.activeSelf && currentWaypoint.barrier == null)
			{
				MoveToWaypoint(currentWaypoint.nextWp);
			}
		}
	}

	public override void UnspawnUpdate()
	{
		if (animator == null || currentState == null)
		{
			enabled = false;
			return;
		}

		bool nextState = false;
		if (currentState.movingSpeed > 0.0f)
		{
			if (!navMeshAgent.pathPending && navMeshAgent.isOnNavMesh && navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance)
			{
				if (!navMeshAgent.hasPath || navMeshAgent.velocity.sqrMagnitude == 0f)
				{
					nextState = true;
				}
			}
		}
		else
		{
			nextState = true;
		}

		if (nextState)
		{
			// Unlike CustomUpdate, this checks for a missing next waypoint, so a guest at the end
			// of the chain stops there.
			if (currentWaypoint.nextWp != null && currentWaypoint.nextWp.currentActor == null && currentWaypoint.nextWp.gameObject.activeSelf && currentWaypoint.barrier == null)
			{
				MoveToWaypoint(currentWaypoint.nextWp);
			}
			else
			{
				// The main-state check makes the switch and the spawn coroutine happen once per
				// stop rather than every frame.
				if (currentState != mainState)
				{
					SetState(mainState);
					// Queued at the exit: the next batch lets the queued guests go and new ones in.
					BuildingManager.Instance.StartCoroutine(BuildingManager.Instance.CoSpawnGuests());
				}
			}
		}
	}

	public override void OnSpawn()
	{
		if (mode == Mode.custom)
		{
			Vector3 leftPosition = BuildingManager.Instance.parkEntrance.leftEntrance.GetStartWaypoint().transform.position;
			Vector3 rightPosition =  BuildingManager.Instance.parkEntrance.rightEntrance.GetStartWaypoint().transform.position;
			Vector3 position = transform.position;

			// The guest takes the entrance whose start waypoint is nearer. For example, 3 units to
			// the left start against 7 to the right gives Path.left.
			path = Vector3.Distance(position, leftPosition) < Vector3.Distance(position, rightPosition) ? Path.left : Path.right;
		}
		else
		{
			base.OnSpawn();
			return;
		}

		ParkEntrance.EntranceData data = path == Path.right ? BuildingManager.Instance.parkEntrance.rightEntrance : BuildingManager.Instance.parkEntrance.leftEntrance;
		Waypoint wp = data.GetStartWaypoint();
		// Walks forward while the next waypoint is free and active, stopping on the first barrier
		// waypoint. If the start waypoint is taken the loop never runs, and the check below skips
		// the move.
		while (wp.currentActor == null && wp.nextWp != null && wp.nextWp.currentActor == null && wp.nextWp.gameObject.activeSelf)
		{
			wp = wp.nextWp;
			if (wp.barrier != null)
				break;
		}

		if (wp != null && wp.currentActor == null)
		{
			MoveToWaypoint(wp);
		}
	}

	public void MoveToWaypoint(Waypoint wp)
	{
		// ReferenceEquals makes sure only this guest's own reservation is released.
		if (currentWaypoint != null && object.ReferenceEquals(currentWaypoint.currentActor, this))
		{
			currentWaypoint.currentActor = null;
		}

		wp.currentActor = this;

		currentWaypoint = wp;

		SetDefaultMovingState(wp.transform.position);
	}

	public void SetEnteringParkState(Vector3 target)
	{
		// Needs an entry whose trigger is EnterParkRun. The guest then moves toward target at that
		// entry's speed.
		this.currentState = animatorDataList.Find(x => x.stateTrigger == "EnterParkRun");
		SetTrigger(this.currentState.stateTrigger);
		StartMoving(currentState.movingSpeed, target);
		OnSetState(this.currentState);
	}
}
