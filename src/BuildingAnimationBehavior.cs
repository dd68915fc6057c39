/*
 * On entering an animator state, tells the BuildingModelHelper's model its animation ended; a
 * missing model is logged as an error instead.
 */
using UnityEngine;

public class BuildingAnimationBehavior : StateMachineBehaviour
{
	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		var helper = animator.GetComponent<BuildingModelHelper>();
		if (helper != null)
		{
			if (helper.buildingModel == null)
			{
				Debug.LogError ("null model: " + animator.name);
				return;
			}
			helper.buildingModel.OnAnimationEnd ();
		}
	}
}
