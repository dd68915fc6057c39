/*
 * Wraps the pointer's Animator, which is fetched on first use. SetInteger remembers the last
 * parameter name and non-negative value and sends them to the animator. SetLastState replays them,
 * for example after the pointer has been reactivated. Both do nothing while the object is inactive
 * in the hierarchy.
 */
using UnityEngine;


public class TutorialWidgetPointer : MonoBehaviour {
	private Animator pointerAnimator = null;
	public Animator PointerAnimator
	{
		get
		{
			if(pointerAnimator == null)
			{
				pointerAnimator = GetComponent<Animator>();
			}
			return pointerAnimator;
		}
		set
		{
			this.pointerAnimator = value;
		}
	}

	int lastStateValue = -1;
	string lastStateParamName = string.Empty;
	public void SetLastState()
	{
		if(!gameObject.activeInHierarchy) {
			return;
		}
		if(lastStateValue != -1 && !string.IsNullOrEmpty(lastStateParamName)) {
			SetInteger(lastStateParamName, lastStateValue);
		}
	}
	public void SetInteger(string paramName, int value)
	{
		if(!gameObject.activeInHierarchy) {
			return;
		}
		if(!string.IsNullOrEmpty(paramName)) {
			lastStateParamName = paramName;
		}

		// Negative values still reach the animator but are not remembered, because -1 marks "no
		// state yet" for SetLastState.
		if(value > -1) {
			lastStateValue = value;
		}

		this.PointerAnimator.SetInteger(paramName, value);
	}
}
