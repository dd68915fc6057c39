/*
 * Links a minigame scene object to its camera, animator and assets. It forwards start and end
 * notifications to inspector-wired UnityEvents and logs with a fixed tag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MinigameBuilding : MonoBehaviour
{
	public Camera minigameCamera;

	public Animator animator;

	public UnityEvent startMinigameEvent;

	public UnityEvent endMinigameEvent;

	public float minHeight;

	public float maxHeight;

	public GameObject referenceObject;

	public List<PacmanMinigameAsset> minigameAssets;

	public int currentAsset;

	public PacmanMinigameAsset minigameAsset
	{
		get
		{
			// Returns null when currentAsset is out of range, for example -1 or equal to the list
			// count.
			return (currentAsset >= 0 && currentAsset < minigameAssets.Count) ? minigameAssets[currentAsset] : null;
		}
	}

	public void OnStartMinigame()
	{
		startMinigameEvent.Invoke();
	}

	public void OnEndMinigame()
	{
		endMinigameEvent.Invoke();
	}

	public void LogText(string text)
	{
		Debug.Log((object)("[MPWC]: " + text));
	}
}
