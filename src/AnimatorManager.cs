using UnityEngine;

/// <summary>
/// Sits on animator states and tells listeners when a state has finished playing.
/// </summary>
public class AnimatorManager : StateMachineBehaviour
{
    public delegate void DoneAnimation(AnimatorStateInfo stateInfo);
    public static event DoneAnimation onDoneAnimation;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (onDoneAnimation != null)
        {
            onDoneAnimation(stateInfo);
        }
    }
}
