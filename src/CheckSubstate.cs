/*
 * Clears the animator's canClick bool while this sub-state machine runs and sets it again on exit.
 */
using UnityEngine;

public class CheckSubstate : StateMachineBehaviour
{
    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        animator.SetBool("canClick", false);
    }

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        animator.SetBool("canClick", true);
    }
}
