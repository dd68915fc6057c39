/*
 * Drives a rider's idle animations. The rider stays in its main state for a random time, then
 * fires a random direct state, and it can react to outside events with a weighted pick among its
 * event states. SetAnimations decides which configured states are in play and which props are
 * shown, and it must run before the direct and event lists hold anything. Update only advances
 * from the main state, so leaving any other state relies on OnEnterMainState or an outside
 * SetNextState call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class RideActor : ActorBase
{
	[Serializable]
	public class AnimatorData 
	{
		public int animationId;
		public CharacterAnimIdEnum stateTrigger;
		public float probability;
		public bool mainState;
		public bool eventState;
		public Vector2 minMaxTime;
		public GameObject stateProp;
	}

	public List<AnimatorData> animatorDataList;
	public float eventReactionProbability;
	public Animator animator;
	private List<AnimatorData> animList = new List<AnimatorData>();
	private List<AnimatorData> directAnimList = new List<AnimatorData>();
	private List<AnimatorData> eventAnimList = new List<AnimatorData>();
	private AnimatorData currentState;
	private AnimatorData mainState;
	private float currentStateTime;
	private float currentStateDuration;

	private void Start()
	{
		mainState = GetMainState();
		SetMainState();
    }

	private void SetMainState()
	{
		currentState = mainState;
		currentStateTime = Time.time;
		// Float Random.Range includes both ends, so minMaxTime (2, 5) gives a stay of 2 to 5
		// seconds. This needs an entry flagged mainState, because mainState is read here.
		currentStateDuration = UnityEngine.Random.Range(mainState.minMaxTime.x, mainState.minMaxTime.y);
	}

	private AnimatorData GetMainState()
	{
		AnimatorData state = animatorDataList.Find(x => x.mainState);
		return state;
	}

	public void SetAnimations(List<PeopleCarrierEvents.AnimData> allowedAnimations)
	{
		animList.Clear();

		foreach (PeopleCarrierEvents.AnimData data in allowedAnimations)
		{
			if (data.mandatory) 
				continue;

			AnimatorData animData = animatorDataList.Find(x => x.stateTrigger.Value == data.animId.Value);
			if (animData != null)
			{
				animList.Add(animData);
			}
		}

		// random reduce
		var randomCount = UnityEngine.Random.Range(0, allowedAnimations.Count);
		// Integer Range excludes its top, so with four allowed animations the kept count is 0 to
		// 3. With three matches and a roll of 1, two random entries are removed.
		while (animList.Count > randomCount)
		{
			var randomIndex = UnityEngine.Random.Range(0, animList.Count);
			animList.RemoveAt(randomIndex);
		}

		// add mandatory
		// add all mandatories
		foreach (PeopleCarrierEvents.AnimData data in allowedAnimations)
		{
			if (data.mandatory) 
			{
				// Mandatory entries are added after the pruning, so they are never removed. An id
				// listed twice is added twice, which doubles its chance in SetNextState.
				AnimatorData animData = animatorDataList.Find(x => x.stateTrigger.Value == data.animId.Value);
				if (animData != null)
				{
					animList.Add(animData);
				}
			}
		}

		directAnimList.Clear();
		eventAnimList.Clear();
		mainState = GetMainState();
		foreach (AnimatorData data in animList)
		{
			// The main state is left out of both lists, so SetNextState and OnEvent never pick it
			// directly.
			if (data == mainState) 
				continue;

			if (data.eventState)
				eventAnimList.Add(data);
			else
				directAnimList.Add(data);
		}

		foreach (AnimatorData data in animatorDataList)
		{
			if (data.stateProp != null)
			{
				// A prop is shown only while its state is in play, and it is hidden otherwise.
				data.stateProp.SetActive(animList.FindIndex(x => x == data) >= 0);
			}	
		}
	}

	private void SetAnimation(AnimatorData animationData)
	{
		this.animator.SetTrigger(animationData.stateTrigger.Value);
		currentState = animationData;
	}

	public void OnEvent()
	{
		if (eventAnimList.Count <= 0)
			return;
		
		// eventReactionProbability is a percentage. The pick is weighted: with probabilities 20,
		// 30 and 50 and a roll of 35, the roll passes the first entry (35 - 20 = 15), and 15 < 30
		// selects the second.
		float eventProb = UnityEngine.Random.Range(0.0f, 100.0f);
		if (eventProb <= eventReactionProbability)
		{
			float eventTotalProb = 0;
			foreach (AnimatorData data in eventAnimList)
			{
				eventTotalProb += data.probability;
			}

			eventProb = UnityEngine.Random.Range(0.0f, eventTotalProb);
			for (int i = 0; i < eventAnimList.Count; ++i)
			{
				if (eventProb < eventAnimList[i].probability)
				{
					SetAnimation(eventAnimList[i]);
					return;
				}
				else
				{
					eventProb -= eventAnimList[i].probability;
				}
			}
		}
	}

	public void SetNextState()
	{
		if (directAnimList.Count > 0)
		{
			var index = UnityEngine.Random.Range(0, directAnimList.Count);
			SetAnimation(directAnimList[index]);
		}
		else
		{
			SetMainState();
		}
	}

	private void Update()
	{
		if (currentState == mainState)
		{
			if (Time.time - currentStateTime > currentStateDuration)
			{
				SetNextState();
			}
		}
	}

	public override void OnEnterMainState()
	{
		SetMainState();
	}
}
