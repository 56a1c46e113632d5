// The start: Unity, the host, can't run here, so this program does its part. It registers a builder for each scene the
// game loads (Scenes.cs), loads scene 0 as Unity would, runs the player loop, and reads typed commands on standard
// input as the stand-in for keyboard, pad and mouse. README.md lists the commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LorroRa.Host
{
    /// <summary>
    /// Static driver that stands in for the Unity host. Start builds the world, Command turns one
    /// typed line into input, runs frames and returns Screen's text, and Find and Screen both walk
    /// the same visible hierarchy from Drawn.
    /// </summary>
    public static class Game
    {
        /// <summary>
        /// Seconds of game time per frame: Run(0.5f) steps the loop about ten times, since t climbs
        /// by 0.05 until it reaches 0.5.
        /// </summary>
        public const float FrameTime = 0.05f;

        /// <summary>The sound effects played since the last command.</summary>
        private static readonly List<string> sounds = new List<string>();

        /// <summary>Registers the scenes and loads scene 0, as Unity does at launch.</summary>
        public static void Start()
        {
            // Engine and Wiring are cleared before scenes are registered, so a second Start begins
            // from an empty world and not on top of the last one's objects and builders.
            Engine.Reset();
            Wiring.Reset();
            sounds.Clear();
            // Every unmuted source that starts playing records its clip name, except the
            // SoundManager's music source, which Screen reports on its own "(music)" line; with no
            // SoundManager instance every unmuted source counts.
            AudioSource.Started = source =>
            {
                if (!source.mute && (SoundManager.Instance == null || source != SoundManager.Instance.musicSource))
                {
                    sounds.Add(source.clip.name);
                }
            };
            Scenes.Register();
            // Loading scene 0 and then running half a second lets the scene's scripts set
            // themselves up before the first screen is printed.
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            Run(0.5f);
        }

        /// <summary>Runs the player loop for this many seconds of game time.</summary>
        public static void Run(float seconds)
        {
            // Frames stop early once a quit is requested, so the time left in a wait is dropped.
            for (float t = 0f; t < seconds && !Engine.QuitRequested; t += FrameTime)
            {
                Engine.RunFrame(FrameTime);
            }
        }

        /// <summary>Carries out one typed command; returns what it prints.</summary>
        public static string Command(string line)
        {
            // At most two parts: the command word and the rest, so "type Name Jean Pierre" keeps
            // "Jean Pierre" whole in arg.
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return "";
            }
            string arg = words.Length > 1 ? words[1].Trim() : "";
            // Cleared before each command, so the "(sound)" lines Screen prints are only those
            // this command caused.
            sounds.Clear();
            switch (words[0].ToLowerInvariant())
            {
                case "key":
                    // KeyCode names match case-insensitively, so "key escape" presses Escape.
                    if (!Enum.TryParse(arg, true, out KeyCode key))
                    {
                        return "no key " + arg + "\n";
                    }
                    Input.PressKey(key);
                    break;
                case "button":
                    Input.PressButton(arg);
                    break;
                case "hold":
                    Input.Hold(arg);
                    break;
                case "release":
                    Input.Release(arg);
                    break;
                case "pad":
                    // Only "off" removes the pad; any other argument, "on" included, plugs in one
                    // controller.
                    Input.SetJoystickNames(arg == "off" ? new string[0] : new[] { "Xbox Controller" });
                    break;
                case "axis":
                    // The first word is the axis name and the last word is its value: "axis
                    // Horizontal -1" sets Horizontal to -1.
                    string[] axis = arg.Split(' ');
                    if (!float.TryParse(axis[axis.Length - 1], System.Globalization.CultureInfo.InvariantCulture, out float axisValue))
                    {
                        return "no axis value in " + arg + "\n";
                    }
                    Input.SetAxis(axis[0], axisValue);
                    break;
                case "click":
                case "rclick":
                    GameObject target = Find(arg);
                    if (target == null)
                    {
                        return "nothing to click named " + arg + "\n";
                    }
                    Selectable selectable = target.GetComponent<Selectable>();
                    // An object with no Selectable can still be clicked; only a Selectable that
                    // reports itself non-interactable refuses.
                    if (selectable != null && !selectable.IsInteractable())
                    {
                        return arg + " can't be clicked now\n";
                    }
                    PointerEventData click = new PointerEventData(EventSystem.current)
                    {
                        button = words[0].ToLowerInvariant() == "rclick" ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left
                    };
                    // a press and a release over the object come before its click
                    foreach (IPointerDownHandler handler in target.GetComponents<IPointerDownHandler>())
                    {
                        // Each handler runs inside Logged, so one handler that throws does not
                        // stop the handlers after it.
                        Logged(() => handler.OnPointerDown(click));
                    }
                    foreach (IPointerUpHandler handler in target.GetComponents<IPointerUpHandler>())
                    {
                        Logged(() => handler.OnPointerUp(click));
                    }
                    foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>())
                    {
                        Logged(() => handler.OnPointerClick(click));
                    }
                    // a clickable object of the world (the hero's figure on the map) gets OnMouseDown from a left click
                    foreach (MonoBehaviour behaviour in click.button == PointerEventData.InputButton.Left ? target.GetComponents<MonoBehaviour>() : new MonoBehaviour[0])
                    {
                        // OnMouseDown is looked up with no parameters, public or private, on each
                        // behaviour of the target, and only for left clicks.
                        System.Reflection.MethodInfo down = behaviour.GetType().GetMethod("OnMouseDown", System.Reflection.BindingFlags.Instance
                            | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                        if (down != null)
                        {
                            Logged(() => down.Invoke(behaviour, null));
                        }
                    }
                    break;
                case "type":
                    string[] parts = arg.Split(new[] { ' ' }, 2);
                    GameObject field = Find(parts[0]);
                    string value = parts.Length > 1 ? parts[1] : "";
                    // A slider is tried first, then a TMP field, then a legacy InputField; the
                    // object's first matching component decides.
                    if (field != null && field.GetComponent<Slider>() is Slider slider)
                    {
                        if (!float.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, out float sliderValue))
                        {
                            return "no number " + value + "\n";
                        }
                        Logged(() => slider.value = sliderValue);
                        break;
                    }
                    if (field != null && field.GetComponent<TMPro.TMP_InputField>() is TMPro.TMP_InputField area)
                    {
                        if (!area.IsInteractable())
                        {
                            return parts[0] + " can't be typed into now\n";
                        }
                        // The TMP field only gets its text, with no end-edit event, and runs
                        // outside Logged.
                        area.text = value;
                        break;
                    }
                    InputField input = field != null ? field.GetComponent<InputField>() : null;
                    if (input == null)
                    {
                        return "no input field named " + parts[0] + "\n";
                    }
                    Logged(() =>
                    {
                        input.text = value;
                        // onEndEdit is fired by hand after the text is set, so listeners that act
                        // on a finished entry see the new value.
                        input.onEndEdit.Invoke(input.text);
                    });
                    break;
                case "wait":
                    // With no argument the wait lasts one second; it returns the screen at once,
                    // without the extra half second other commands run.
                    float waitSeconds = 1f;
                    if (arg != "" && !float.TryParse(arg, System.Globalization.CultureInfo.InvariantCulture, out waitSeconds))
                    {
                        return "no time " + arg + "\n";
                    }
                    Run(waitSeconds);
                    return Screen();
                case "screen":
                    return Screen();
                case "hex":
                case "hover":
                    // CombatScene.Hex returns a message when nothing matches, and null when the
                    // command went through; the flag tells a hex click from a hover.
                    string miss = CombatScene.Hex(arg, words[0].ToLowerInvariant() == "hex");
                    if (miss != null)
                    {
                        return miss;
                    }
                    break;
                case "quit":
                    // Quit returns at once without running frames.
                    Application.Quit();
                    return "";
                // Any unknown word prints the command list; a blank line already returned ""
                // above.
                default:
                    return "commands: key K, button B, hold K|B, release K|B, pad on|off, axis NAME VALUE, click NAME, rclick NAME, type FIELD TEXT, hex X Y, hover X Y, wait [S], screen, quit\n";
            }
            // Half a second of frames lets the input's effects, such as transitions and sounds,
            // show up before the screen is read.
            Run(0.5f);
            return Screen();
        }

        /// <summary>An exception in a script called by an input is logged and the game goes on, as in Unity.</summary>
        private static void Logged(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                // Methods called through reflection wrap the script's exception in
                // TargetInvocationException; the inner one is logged so the real cause is
                // recorded.
                Exception cause = e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Engine.Exceptions.Add(cause);
                Debug.LogException(cause);
            }
        }

        /// <summary>The active object with this name (or whose button reads this text), the last one drawn on top.</summary>
        public static GameObject Find(string name)
        {
            // Drawn yields parents before children, so the last match in this list is the one
            // drawn on top.
            List<GameObject> all = Drawn().ToList();
            // a modal on top takes the clicks: its blocker covers what is under it
            ModalView modal = all.Select(go => go.GetComponent<ModalView>()).LastOrDefault(m => m != null);
            if (modal != null)
            {
                // Only objects inside the topmost ModalView stay clickable, just as its blocker
                // would stop pointer clicks on everything under it.
                all = all.Where(go => go.transform.IsChildOf(modal.transform)).ToList();
            }
            // The name is tried three ways, in order: a clickable object with that name, then any
            // object with that name, then a clickable object whose label reads it. "click acheter"
            // can find a button named "Buy" whose text is "Acheter".
            return all.LastOrDefault(go => string.Equals(go.name, name, StringComparison.OrdinalIgnoreCase) && go.GetComponent<IPointerClickHandler>() != null)
                ?? all.LastOrDefault(go => string.Equals(go.name, name, StringComparison.OrdinalIgnoreCase))
                ?? all.LastOrDefault(go => go.GetComponent<IPointerClickHandler>() != null && string.Equals(Label(go).Trim(), name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The active texts, buttons, toggles and fields, in drawing order.</summary>
        public static string Screen()
        {
            StringBuilder screen = new StringBuilder();
            GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            // The index in the text where the selected control's line starts; -1 while none has
            // been printed.
            int mark = -1;
            foreach (GameObject go in Drawn())
            {
                int start = screen.Length;
                Text text = go.GetComponent<Text>();
                // The checks run in order, so an object with a Toggle prints as a toggle even if
                // it also holds a Text or a Button.
                if (go.GetComponent<Toggle>() is Toggle toggle)
                {
                    screen.AppendLine("(" + (toggle.isOn ? "x" : " ") + ") " + go.name + Suffix(Label(go)));
                }
                else if (go.GetComponent<TMPro.TMP_InputField>() is TMPro.TMP_InputField area)
                {
                    screen.AppendLine("<" + go.name + "> " + area.text);
                }
                else if (go.GetComponent<InputField>() is InputField input)
                {
                    screen.AppendLine("<" + go.name + "> " + (input.text == "" && input.placeholder is Text hint ? "(" + hint.text + ")" : input.text));
                }
                else if (go.GetComponent<Slider>() is Slider slider)
                {
                    screen.AppendLine("<" + go.name + "> " + slider.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
                }
                else if (go.GetComponent<Button>() is Button button)
                {
                    screen.AppendLine("[" + go.name + "]" + Suffix(Label(go)) + (button.IsInteractable() ? "" : " (off)"));
                }
                else if (go.transform.parent == null && go.GetComponent<SpriteRenderer>() is SpriteRenderer landmark && go.scene.buildIndex >= 10)
                {
                    if (landmark.color.a > 0f)
                    {
                        screen.AppendLine("(map) " + go.name);
                    }
                }
                else if (text != null && text.enabled && !string.IsNullOrWhiteSpace(text.text) && !UnderControl(go))
                {
                    screen.AppendLine(System.Text.RegularExpressions.Regex.Replace(text.text, "</?(color|b|i|size)[^>]*>", "").Trim());
                }
                // the selected control, or for a slot's bare selectable part the first line of its slot
                if (screen.Length > start && selected != null && (go == selected || mark < 0 && selected.GetComponent<Selectable>()?.GetType() == typeof(Selectable) && go.transform.IsChildOf(selected.transform.parent)))
                {
                    mark = start;
                }
            }
            if (mark >= 0)
            {
                // The "> " is inserted at the start of the marked line, once all lines are built,
                // so earlier offsets stay valid.
                screen.Insert(mark, "> ");
            }
            AudioSource music = SoundManager.Instance != null ? SoundManager.Instance.musicSource : null;
            if (music != null && music.isPlaying && !music.mute)
            {
                screen.AppendLine("(music) " + music.clip.name);
            }
            sounds.ForEach(sound => screen.AppendLine("(sound) " + sound));
            screen.Append(CombatScene.Board());
            return screen.ToString();
        }

        private static string Suffix(string label)
        {
            // Blank labels add nothing; otherwise the trimmed label follows a single space.
            return string.IsNullOrWhiteSpace(label) ? "" : " " + label.Trim();
        }

        private static string Label(GameObject go)
        {
            // The first Text on the object or its children gives its label.
            Text label = go.GetComponentInChildren<Text>();
            return label != null ? label.text : "";
        }

        private static bool UnderControl(GameObject go)
        {
            // Every ancestor is checked, not just the parent, so a text nested deep inside a
            // button still counts as part of it.
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                if (t.GetComponent<Button>() != null || t.GetComponent<Toggle>() != null || t.GetComponent<InputField>() != null || t.GetComponent<Slider>() != null)
                {
                    return true;
                }
            }
            return false;
        }

        private static IEnumerable<GameObject> Drawn()
        {
            // The distinct roots are taken into a list before walking, so each root is walked once
            // even though every transform points to it.
            foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.root.gameObject).Distinct().ToList())
            {
                foreach (GameObject go in Walk(root))
                {
                    yield return go;
                }
            }
        }

        private static IEnumerable<GameObject> Walk(GameObject go)
        {
            DialogueView dialogue = go.GetComponent<DialogueView>();
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            // An inactive object, a hidden dialogue, or a canvas group at zero alpha cuts off its
            // whole subtree, since nothing under it can be seen.
            if (!go.activeInHierarchy || dialogue != null && !dialogue.isVisible || group != null && group.alpha <= 0f)
            {
                yield break;
            }
            // Each object comes before its children, and children come in sibling order, which is
            // the order in which they are drawn.
            yield return go;
            foreach (Transform child in go.transform)
            {
                foreach (GameObject g in Walk(child.gameObject))
                {
                    yield return g;
                }
            }
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            // The controller is plugged in before Start, so scenes see a pad from their first
            // frame.
            if (args.Contains("--pad"))
            {
                Input.SetJoystickNames("Xbox Controller");
            }
            Game.Start();
            Console.Write(Game.Screen());
            string line;
            // Commands are read until a quit is requested or standard input ends; either way
            // Engine.Quit shuts down.
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                Console.Write(Game.Command(line));
            }
            Engine.Quit();
        }
    }
}
