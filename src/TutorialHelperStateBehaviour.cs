/*
 * An animator state behaviour that passes state entry and exit to one-shot callbacks on the
 * tutorial manager. Each callback runs the first time its event happens and is then cleared, so it
 * must be assigned again to fire again. Nothing happens when no tutorial manager exists.
 */
using UnityEngine;


public class TutorialHelperStateBehaviour : StateMachineBehaviour
{
    public string ID = string.Empty;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (TutorialManager.Instance != null)
        {
            if (TutorialManager.Instance.animationEnterDelegate != null)
            {
                TutorialManager.Instance.animationEnterDelegate();
                TutorialManager.Instance.animationEnterDelegate = null;
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (TutorialManager.Instance != null)
        {
            if (TutorialManager.Instance.animationExitDelegate != null)
            {
                TutorialManager.Instance.animationExitDelegate();
                TutorialManager.Instance.animationExitDelegate = null;
            }
        }
    }
}
