/*
 * Provides a publish/subscribe hub for the scene, keyed by event name, where each name holds one
 * UnityEvent of parameterless listeners. The instance getter finds the EventManager in the scene
 * once, caches it and creates its dictionary, and each static method goes through it. TriggerEvent
 * does nothing for a name that has no listeners yet.
 */
using System.Collections.Generic;
using UnityEngine.Events;

public class EventManager : UnityEngine.MonoBehaviour {
    public static EventManager instance {
        get {
            // When no manager is found, the getter logs an error and returns null, and the next
            // access searches again.
            if (!eventManager) {
                eventManager = FindObjectOfType (typeof(EventManager)) as EventManager;

                if (!eventManager) {
                    UnityEngine.Debug.LogError ("There needs to be one active EventManger script on a GameObject in your scene.");
                } else {
                    eventManager.Init (); 
                }
            }

            return eventManager;
        }
    }

    // Event names here
    public const string EVENT_ITEM_COUNT_CHANGED = "EventManager.ItemCountChanged";
    public const string EVENT_ITEM_COUNT_DECREASED = "EventManager.ItemCountDecreased";
    public const string EVENT_ORDERS_UPDATED = "EventManager.OrdersUpdated";
    public const string EVENT_ADVICE_CLOSED = "EventManager.AdviceClosed";

    Dictionary<string, UnityEvent> eventDictionary;

    static private EventManager eventManager;

    void Init () {
        if (eventDictionary == null) {
            eventDictionary = new Dictionary<string, UnityEvent>();
        }
    }

    static public void StartListening (string eventName, UnityAction listener) {
        UnityEvent thisEvent = null;
        // The first listener for a name creates its UnityEvent, and later listeners are appended
        // to the same event.
        if (instance.eventDictionary.TryGetValue (eventName, out thisEvent)) {
            thisEvent.AddListener (listener);
        } else {
            thisEvent = new UnityEvent ();
            thisEvent.AddListener (listener);
            instance.eventDictionary.Add (eventName, thisEvent);
        }
    }

    static public void StopListening (string eventName, UnityAction listener) {
        // Checking the static field rather than instance means that unsubscribing never starts a
        // scene search or logs an error when no manager was ever found.
        if (eventManager == null) return;
        UnityEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue (eventName, out thisEvent)) {
            thisEvent.RemoveListener (listener);
        }
    }

    static public void TriggerEvent (string eventName) {
        UnityEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue (eventName, out thisEvent)) {
            thisEvent.Invoke ();
        }
    }
}
