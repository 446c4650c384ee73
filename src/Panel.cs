using UnityEngine;

/// <summary>
/// A GUI panel shown for one building or animal. It counts as hidden from the moment Hide is
/// called, while its hide animation may still keep it active, and releases what it showed.
/// </summary>
public class Panel : MonoBehaviour
{
    public Building Building { get; set; }
    public Animal Animal { get; set; }

    /// <summary>Names the animator states: prefix + "Show" and prefix + "Hide".</summary>
    protected string _animatorPrefix = "Panel";

    public bool IsHidden { get; private set; } = true;
    public bool IsHiding { get; private set; }

    protected virtual string Placement { get { return "rewardedVideo"; } }

    void OnEnable()
    {
        IsHidden = false;
        IsHiding = false;
        var animator = GetComponent<Animator>();
        if (animator) animator.Play(_animatorPrefix + "Show");
    }

    void OnDisable()
    {
        IsHidden = true;
        IsHiding = false;
    }

    public virtual void Init(Building building)
    {
        Building = building;
        Animal = null;
    }

    /// <summary>
    /// The hide animation is not played out here, so the panel goes inactive at once.
    /// </summary>
    public virtual void Hide(bool skipCameraRestoringPositions = false)
    {
        if (IsHidden) return;

        IsHidden = true;
        IsHiding = true;
        Building = null;
        Animal = null;
        var animator = GetComponent<Animator>();
        if (animator) animator.Play(_animatorPrefix + "Hide");
        gameObject.SetActive(false);
    }

    /// <summary>A visible panel already showing this building does not need a redraw.</summary>
    public bool NeedsRedraw(Building building)
    {
        return IsHidden || Building != building;
    }

    public bool NeedsRedraw(Animal animal)
    {
        return IsHidden || Animal != animal;
    }
}
