using System.Collections;
using UnityEngine;

namespace Util
{
    public static class AnimatorHelper
    {
        /// <summary>
        /// Waits until the state that the animator was told to play has played to its end.
        /// </summary>
        public static IEnumerator WaitAnimationEnd(Animator inAnimator)
        {
            // Skips one frame so a Play issued just before takes effect; otherwise the previous
            // state could already read as finished.
            yield return null;
            // Also stops once the animator is destroyed or disabled, so the coroutine does not
            // wait on a dead animator.
            while (inAnimator != null && inAnimator.isActiveAndEnabled && (inAnimator.IsInTransition(0) || inAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f))
                yield return null;
        }

        /// <summary>
        /// Plays the skeleton's animation once and waits until it ends.
        /// </summary>
        public static IEnumerator WaitForSkeletionPlay(SkeletonAnimation inSkeleton, string inAnimation)
        {
            bool done = false;
            inSkeleton.PlayAnim(inAnimation, 1f, () => done = true);
            // Ends only when PlayAnim's callback runs; if it never runs, this waits forever.
            while (!done)
                yield return null;
        }
    }
}
