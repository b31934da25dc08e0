/*
 * A background thread reads standard input into a blocking collection, while the main thread polls
 * it with a one-frame timeout and runs an engine frame whenever no line is waiting. Each line is
 * echoed, dispatched by Act to a verb handler, and followed by a settle period of frames and a
 * dump of the visible hierarchy. Verb handlers find objects by name among active objects only,
 * then drive them through the UI event interfaces, control properties, or reflected methods. A
 * failing action prints its message after "! " and the loop goes on. At end of input or on a quit
 * request the root objects are destroyed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Bang.Client.Utils;
using Bang.Common.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Bang.Examples.ClientHost
{
    /// <summary>
    /// Does the engine's part for the client's scripts: builds the MainMenu scene, runs the frames,
    /// and takes a player's actions from standard input, one a line, printing what the screen
    /// shows after each. Started with --server it serves until it is stopped, reading no input.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Both the idle poll timeout and the sleep between frames in RunFor, so at most about one
        /// frame per 10 ms.
        /// </summary>
        private static readonly TimeSpan s_frameTime = TimeSpan.FromMilliseconds(10);
        /// <summary>
        /// Frames run after each action before the screen is printed, so effects that take a few
        /// frames show up; with 10 ms sleeps this is at most about 30 frames.
        /// </summary>
        private static readonly TimeSpan s_settleTime = TimeSpan.FromMilliseconds(300);

        public static int Main(string[] args)
        {
            // Number parsing in actions (float.Parse for sliders, double.Parse for wait, Convert
            // in Call) and number printing in Screen then do not depend on the host's locale.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // Every scene load goes through SceneBuilder.Build, which creates the named scene's
            // objects.
            SceneManager.SceneBuilder = SceneBuilder.Build;
            SceneManager.LoadScene(ScenesNames.MainMenu);
            // This frame runs in both modes, before any input is read or the server loop starts.
            Engine.Frame();

            // Filled by the reader thread; CompleteAdding at end of input is what lets the main
            // loop end.
            var lines = new BlockingCollection<string>();
            // In server mode no reader is started, so the collection never completes, TryTake
            // always times out, and the loop only runs frames until a quit is requested.
            if (!ConfigCommandLineArguments.Singleton.StartServer)
            {
                var reader = new Thread(() =>
                {
                    string line;
                    while ((line = Console.In.ReadLine()) != null)
                        lines.Add(line);
                    lines.CompleteAdding();
                });
                // A background thread does not keep the process alive while blocked in ReadLine
                // after Main returns.
                reader.IsBackground = true;
                reader.Start();
                // The first screen is printed only after the scene has had time to settle, as
                // after each action.
                RunFor(s_settleTime);
                Console.Out.Write(Screen());
            }

            while (!Engine.QuitRequested)
            {
                // Waits at most one frame time for a line; on timeout it runs a frame instead.
                if (!lines.TryTake(out string line, s_frameTime))
                {
                    // Checked only after TryTake fails, so lines still queued when input closes
                    // are all processed before the loop ends.
                    if (lines.IsAddingCompleted)
                        break;
                    Engine.Frame();
                    continue;
                }
                // Blank lines are neither echoed nor followed by a screen.
                if (string.IsNullOrWhiteSpace(line))
                    continue;
                Console.Out.WriteLine("> " + line);
                try
                {
                    Act(line.Trim());
                }
                catch (Exception e)
                {
                    // Handlers reached by reflection (Call, OnClick) wrap their exceptions in
                    // TargetInvocationException, so the inner exception is unwrapped to show the
                    // handler's own message.
                    Console.Out.WriteLine("! " + (e is TargetInvocationException t ? t.InnerException : e).Message);
                }
                // The screen is printed even after a failed action.
                RunFor(s_settleTime);
                Console.Out.Write(Screen());
            }

            // A snapshot is taken because destroying roots can change the engine's root list while
            // it is being iterated.
            foreach (var root in Engine.RootObjects.ToList())
                UnityEngine.Object.Destroy(root);
            return 0;
        }

        private static void RunFor(TimeSpan time)
        {
            var end = DateTime.UtcNow + time;
            // Stops early on a quit request so a long wait does not keep a quitting program
            // running.
            while (DateTime.UtcNow < end && !Engine.QuitRequested)
            {
                Engine.Frame();
                Thread.Sleep(s_frameTime);
            }
        }

        /// <summary>
        /// One action: click NAME, doubleclick NAME, hover NAME, leave NAME, type NAME TEXT,
        /// set NAME VALUE, drag NAME TARGET, call TYPE.METHOD [ARGS], key KEY, wait SECONDS, show.
        /// NAME is an active object's name, NAME#N the N-th of that name.
        /// </summary>
        private static void Act(string line)
        {
            // Example: "type nicknameInputField hello world" gives verb "type", rest
            // "nicknameInputField hello world", parts[0] "nicknameInputField" and argument "hello
            // world"; click, hover and leave use the whole rest as the name.
            string[] words = line.Split(' ', 2);
            string rest = words.Length > 1 ? words[1] : "";
            string[] parts = rest.Split(' ', 2);
            string argument = parts.Length > 1 ? parts[1] : "";
            switch (words[0])
            {
                case "click":
                    Click(Find(rest), 1);
                    break;
                case "doubleclick":
                    // A double click is sent as a single click followed by one with clickCount 2;
                    // the object is looked up again because the first click may change what is
                    // active.
                    Click(Find(rest), 1);
                    Click(Find(rest), 2);
                    break;
                case "hover":
                    foreach (var handler in Find(rest).GetComponents<IPointerEnterHandler>())
                        handler.OnPointerEnter(new PointerEventData());
                    break;
                case "leave":
                    foreach (var handler in Find(rest).GetComponents<IPointerExitHandler>())
                        handler.OnPointerExit(new PointerEventData());
                    break;
                case "type":
                    Find(parts[0]).GetComponent<TMP_InputField>().Type(argument);
                    break;
                case "set":
                    Set(Find(parts[0]), argument);
                    break;
                case "drag":
                    Drag(Find(parts[0]), argument);
                    break;
                case "call":
                    Call(parts[0], argument);
                    break;
                case "key":
                    // An unknown key name makes Enum.Parse throw, which Main prints as an error.
                    Input.PressKey(Enum.Parse<KeyCode>(rest));
                    break;
                case "wait":
                    // Fractional seconds are allowed, e.g. "wait 0.5" runs frames for half a
                    // second.
                    RunFor(TimeSpan.FromSeconds(double.Parse(rest)));
                    break;
                // Nothing to do: the screen is printed after every action anyway.
                case "show":
                    break;
                default:
                    throw new ArgumentException($"unknown action '{words[0]}'");
            }
        }

        private static void Click(GameObject target, int clickCount)
        {
            // A single click on a Button fires onClick only when interactable, so a disabled
            // button does nothing, and returns before pointer handlers; a double click on a button
            // falls through to them.
            var button = target.GetComponent<Button>();
            if (button != null && clickCount == 1)
            {
                if (button.interactable)
                    button.onClick.Invoke();
                return;
            }
            foreach (var handler in target.GetComponents<IPointerClickHandler>())
                handler.OnPointerClick(new PointerEventData { clickCount = clickCount });
            // For single clicks, a public parameterless OnClick on any script of the target is
            // also called, the same method Describe uses to mark an object clickable.
            if (clickCount == 1)
                foreach (var behaviour in target.GetComponents<MonoBehaviour>())
                    behaviour.GetType().GetMethod("OnClick", Type.EmptyTypes)?.Invoke(behaviour, null);
        }

        /// <summary>
        /// The target is looked up once the drag has begun, as a drop area may show only then.
        /// </summary>
        private static void Drag(GameObject dragged, string target)
        {
            // pointerDrag tells the drop handlers which object is being dropped.
            var eventData = new PointerEventData { pointerDrag = dragged };
            foreach (var handler in dragged.GetComponents<IBeginDragHandler>())
                handler.OnBeginDrag(eventData);
            foreach (var handler in Find(target).GetComponents<IDropHandler>())
                handler.OnDrop(eventData);
            foreach (var handler in dragged.GetComponents<IEndDragHandler>())
                handler.OnEndDrag(eventData);
        }

        private static void Set(GameObject target, string value)
        {
            // The first matching control wins: slider, then toggle, then dropdown; e.g. "set
            // volumeSlider 0.5" sets the slider to 0.5.
            if (target.GetComponent<Slider>() is { } slider)
                slider.value = float.Parse(value);
            else if (target.GetComponent<Toggle>() is { } toggle)
                toggle.isOn = bool.Parse(value);
            else if (target.GetComponent<TMP_Dropdown>() is { } dropdown)
                dropdown.value = int.Parse(value);
            else
                throw new ArgumentException($"{target.name} holds no value to set");
        }

        /// <summary>
        /// Calls a handler on the first active component of the type, with its arguments
        /// converted to the handler's parameters; a GameObject argument is an object's name.
        /// </summary>
        private static void Call(string target, string arguments)
        {
            // "GameFieldScreen.OnSomething" splits into the component's simple type name and the
            // method name.
            string[] names = target.Split('.');
            // The first match in the depth-first order of Active, so among several instances the
            // one nearest the start of the hierarchy is used.
            var component = Active().SelectMany(o => o.GetComponents<MonoBehaviour>()).FirstOrDefault(c => c.GetType().Name == names[0])
                ?? throw new ArgumentException($"no active {names[0]}");
            var method = component.GetType().GetMethod(names[1], BindingFlags.Instance | BindingFlags.Public)
                ?? throw new ArgumentException($"{names[0]} has no handler {names[1]}");
            var parameters = method.GetParameters();
            // A one-parameter handler gets the whole argument string, spaces included; otherwise
            // the arguments are split on spaces, e.g. "3 okButton" gives "3" and "okButton".
            string[] values = parameters.Length == 1 ? new[] { arguments } : arguments.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // GameObject parameters are resolved with Find; others are converted, e.g. "3" to an
            // int or "true" to a bool.
            method.Invoke(component, parameters.Select((p, i) => p.ParameterType == typeof(GameObject)
                ? Find(values[i])
                : Convert.ChangeType(values[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
        }

        private static IEnumerable<GameObject> Active()
        {
            // Depth-first, parent before children; an inactive object hides its whole subtree.
            IEnumerable<GameObject> Walk(GameObject o) =>
                o.activeInHierarchy ? new[] { o }.Concat(Enumerable.Range(0, o.transform.childCount).SelectMany(i => Walk(o.transform.GetChild(i).gameObject))) : Enumerable.Empty<GameObject>();
            // Roots are copied to a list, but the walk itself is lazy and runs when the result is
            // enumerated.
            return Engine.RootObjects.ToList().SelectMany(Walk);
        }

        /// <summary>
        /// NAME, NAME#N for the N-th of that name, or PARENT/NAME for one inside another object.
        /// </summary>
        private static GameObject Find(string name)
        {
            // Example: "panel/okButton#2" matches the second active okButton that has an ancestor
            // named panel; the ancestor can be any level up, not only the direct parent.
            string[] path = name.Split('/');
            string[] parts = path[^1].Split('#');
            // N counts from 1, so NAME#1 is the same as NAME.
            int index = parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0;
            bool Inside(GameObject o) => path.Length == 1 || (o.transform.parent != null && (o.transform.parent.gameObject.name == path[0] || Inside(o.transform.parent.gameObject)));
            return Active().Where(o => o.name == parts[0] && Inside(o)).Skip(index).FirstOrDefault()
                ?? throw new ArgumentException($"no active object '{name}'");
        }

        /// <summary>
        /// The active objects, indented by depth, with their texts and control values; a blank
        /// line ends the screen.
        /// </summary>
        private static string Screen()
        {
            // The volume shown is the mixer parameter named by the volume preferences key, read
            // from the one mixer that SceneBuilder gives every AudioMixer field.
            SceneBuilder.MainAudioMixer.GetFloat(PlayerPrefsKeys.Volume, out float volume);
            var text = new StringBuilder($"[{SceneManager.ActiveScene}] locale {LocalizationSettings.SelectedLocale}, volume {volume} dB, full screen {UnityEngine.Screen.fullScreen}\n");
            void Print(GameObject o, int depth)
            {
                if (!o.activeInHierarchy)
                    return;
                // Two spaces of indent per level of depth.
                text.Append(' ', depth * 2).Append(o.name).Append(Describe(o)).Append('\n');
                for (int i = 0; i < o.transform.childCount; i++)
                    Print(o.transform.GetChild(i).gameObject, depth + 1);
            }
            foreach (var root in Engine.RootObjects.ToList())
                Print(root, 0);
            return text.Append('\n').ToString();
        }

        private static string Describe(GameObject o)
        {
            var details = new List<string>();
            // An input field shows its text as input "…", and other text components show their
            // text in quotes.
            if (o.GetComponent<TMP_InputField>() is { } input)
                details.Add($"input \"{input.text}\"");
            else if (o.GetComponent<TMP_Text>() is { } label)
                details.Add($"\"{label.text}\"");
            // A button is marked disabled when not interactable; otherwise an object is
            // "clickable" when Click would reach one of its pointer-click handlers or OnClick
            // methods.
            if (o.GetComponent<Button>() is { } button)
                details.Add(button.interactable ? "button" : "button, disabled");
            else if (o.GetComponents<MonoBehaviour>().Any(b => b is IPointerClickHandler || b.GetType().GetMethod("OnClick", Type.EmptyTypes) != null))
                details.Add("clickable");
            if (o.GetComponent<Toggle>() is { } toggle)
                details.Add($"toggle {(toggle.isOn ? "on" : "off")}");
            if (o.GetComponent<Slider>() is { } slider)
                details.Add($"slider {slider.value}");
            if (o.GetComponent<TMP_Dropdown>() is { } dropdown)
                details.Add($"dropdown {dropdown.value}: {string.Join(", ", dropdown.options)}");
            // An image is listed only when it has a sprite or a tint with green unlike red, and
            // the tint is reduced to green or red, e.g. colour (1, 0, 0) gives "image red"; a
            // plain white image without a sprite is left out.
            if (o.GetComponent<Image>() is { } image && (image.sprite != null || image.color.g != image.color.r))
                details.Add("image" + (image.sprite == null ? "" : " " + image.sprite.name) + (image.color.g > image.color.r ? " green" : image.color.g < image.color.r ? " red" : ""));
            // The property pattern also excludes objects without an AudioSource, and only a
            // playing clip is named.
            if (o.GetComponent<AudioSource>() is { isPlaying: true } audioSource)
                details.Add($"playing {audioSource.clip.name}");
            if (o.GetComponent<Outline>() is { enabled: true })
                details.Add("outlined");
            // No details give an empty string; otherwise they are joined as " [a; b]".
            return details.Count == 0 ? "" : " [" + string.Join("; ", details) + "]";
        }
    }
}
