/*
 * An animator state behaviour that, on entering its state, runs the tutorial manager's pending
 * hudAnimationOpen callback once and then clears it, so later entries do nothing until a new one
 * is set.
 */
using UnityEngine;


public class TutorialHelperMainHudStateBehaviour : StateMachineBehaviour
{
    public string ID = string.Empty;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (TutorialManager.Instance.hudAnimationOpen != null)
        {
            TutorialManager.Instance.hudAnimationOpen();
            TutorialManager.Instance.hudAnimationOpen = null;
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }
}
