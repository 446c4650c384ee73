using Spine.Unity;
using UnityEngine;

/// <summary>
/// Plays a looping "Zzz" Spine animation while shown. Repeated show calls are ignored.
/// </summary>
public class ZzzIndicator : MonoBehaviour
{
    private SkeletonAnimation animation;
    private bool zzzIsRunning = false;

    private void Start ()
    {
        InitAnimation();
    }

    /// <summary>
    /// The lookup is lazy, because ShowIndicator may run before Start.
    /// </summary>
    private void InitAnimation ()
    {
        if (animation == null)
        {
            animation = GetComponent<SkeletonAnimation>();
        }
    }

    public void ShowIndicator ()
    {
        if (zzzIsRunning)
        {
            return;
        }

        InitAnimation();

        // Resetting the pose and tracks makes each showing start the loop from the beginning.
        animation.skeleton.SetToSetupPose();
        animation.state.ClearTracks();

        gameObject.SetActive(true);
        zzzIsRunning = true;
        animation.state.SetAnimation(0, "Zzz", true);
    }

    public void HideIndicator ()
    {
        // Returns early when the object is already inactive, so the flag is only cleared on an
        // active indicator.
        if (!gameObject.active)
        {
            return;
        }

        InitAnimation();

        gameObject.SetActive(false);
        zzzIsRunning = false;
    }
}
