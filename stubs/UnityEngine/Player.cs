// Stand-in for the Unity player (the host program; the engine is not here): loads the first scene, runs frames on the
// virtual clock until the farm is ready (Scenes.FarmReady) or a window waits for a tap, and prints the screen, then plays
// commands read from standard input, one a line; after each it prints what changed on screen.
//   wait S | frames N            run frames for S seconds of virtual time / N frames
//   tap PATH                     PATH = names from a root object down, e.g. GUI/DailyBonusWindow/takeButton. Its pointer-down
//                                handlers get the press, then a Toggle flips or a Button is pressed (onClick); otherwise the first public
//                                ProcessTouch() or OnClick() whose parameters are all optional is called, as the game's
//                                touch handling does for a building or animal
//   drag FROM TO                 a touch pressed on the object at FROM, moved to TO (an object path, or a map cell x,y) and
//                                released there, one frame each, through Input and the EventSystem (which reports the
//                                object under the pointer: FROM, then TO)
//   key NAME                     a key pressed for one frame (Input.GetKeyDown), e.g. key Escape
//   network off|on               Application.internetReachability
//   screen                       lists the active objects under the GUI roots (with MainGUI or any Text), the texts and
//                                what can be pressed or dragged
//   log on|off                   Debug.Log lines on standard error
//   pause | resume | quit        OnApplicationFocus(false) then OnApplicationPause(true) / OnApplicationPause(false) then
//                                OnApplicationFocus(true), as Android sends them / OnApplicationQuit and exit; end of input quits too
// tap, drag and key run one frame afterwards, so deferred work (Destroy, scene load, Start) is seen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Player
    {
        const int MaxStartFrames = 1000, SettleFrames = 5;

        public static int Main(string[] args)
        {
            GameServer.Server.Install();
            SceneManager.SceneBuilder = Scenes.Build;
            SceneManager.LoadScene("ResourceFetcher");
            // A window shown before the farm (the terms of use) waits for the player's tap.
            for (int i = 0; i < MaxStartFrames && !Scenes.FarmReady && !Object.FindObjectOfType<Window>(); i++) PlayerLoop.RunFrame();
            for (int i = 0; i < SettleFrames; i++) PlayerLoop.RunFrame();
            var shown = Listing();
            shown.ForEach(Console.WriteLine);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0) continue;
                try
                {
                    if (!Execute(line.Trim())) continue;
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + (e.InnerException ?? e).Message);
                }
                var now = Listing();
                PrintChanges(shown, now);
                shown = now;
                if (Application.QuitRequested) break;
            }
            PlayerLoop.Broadcast("OnApplicationQuit");
            return 0;
        }

        // Runs one command; false for screen, which prints the whole listing instead of the changes.
        static bool Execute(string line)
        {
            var words = line.Split(' ', 2);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "wait":
                    PlayerLoop.Advance(float.Parse(rest, CultureInfo.InvariantCulture));
                    break;
                case "frames":
                    for (int i = int.Parse(rest); i > 0; i--) PlayerLoop.RunFrame();
                    break;
                case "tap":
                    Tap(FindObject(rest));
                    PlayerLoop.RunFrame();
                    break;
                case "drag":
                    var ends = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    var cell = ends[1].Split(',');
                    if (cell.Length == 2) Drag(FindObject(ends[0]), null, Scenes.CellPosition(int.Parse(cell[0]), int.Parse(cell[1])));
                    else Drag(FindObject(ends[0]), FindObject(ends[1]), FindObject(ends[1]).transform.position);
                    break;
                case "key":
                    Input.keysDown.Add(Enum.Parse<KeyCode>(rest, true));
                    PlayerLoop.RunFrame();
                    Input.keysDown.Clear();
                    PlayerLoop.RunFrame();
                    break;
                case "network":
                    Application.internetReachability = rest == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                    break;
                case "screen":
                    Listing().ForEach(Console.WriteLine);
                    return false;
                case "log":
                    Debug.Enabled = rest == "on";
                    break;
                case "pause":
                    PlayerLoop.Broadcast("OnApplicationFocus", false);
                    PlayerLoop.Broadcast("OnApplicationPause", true);
                    break;
                case "resume":
                    PlayerLoop.Broadcast("OnApplicationPause", false);
                    PlayerLoop.Broadcast("OnApplicationFocus", true);
                    break;
                default:
                    throw new ArgumentException("unknown command: " + line);
            }
            return true;
        }

        // An object by its path of names from a root object; active roots first.
        static GameObject FindObject(string path)
        {
            var names = path.Split('/', 2);
            var found = GameObject.sceneObjects.Where(g => g.transform.parent is null && g.name == names[0])
                .OrderBy(g => !g.activeInHierarchy)
                .Select(g => names.Length == 1 ? g.transform : g.transform.Find(names[1], false))
                .FirstOrDefault(t => t != null);
            if (found == null) throw new ArgumentException("no object " + path);
            return found.gameObject;
        }

        static void Tap(GameObject target)
        {
            if (!target.activeInHierarchy) throw new InvalidOperationException(target.name + " is not active");
            // A press reaches the object's pointer-down handlers first, then its Button.
            bool pointed = EventSystems.ExecuteEvents.Execute<EventSystems.IPointerDownHandler>(target,
                handler => handler.OnPointerDown(new EventSystems.PointerEventData(null)));
            var button = target.components.OfType<Button>().FirstOrDefault();
            var toggle = target.components.OfType<Toggle>().FirstOrDefault();
            if (toggle != null)
            {
                toggle.OnPointerClick(new EventSystems.PointerEventData(null));
                return;
            }
            if (pointed && button == null) return;
            if (button != null)
            {
                if (!button.interactable) Console.WriteLine("(" + target.name + " is not interactable)");
                button.Press();
                return;
            }
            var handler = new[] { "ProcessTouch", "OnClick" }
                .SelectMany(name => target.GetComponents<Component>().SelectMany(c => c.GetType().GetMethods()
                    .Where(m => m.Name == name && m.GetParameters().All(p => p.IsOptional)).Select(m => (c, m))))
                .FirstOrDefault();
            if (handler.m == null) throw new InvalidOperationException(target.name + " has no Button, ProcessTouch() or OnClick()");
            handler.m.Invoke(handler.c, handler.m.GetParameters().Select(p => Type.Missing).ToArray());
        }

        // A one-finger drag: pressed on from, moved to the end point over the object to (none for a bare map cell),
        // released there, then a frame to settle.
        public static void Drag(GameObject from, GameObject to, Vector3 end)
        {
            if (!from.activeInHierarchy) throw new InvalidOperationException(from.name + " is not active");
            Vector2 start = from.transform.position;
            if (start == (Vector2)end) end += new Vector3(1, 0, 0);
            Touch(TouchPhase.Began, start, from);
            Touch(TouchPhase.Moved, end, to);
            Touch(TouchPhase.Ended, end, to);
            PlayerLoop.RunFrame();
        }

        // One frame with one finger at a screen point in that phase; the EventSystem reports over as under it.
        public static void Touch(TouchPhase phase, Vector2 position, GameObject over)
        {
            Input.touches.Add(new UnityEngine.Touch { fingerId = 0, phase = phase, position = position, type = TouchType.Direct });
            if (EventSystems.EventSystem.current != null) EventSystems.EventSystem.current.pointerTarget = over;
            try
            {
                PlayerLoop.RunFrame();
            }
            finally
            {
                Input.touches.Clear();
                if (EventSystems.EventSystem.current != null) EventSystems.EventSystem.current.pointerTarget = null;
            }
        }

        // One line per active object under the GUI roots: its path, its Text's content, and [Button] on buttons, [Toggle on]
        // or [Toggle off] on toggles and [Drag] on what can be dragged.
        static List<string> Listing()
        {
            var lines = new List<string>();
            foreach (var root in GameObject.sceneObjects.Where(g => g.transform.parent is null && g.activeInHierarchy
                && (g.components.Any(c => c.GetType().Name == "MainGUI") || g.GetComponentsInChildren<Text>().Any())).ToArray())
                AddLines(root.transform, root.name, lines);
            return lines;
        }

        static void AddLines(Transform t, string path, List<string> lines)
        {
            var text = t.gameObject.components.OfType<Text>().FirstOrDefault();
            var toggle = t.gameObject.components.OfType<Toggle>().FirstOrDefault();
            string mark = t.gameObject.components.OfType<Button>().Any() ? " [Button]"
                : toggle != null ? (toggle.isOn ? " [Toggle on]" : " [Toggle off]")
                : t.gameObject.components.OfType<EventSystems.IDragHandler>().Any() ? " [Drag]" : "";
            lines.Add(path + mark + (text != null ? " \"" + text.text.Replace("\n", "\\n") + "\"" : ""));
            foreach (Transform child in t)
                if (child.gameObject.activeSelf) AddLines(child, path + "/" + child.name, lines);
        }

        static void PrintChanges(List<string> before, List<string> after)
        {
            var gone = before.Except(after).Select(l => "- " + l);
            var added = after.Except(before).Select(l => "+ " + l);
            var changes = gone.Concat(added).ToList();
            if (changes.Count == 0) Console.WriteLine("(no change on screen)");
            changes.ForEach(Console.WriteLine);
        }
    }
}
