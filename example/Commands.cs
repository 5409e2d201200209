/*
 * Starts the game's scene and runs text commands against it, one line at a time, through Run.
 * Start resets the host, clears static state that an earlier run in the same process could have
 * left, builds and loads the scene, then advances one frame. Run splits each line into a command
 * word, an argument and the rest of the line, then dispatches. Tap, Click, Type and Find act on
 * what the top UI screen holds first, then on the rest of the scene. Exceptions thrown while
 * handling a command are printed, and every handled command ends with Host.EndInput.
 */
using System;
using System.Linq;
using System.Reflection;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The host's part: starts the game's scene and turns the example's commands into frames,
    /// touches, clicks, keys and app events.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// The root object that World.Build returned; it is set once, in Start.
        /// </summary>
        public GameObject Scene { get; private set; }

        /// <summary>Starts the game with its saves in dataPath, as a fresh process would; setup runs before the scene loads.</summary>
        public static Commands Start(string dataPath, Action setup = null)
        {
            Host.Reset(dataPath);
            setup?.Invoke();
            // Sets the static field named instance on GameData to null through reflection, so no
            // object from an earlier Start stays in that field for this run.
            Build.SetStatic(typeof(NSGameData.GameData), "instance", null);
            // Assigning null drops every handler attached to this static delegate by an earlier
            // run.
            UiScreenHello.OnConsentDialogShownEvent = null;
            var commands = new Commands { Scene = World.Build() };
            Host.LoadScene(commands.Scene);
            // One frame runs after the scene loads, so the scene has been through a frame before
            // the first command arrives.
            Host.Frame();
            return commands;
        }

        /// <summary>Runs one command line; returns false on quit.</summary>
        public bool Run(string line)
        {
            // The count of 3 keeps the remainder in one piece: "click Type.Method some text" gives
            // "click", "Type.Method" and "some text".
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                // A blank line returns here, before Host.EndInput, so it leaves the frame state
                // untouched.
                return true;
            }
            string arg = parts.Length > 1 ? parts[1] : null;
            string rest = parts.Length > 2 ? parts[2] : null;
            try
            {
                switch (parts[0])
                {
                    case "frames":
                        // With no argument, "frames" advances one frame.
                        if (Number(parts[0], arg ?? "1", out int frames))
                        {
                            Host.Frames(frames);
                        }
                        break;
                    case "tap": Tap(); break;
                    case "click": Click(arg, rest); break;
                    case "type": Type(arg, rest ?? ""); break;
                    case "swipe":
                        // With no top screen, scroller is null and only the message is printed.
                        var scroller = Top()?.GetComponentInChildren<EnhancedScroller>();
                        if (scroller == null)
                        {
                            Console.WriteLine("[swipe] no scroller on the top screen");
                        }
                        else if (Number(parts[0], arg, out int page))
                        {
                            scroller.JumpToDataIndex(page);
                        }
                        break;
                    // Any argument other than "on", including none, makes the network unreachable.
                    case "net": Host.SetReachable(arg == "on"); break;
                    case "key":
                        // A missing argument is null, and TryParse then returns false.
                        if (!Enum.TryParse<KeyCode>(arg, out var key))
                        {
                            Console.WriteLine("[key] no key " + arg);
                        }
                        else if (Number(parts[0], rest ?? "1", out int held))
                        {
                            // The key stays down for held frames (1 by default) and one more frame
                            // runs after release: "key Space 3" advances 4 frames in all.
                            Host.PressKey(key);
                            Host.Frames(held);
                            Host.ReleaseKey(key);
                            Host.Frame();
                        }
                        break;
                    case "pause": Host.Pause(true); break;
                    case "resume": Host.Pause(false); break;
                    case "look": Console.Write(Look()); break;
                    case "prop":
                        // Near returns null when Make does not know the name.
                        if (Props.Near(arg, PlayerBottleManager.Instance.transform) == null)
                        {
                            Console.WriteLine("[prop] no prop " + arg);
                        }
                        break;
                    // Quit returns before Host.EndInput.
                    case "quit": return false;
                    default: Console.WriteLine("unknown command: " + line); break;
                }
            }
            catch (Exception e)
            {
                // What the game's scripts throw while handling input is logged as the engine logs it.
                Console.Error.WriteLine(e);
            }
            // Input is handled inside a frame, so what the command destroyed is gone before the next one.
            Host.EndInput();
            // The loop in Main goes on only while the host has recorded no quit request.
            return !Host.QuitRequested;
        }

        /// <summary>
        /// Null when no screen is open; every caller checks for that.
        /// </summary>
        static UIScreen Top()
        {
            return UIController.Instance.TopScreen;
        }

        /// <summary>Whether text is a whole number; if not, says so for the command.</summary>
        static bool Number(string command, string text, out int number)
        {
            if (int.TryParse(text, out number))
            {
                return true;
            }
            // A missing argument reaches here as null and prints as an empty string.
            Console.WriteLine("[" + command + "] not a number: " + text);
            return false;
        }

        /// <summary>A touch on the backdrop, unless a window other than the main menu is on top.</summary>
        public void Tap()
        {
            var top = Top();
            // A tap passes when no screen is open or the main menu is on top.
            if (top != null && top.ScreenType != EUIType.MainMenuScreen)
            {
                Console.WriteLine("[tap] taken by " + top.ScreenType);
                return;
            }
            // The pointer-down handler is called before the state manager's click, in that order.
            GameController.Instance.Backdrop_PointerDown();
            StateGameManager.Instance.BackDropClick();
        }

        /// <summary>click Type.Method [arg], or click Name.</summary>
        public void Click(string target, string arg)
        {
            // A null target gives -1 and goes to ClickNamed.
            int dot = target?.IndexOf('.') ?? -1;
            if (dot < 0)
            {
                ClickNamed(target);
                return;
            }
            // Assembly.GetType wants the full type name, namespace included, from the assembly
            // that defines UIController.
            var type = typeof(UIController).Assembly.GetType(target.Substring(0, dot));
            // The argument count selects the method: no argument picks a parameterless overload,
            // one picks a single-parameter overload. Among matching overloads the first one
            // returned wins.
            var method = type?.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == target.Substring(dot + 1) && m.GetParameters().Length == (arg == null ? 0 : 1));
            if (method == null)
            {
                Console.WriteLine(type == null ? "[click] no type " + target.Substring(0, dot) : "[click] no method " + target + (arg == null ? "()" : "(arg)"));
                return;
            }
            object receiver = null;
            if (!method.IsStatic)
            {
                // Instance methods need a live receiver. Components under the top screen are
                // checked first, then every object in the scene.
                var top = Top();
                var candidates = (top != null ? top.GetComponentsInChildren<MonoBehaviour>() : new MonoBehaviour[0])
                    .Concat(UnityEngine.Object.FindObjectsOfType<MonoBehaviour>());
                var screens = UIController.Instance.ScreensRoot.transform;
                // A candidate must be active and either under the top screen or outside
                // ScreensRoot, so screens lying under the top one are skipped.
                receiver = candidates.FirstOrDefault(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy
                    && ((top != null && Under(c.transform, top.transform)) || !Under(c.transform, screens)));
                if (receiver == null)
                {
                    Console.WriteLine("[click] no active " + type.Name);
                    return;
                }
            }
            object[] args = null;
            if (arg != null)
            {
                var p = method.GetParameters()[0].ParameterType;
                try
                {
                    // Enums are parsed by member name or number. Other types go through
                    // Convert.ChangeType, so "3" becomes 3 for an int parameter.
                    args = new[] { p.IsEnum ? Enum.Parse(p, arg) : Convert.ChangeType(arg, p) };
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidCastException || e is OverflowException)
                {
                    Console.WriteLine("[click] " + arg + " is no " + p.Name);
                    return;
                }
            }
            // DoNotWrapExceptions lets the method's own exception reach Run's catch as it was
            // thrown, not wrapped in a TargetInvocationException.
            method.Invoke(receiver, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        /// <summary>
        /// The test is inclusive: the root itself counts as under itself.
        /// </summary>
        static bool Under(Transform t, Transform root)
        {
            for (; t != null; t = t.parent)
            {
                if (t == root)
                {
                    return true;
                }
            }
            return false;
        }

        void ClickNamed(string name)
        {
            var go = Find(name);
            if (go == null)
            {
                Console.WriteLine("[click] no active object " + name);
                return;
            }
            var button = go.GetComponent<Button>();
            if (button != null)
            {
                // A disabled button is reported instead of invoked.
                if (button.interactable)
                {
                    button.onClick.Invoke();
                }
                else
                {
                    Console.WriteLine("[click] " + name + " is not interactable");
                }
                return;
            }
            // As in Unity, the click goes to the nearest handler up the hierarchy (a tile, for its model).
            for (var t = go.transform; t != null; t = t.parent)
            {
                // The walk stops at the first object that has any click handler, and every handler
                // on that object is called. If none is found up to the root, nothing is printed.
                var handlers = t.GetComponents<MonoBehaviour>().OfType<IPointerClickHandler>().ToList();
                handlers.ForEach(h => h.OnPointerClick(new PointerEventData(null)));
                if (handlers.Count > 0)
                {
                    return;
                }
            }
        }

        void Type(string name, string text)
        {
            var go = Find(name);
            var field = go != null ? go.GetComponent<InputField>() : null;
            if (field != null)
            {
                // The text is assigned directly.
                field.text = text;
            }
            else if (go != null && go.GetComponent<Slider>() != null)
            {
                // Invariant culture, so "0.5" parses the same under every locale.
                if (float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float value))
                {
                    go.GetComponent<Slider>().value = value;
                }
                else
                {
                    Console.WriteLine("[type] not a number: " + text);
                }
            }
            else
            {
                Console.WriteLine("[type] no input named " + name);
            }
        }

        /// <summary>The active object of that name: on the top screen first, then anywhere.</summary>
        public GameObject Find(string name)
        {
            // GetComponentsInChildren without includeInactive skips inactive children. On
            // duplicate names the top screen's object wins over one elsewhere.
            var top = Top();
            var all = (top != null ? top.GetComponentsInChildren<Transform>() : new Transform[0])
                .Concat(UnityEngine.Object.FindObjectsOfType<Transform>());
            var found = all.FirstOrDefault(t => t.name == name && t.gameObject.activeInHierarchy);
            return found != null ? found.gameObject : null;
        }

        /// <summary>What the screen shows: the top screen, its active texts and fills (all of the HUD's), the bottle, the rooms and props.</summary>
        public string Look()
        {
            var text = new System.Text.StringBuilder();
            var top = Top();
            text.AppendLine("screen: " + (top != null ? top.ScreenType.ToString() : "none"));
            var hud = UIController.Instance.Hud;
            // The HUD is searched only while it is active in the hierarchy.
            foreach (var root in new Component[] { top, hud != null && hud.gameObject.activeInHierarchy ? hud : null })
            {
                if (root == null)
                {
                    continue;
                }
                foreach (var label in root.GetComponentsInChildren<Text>())
                {
                    text.AppendLine("  " + label.name + ": " + label.text);
                }
                // Images show only when partly filled, except under the HUD, where all of them are
                // listed.
                foreach (var image in root.GetComponentsInChildren<Image>().Where(i => i.fillAmount < 1 || root == hud))
                {
                    text.AppendLine("  " + image.name + " fill: " + image.fillAmount.ToString("0.00"));
                }
                foreach (var button in root.GetComponentsInChildren<Button>().Where(b => !b.interactable))
                {
                    text.AppendLine("  " + button.name + " (disabled)");
                }
            }
            var bottle = PlayerBottleManager.Instance;
            // With no MeshRenderer under the bottle, the model prints as empty.
            text.AppendLine("bottle: " + PlayerBottleManager.ActiveState + " at " + bottle.transform.position + ", landings " + bottle.TotalLanded + ", model " + bottle.GetComponentInChildren<MeshRenderer>()?.name);
            text.AppendLine("level " + NSGameData.GameData.Instance.ProgressLvl + ", gems " + NSGameData.GameData.Instance.VipGems + ", time scale " + Time.timeScale);
            text.Append(Rooms.Look());
            text.Append(Props.Look());
            return text.ToString();
        }
    }
}
