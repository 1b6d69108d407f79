// The host program that plays Unity's part: it loads a scene from its table, runs the frame loop
// and does what a player's finger would, from typed commands.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Hosting;
using UnityEngine.SceneManagement;

namespace UnityPlayer
{
    public static class Player
    {
        public const string Help = "commands: click <name|path>[#n, the n-th of that name], type <name|path> <text>, key <KeyCode>, wait <seconds>, show, quit, message <object> <method> [args] (a scenario's SendMessageByName through the scene's story engine), param <name> <value> (a scenario's parameter), command <id> [args] (a scenario's command, Arg1 on), end (the scenario reaches its end)";

        /// <summary>Loads the scene table and the game's scripts, then the first scene.</summary>
        public static void Start(string scene)
        {
            Assembly.Load("Assembly-CSharp");
            PlayerLoop.Reset();
            GameClockScheduler.Install();
            Prefabs.LoadTable(Path.Combine(AppContext.BaseDirectory, "scenes.json"));
            SceneManager.LoadNow(scene, LoadSceneMode.Single);
            PlayerLoop.Step();
        }

        /// <summary>Runs one typed command; returns what it printed.</summary>
        public static string Execute(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return string.Empty;
            var argument = parts.Length > 1 ? line.Trim().Substring(parts[0].Length).Trim() : string.Empty;
            switch (parts[0].ToLowerInvariant())
            {
                case "click":
                    return Click(argument);
                case "type":
                    return parts.Length < 3 ? "usage: type <name|path> <text>" : Type(parts[1], parts[2]);
                case "key":
                    if (!Enum.TryParse(argument, true, out KeyCode key)) return "no such key: " + argument;
                    Input.PressKey(key);
                    PlayerLoop.Step();
                    PlayerLoop.Step();
                    return string.Empty;
                case "wait":
                    if (!float.TryParse(argument, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var seconds))
                        return "usage: wait <seconds>";
                    PlayerLoop.Run(seconds);
                    return string.Empty;
                case "show":
                    return Show();
                case "message":
                    return Message(argument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                case "param":
                    if (parts.Length < 3) return "usage: param <name> <value>";
                    if (SceneEngine() == null) return "no story engine";
                    SceneEngine().Param.SetParameter(parts[1], parts[2]);
                    return string.Empty;
                case "command":
                    if (parts.Length < 2) return "usage: command <id> [args]";
                    if (SceneEngine() == null) return "no story engine";
                    SceneEngine().ExecuteCommand(parts[1], parts.Length > 2 ? parts[2].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : new string[0]);
                    PlayerLoop.Step();
                    return string.Empty;
                case "end":
                    if (SceneEngine() == null) return "no story engine";
                    SceneEngine().EndScenario();
                    PlayerLoop.Step();
                    return string.Empty;
                case "quit":
                    Application.Quit();
                    return string.Empty;
                default:
                    return Help;
            }
        }

        private static string Click(string target)
        {
            var go = PlayerLoop.FindGameObject(target);
            if (go == null) return "no active object: " + target;
            // Only components on the named object itself are found, with no raycast: the press
            // reaches it even when it is covered or its raycastTarget is off, and a handler on a
            // parent is not used, unlike Unity's event system, which raycasts and passes a press
            // up to the nearest parent that handles it.
            var handlers = go.GetComponents<IEventSystemHandler>();
            if (handlers.Length == 0) return "nothing to click on " + target;
            var data = new PointerEventData { pointerPress = go, position = (Vector2)go.transform.position, clickCount = 1 };
            Input.SetMouseButton(0, true); // the finger is down through the click
            try
            {
                // as the event system does, a handler's exception is logged and the others still run
                foreach (var h in handlers.OfType<IPointerEnterHandler>().ToList()) Handle(() => h.OnPointerEnter(data)); // a finger enters where it presses
                foreach (var h in handlers.OfType<IPointerDownHandler>().ToList()) Handle(() => h.OnPointerDown(data));
                foreach (var h in handlers.OfType<IPointerUpHandler>().ToList()) Handle(() => h.OnPointerUp(data));
                foreach (var h in handlers.OfType<IPointerClickHandler>().ToList()) Handle(() => h.OnPointerClick(data));
            }
            finally
            {
                Input.SetMouseButton(0, false);
            }
            PlayerLoop.Step();
            return string.Empty;
        }

        /// <summary>The active scene's story engine, else any.</summary>
        private static Utage.AdvEngine SceneEngine()
        {
            var engines = UnityEngine.Object.FindObjectsOfType<Utage.AdvEngine>();
            return engines.FirstOrDefault(e => e.gameObject.scene == SceneManager.GetActiveScene()) ?? engines.FirstOrDefault();
        }

        /// <summary>Sends a scenario's SendMessageByName (object, method, then Arg3 on) through the active scene's story engine.</summary>
        private static string Message(string[] cells)
        {
            if (cells.Length < 2) return "usage: message <object> <method> [args]";
            var engine = SceneEngine();
            if (engine == null) return "no story engine";
            if (PlayerLoop.FindGameObject(cells[0]) == null) return "no active object: " + cells[0];
            engine.ExecuteCommand("SendMessageByName", cells);
            PlayerLoop.Step();
            return string.Empty;
        }

        private static void Handle(Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static string Type(string target, string text)
        {
            var go = PlayerLoop.FindGameObject(target);
            if (go == null) return "no active object: " + target;
            foreach (var component in go.GetComponents<Component>())
            {
                var property = component.GetType().GetProperty("text");
                if (property == null || !property.CanWrite || property.PropertyType != typeof(string) || component.GetType().GetProperty("onEndEdit") == null) continue;
                // a player can't type into a field that is read-only or not interactable
                var readOnly = component.GetType().GetProperty("readOnly");
                if (component is UnityEngine.UI.Selectable selectable && !selectable.IsInteractable()
                    || readOnly != null && (bool)readOnly.GetValue(component))
                    return "not editable: " + target;
                property.SetValue(component, text);
                var endEdit = component.GetType().GetProperty("onEndEdit").GetValue(component);
                // The host invokes onEndEdit itself, right after setting the text, while in Unity
                // the input field raises it when editing ends, on submit or when the field loses
                // focus.
                endEdit.GetType().GetMethod("Invoke", new[] { typeof(string) })?.Invoke(endEdit, new object[] { text });
                PlayerLoop.Step();
                return string.Empty;
            }
            return "no input field on " + target;
        }

        /// <summary>The active objects of the loaded scenes, with their texts and buttons.</summary>
        public static string Show()
        {
            var output = new StringBuilder();
            output.AppendLine($"-- screen at {Time.time:F1} s, scene {SceneManager.GetActiveScene().name}");
            foreach (var root in PlayerLoop.LiveGameObjects().Where(g => g.transform.parent == null && g.activeInHierarchy))
                Describe(root, 0, output);
            return output.ToString().TrimEnd();
        }

        private static void Describe(GameObject go, int depth, StringBuilder output)
        {
            var notes = new StringBuilder();
            foreach (var component in go.GetComponents<Component>())
            {
                var type = component.GetType();
                if (component is UnityEngine.UI.Selectable selectable)
                    notes.Append($" [{type.Name}{(selectable.IsInteractable() ? string.Empty : ", not interactable")}]");
                if (component is UnityEngine.UI.Toggle toggle) notes.Append(toggle.isOn ? " (on)" : " (off)");
                var text = type.GetProperty("text", typeof(string));
                if (text != null && !(component is Transform)) notes.Append($" \"{text.GetValue(component)}\"");
            }
            output.AppendLine(new string(' ', depth * 2) + go.name + notes);
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) Describe(child.gameObject, depth + 1, output);
        }
    }
}
