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

        // Activating first lets the Spine component initialise its skeleton and state (Awake).
        gameObject.SetActive(true);

        // Resetting the pose and tracks makes each showing start the loop from the beginning.
        animation.skeleton.SetToSetupPose();
        animation.state.ClearTracks();

        zzzIsRunning = true;
        animation.state.SetAnimation(0, "Zzz", true);
    }

    public void HideIndicator ()
    {
        // Returns early when the object itself is already inactive (its parent's state aside).
        if (!gameObject.activeSelf)
        {
            return;
        }

        InitAnimation();

        gameObject.SetActive(false);
        zzzIsRunning = false;
    }
}
