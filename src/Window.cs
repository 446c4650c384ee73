/*
 * Base class for popup windows. Init brings the background overlay and then the window to the
 * front, records the window as the GUI's current window while remembering any different window it
 * covers, and starts the opening phase. WindowOpened ends that phase and, CLOSE_DELAY seconds
 * later, allows closing. closeWindow hands current-window status back, plays WindowClose or
 * deactivates at once, then reruns the tutorial and the GUI indicators. DeactivateWindow hides the
 * object and reports the close to the GUI.
 */
using System.Collections;

using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.UI;


public class Window : MonoBehaviour
{
    /// <summary>
    /// False from Init until CLOSE_DELAY after WindowOpened. Until then emptySpaceTap and a
    /// closeWindow call without immediately do nothing.
    /// </summary>
    [HideInInspector] public bool CanBeClosed;
    [HideInInspector] public bool IsOpening;
    [HideInInspector] public bool IsClosing;

    /// <summary>
    /// Seconds between WindowOpened and CanBeClosed becoming true.
    /// </summary>
    public static float CLOSE_DELAY = 0.2f;

    public virtual string Placement { get { return "rewardedVideo"; } }

    public bool CloseByEmptySpaceTap = true;
    public bool HasClosingAnimation = true;

    GameObject _previousOverlayWindow;

    /// <summary>
    /// The event handler is attached only while the window is enabled. Both handlers skip this when
    /// no GameManager exists.
    /// </summary>
    void OnEnable()
    {
        if (GameManager.instance != null)
        {
            GameManager.instance.OnAppResurrectedEvent += OnResurrectApplication;
        }
    }

    void OnDisable()
    {
        if (GameManager.instance != null)
        {
            GameManager.instance.OnAppResurrectedEvent -= OnResurrectApplication;
        }
    }

    public virtual void Init(object payload, Action callback)
    {
        IsClosing = false;

        if (GameManager.instance != null && GameManager.instance.GUI != null)
        {
            GameManager.instance.GUI.HideAdvicePanel(false);

            // Calling Init on the window that is already current does not restart the opening
            // phase.
            if (GameManager.instance.GUI.CurrentVisibleWindow != gameObject)
            {
                IsOpening = true;
                CanBeClosed = false;
                // Without an Animator no open animation calls WindowOpened, so it follows a frame later.
                if (!GetComponent<Animator>()) StartCoroutine(OpenWithoutAnimation());
            }

            // Only a different window is remembered, and closeWindow makes it current again.
            if (GameManager.instance.GUI.CurrentVisibleWindow != null && GameManager.instance.GUI.CurrentVisibleWindow != gameObject)
            {
                _previousOverlayWindow = GameManager.instance.GUI.CurrentVisibleWindow;
            }

            GameManager.instance.GUI.backgroundOverlay.transform.SetAsLastSibling();
            transform.SetAsLastSibling();

            GameManager.instance.GUI.CurrentVisibleWindow = gameObject;

            if (GameManager.instance.GUI.TutorialPopup.activeSelf)
            {
                GameManager.instance.GUI.TutorialPopup.transform.SetAsLastSibling();
            }
        }
    }

    public virtual void closeWindow(bool immediately = false)
    {
        // Passing immediately bypasses the CanBeClosed lock.
        if (!immediately && !CanBeClosed)
        {
            return;
        }

        IsClosing = true;

        if (GameManager.instance != null && GameManager.instance.GUI != null)
        {
            if (_previousOverlayWindow != null)
            {
                GameManager.instance.GUI.CurrentVisibleWindow = _previousOverlayWindow;
            }
            else if (!GameManager.instance.GUI.AnyWindowIsVisibleExcept(this))
            {
                GameManager.instance.GUI.CurrentVisibleWindow = null;
            }
        }

        _previousOverlayWindow = null;

        var animator = GetComponent<Animator>();

        // Without an Animator, or with HasClosingAnimation off, DeactivateWindow runs at once.
        if (animator && HasClosingAnimation)
        {
            GetComponent<Animator>().Play("WindowClose");
        }
        else
        {
            DeactivateWindow();
        }

        if (GameManager.instance != null && GameManager.instance.TutorialEngine != null)
        {
            GameManager.instance.TutorialEngine.Process();
        }

        if (GameManager.instance != null && GameManager.instance.GUI != null)
        {
            GameManager.instance.GUI.UpdateIndicators();
        }
    }

    public virtual void emptySpaceTap()
    {
        if (!CanBeClosed)
        {
            return;
        }

        if (CloseByEmptySpaceTap)
        {
            closeWindow();
        }
    }

    public virtual void DeactivateWindow()
    {
        IsClosing = false;

        // Whatever window is current now is brought back above the others.
        if (GameManager.instance != null && GameManager.instance.GUI != null && GameManager.instance.GUI.CurrentVisibleWindow != null)
        {
            GameManager.instance.GUI.CurrentVisibleWindow.transform.SetAsLastSibling();
        }

        // When the window left in front is named Mine, the safe-area bottom panel is also pulled
        // above it.
        if (GameManager.instance != null && GameManager.instance.GUI != null && GameManager.instance.GUI.CurrentVisibleWindow != null && GameManager.instance.GUI.CurrentVisibleWindow.name == "Mine")
        {
            GameManager.instance.GUI.safeAreaBottomPanel.transform.SetAsLastSibling();
        }

        gameObject.SetActive(false);

        if (GameManager.instance != null && GameManager.instance.GUI != null)
        {
            GameManager.instance.GUI.OnWindowClose(gameObject.name);
        }
    }

    public virtual void WindowOpened()
    {
        IsOpening = false;
        StartCoroutine("setWindowClosingFlag");
    }

    IEnumerator OpenWithoutAnimation()
    {
        yield return null;
        WindowOpened();
    }

    IEnumerator setWindowClosingFlag()
    {
        yield return new WaitForSeconds(CLOSE_DELAY);
        CanBeClosed = true;
    }

    protected virtual void OnResurrectApplication()
    {
    }
}
