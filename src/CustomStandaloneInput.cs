/*
 * Filters pointer input while the tutorial blocks something. If a touch or the left mouse button
 * points at an object the tutorial does not allow, the selection is cleared and event processing
 * for that frame is skipped.
 */
using VELMENEX.core;
using UnityEngine.EventSystems;

public class CustomStandaloneInput : StandaloneInputModule
{
    public override void Process ()
    {
        if (GameManager.instance.TutorialEngine.IsSomethingBlocked())
        {
            if (input.touchCount > 0)
            {
                for (var i = 0; i < input.touchCount; i++)
                {
                    var touch = input.GetTouch(i);
                    bool pressed;
                    bool released;
                    // Indirect touches skip the check; a single disallowed touch is enough to drop
                    // the whole frame.
                    if (touch.type != UnityEngine.TouchType.Indirect && 
                        !GameManager.instance.TutorialEngine.CanClick(
                            GetTouchPointerEventData (touch, out pressed, out released).pointerCurrentRaycast.gameObject))
                    {
                        ClearSelection ();
                        return;
                    }
                }
            }
            else if (!GameManager.instance.TutorialEngine.CanClick(GetMousePointerEventData(0).GetButtonState(PointerEventData.InputButton.Left).eventData.buttonData.pointerCurrentRaycast.gameObject))
            {
                ClearSelection ();
                return;
            }
        }
    
        base.Process ();
    }
}
