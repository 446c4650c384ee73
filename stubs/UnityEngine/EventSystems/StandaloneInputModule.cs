// Stand-in for Unity's UnityEngine.EventSystems.StandaloneInputModule (the engine is not here): each frame, every touch
// is pressed, moved and released on the object under it: a press deselects what is not under the pointer and sends
// pointer-down up the hierarchy, a release on the pressed object sends the click. A touch that moves from where it was
// pressed drags the drag handler found up from the pressed object (begin, drag on every move, end at the release), and
// a drag is no click. As on a phone, the mouse is not read.
namespace UnityEngine.EventSystems
{
    public class StandaloneInputModule : PointerInputModule
    {
        public override void Process()
        {
            for (var i = 0; i < input.touchCount; i++)
            {
                var touch = input.GetTouch(i);
                if (touch.type == TouchType.Indirect)
                {
                    continue;
                }
                bool pressed;
                bool released;
                var pointer = GetTouchPointerEventData(touch, out pressed, out released);
                ProcessTouchPress(pointer, pressed, released);
                if (released)
                {
                    m_PointerData.Remove(pointer.pointerId);
                }
                else
                {
                    HandlePointerExitAndEnter(pointer, pointer.pointerCurrentRaycast.gameObject);
                    ProcessDrag(pointer);
                }
            }
        }

        private void ProcessDrag(PointerEventData pointerEvent)
        {
            if (pointerEvent.pointerDrag == null)
            {
                return;
            }
            if (!pointerEvent.dragging && pointerEvent.position != pointerEvent.pressPosition)
            {
                ExecuteEvents.Execute<IBeginDragHandler>(pointerEvent.pointerDrag, h => h.OnBeginDrag(pointerEvent));
                pointerEvent.dragging = true;
                pointerEvent.eligibleForClick = false;
            }
            if (pointerEvent.dragging)
            {
                ExecuteEvents.Execute<IDragHandler>(pointerEvent.pointerDrag, h => h.OnDrag(pointerEvent));
            }
        }

        protected void ProcessTouchPress(PointerEventData pointerEvent, bool pressed, bool released)
        {
            var currentOverGo = pointerEvent.pointerCurrentRaycast.gameObject;
            if (pressed)
            {
                pointerEvent.eligibleForClick = true;
                pointerEvent.pressPosition = pointerEvent.position;
                if (ExecuteEvents.GetEventHandler<UnityEngine.UI.Selectable>(currentOverGo) != eventSystem.currentSelectedGameObject)
                {
                    eventSystem.SetSelectedGameObject(null);
                }
                HandlePointerExitAndEnter(pointerEvent, currentOverGo);
                var newPressed = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(currentOverGo, h => h.OnPointerDown(pointerEvent));
                if (newPressed == null)
                {
                    newPressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
                }
                pointerEvent.pointerPress = newPressed;
                pointerEvent.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(currentOverGo);
                pointerEvent.dragging = false;
            }
            if (released)
            {
                if (pointerEvent.pointerPress != null && pointerEvent.eligibleForClick &&
                    pointerEvent.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo))
                {
                    ExecuteEvents.Execute<IPointerClickHandler>(pointerEvent.pointerPress, h => h.OnPointerClick(pointerEvent));
                }
                if (pointerEvent.pointerDrag != null && pointerEvent.dragging)
                {
                    ExecuteEvents.Execute<IEndDragHandler>(pointerEvent.pointerDrag, h => h.OnEndDrag(pointerEvent));
                }
                pointerEvent.eligibleForClick = false;
                pointerEvent.pointerPress = null;
                pointerEvent.pointerDrag = null;
                pointerEvent.dragging = false;
                HandlePointerExitAndEnter(pointerEvent, null);
            }
        }
    }
}
