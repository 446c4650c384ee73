// Stand-in for the Unity player (the host program; the engine is not here): loads the first scene, runs frames on the
// virtual clock until the farm is ready (Scenes.FarmReady) or a window waits for a tap, and prints the screen, then plays
// commands read from standard input, one a line; after each it prints what changed on screen.
//   wait S | frames N            run frames for S seconds of virtual time / N frames
//   tap POINT                    a touch pressed and released over POINT, one frame each, through Input and the EventSystem
//                                (which reports the object under the pointer), so the game's input module decides what a
//                                button or toggle gets, and the game's map handling what a building, an animal or the
//                                ground gets. POINT = names from a root object down, e.g. GUI/DailyBonusWindow/takeButton,
//                                or a map cell x,y (nothing under the pointer but the ground)
//   drag FROM VIA... TO          a touch pressed on FROM, moved over each VIA and to TO (points as in tap) and released
//                                there, one frame each
//   type PATH TEXT               a tap on the input field at PATH, then, if it took the focus, TEXT as its text (the
//                                device's keyboard)
//   key NAME                     a key pressed for one frame (Input.GetKeyDown), e.g. key Escape
//   network off|on               Application.internetReachability
//   screen                       lists the active objects under the GUI roots (with MainGUI or any Text), the texts and
//                                what can be pressed or dragged
//   log on|off                   Debug.Log lines on standard error
//   pause | resume | quit        OnApplicationFocus(false) then OnApplicationPause(true) / OnApplicationPause(false) then
//                                OnApplicationFocus(true), as Android sends them / OnApplicationQuit and exit; end of input quits too
// tap, drag, type and key run one frame afterwards, so deferred work (Destroy, scene load, Start) is seen.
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
            GameServer.Server.Stop();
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
                    var point = Point(rest);
                    Tap(point.over, point.at);
                    break;
                case "drag":
                    var points = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Point).ToArray();
                    Drag(points[0].over, points.Skip(1).ToArray());
                    break;
                case "type":
                    var field = rest.Split(' ', 2);
                    Type(FindObject(field[0]), field.Length > 1 ? field[1] : "");
                    break;
                case "key":
                    Key(Enum.Parse<KeyCode>(rest, true));
                    break;
                case "network":
                    Network(rest != "off");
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

        // A point of a tap or drag: a map cell x,y (the ground's point, no object under it), or the object at a path and its position.
        static (GameObject over, Vector3 at) Point(string point)
        {
            var cell = point.Split(',');
            if (cell.Length == 2 && int.TryParse(cell[0], out int x) && int.TryParse(cell[1], out int y)) return (null, Scenes.CellPosition(x, y));
            var target = FindObject(point);
            return (target, target.transform.position);
        }

        // A key pressed for one frame, then a frame to settle.
        public static void Key(KeyCode key)
        {
            Input.keysDown.Add(key);
            PlayerLoop.RunFrame();
            Input.keysDown.Clear();
            PlayerLoop.RunFrame();
        }

        // The device's network switched on or off.
        public static void Network(bool on)
        {
            Application.internetReachability = on ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        }

        // A one-finger tap on the object: pressed and released over it at its position, then a frame to settle.
        public static void Tap(GameObject target)
        {
            Tap(target, target.transform.position);
        }

        public static void Tap(GameObject target, Vector3 at)
        {
            if (target != null && !target.activeInHierarchy) throw new InvalidOperationException(target.name + " is not active");
            var button = target == null ? null : target.components.OfType<Selectable>().FirstOrDefault();
            if (button != null && !button.interactable) Console.WriteLine("(" + target.name + " is not interactable)");
            Touch(TouchPhase.Began, at, target);
            Touch(TouchPhase.Ended, at, target);
            PlayerLoop.RunFrame();
        }

        // The device's keyboard: it opens when a tap gives the input field the focus, and sets its text.
        public static void Type(GameObject target, string text)
        {
            var field = target.components.OfType<InputField>().FirstOrDefault();
            if (field == null) throw new InvalidOperationException(target.name + " is no input field");
            Tap(target);
            if (EventSystems.EventSystem.current == null || EventSystems.EventSystem.current.currentSelectedGameObject != target)
                throw new InvalidOperationException(target.name + " did not take the focus");
            field.text = text;
            PlayerLoop.RunFrame();
        }

        // A one-finger drag: pressed on from, moved over each object at its point (none for a bare map cell), one frame
        // each, released at the last, then a frame to settle.
        public static void Drag(GameObject from, params (GameObject over, Vector3 at)[] points)
        {
            if (!from.activeInHierarchy) throw new InvalidOperationException(from.name + " is not active");
            Vector2 start = from.transform.position;
            // A point on the start is nudged aside, so the finger is seen to move.
            var moves = points.Select(p => (p.over, at: start == (Vector2)p.at ? p.at + new Vector3(1, 0, 0) : p.at)).ToArray();
            Touch(TouchPhase.Began, start, from);
            foreach (var move in moves)
                Touch(TouchPhase.Moved, move.at, move.over);
            Touch(TouchPhase.Ended, moves[moves.Length - 1].at, moves[moves.Length - 1].over);
            PlayerLoop.RunFrame();
        }

        public static void Drag(GameObject from, params GameObject[] over)
        {
            Drag(from, over.Select(o => (o, o.transform.position)).ToArray());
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
        // or [Toggle off] on toggles, [Input] on input fields (with their text) and [Drag] on what can be dragged.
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
            var field = t.gameObject.components.OfType<InputField>().FirstOrDefault();
            string mark = t.gameObject.components.OfType<Button>().Any() ? " [Button]"
                : toggle != null ? (toggle.isOn ? " [Toggle on]" : " [Toggle off]")
                : field != null ? " [Input]"
                : t.gameObject.components.OfType<EventSystems.IDragHandler>().Any() ? " [Drag]" : "";
            string shown = text != null ? text.text : field != null ? field.text : null;
            lines.Add(path + mark + (shown != null ? " \"" + shown.Replace("\n", "\\n") + "\"" : ""));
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
