// Stand-in for the Unity player: the frame loop and the typed commands that take the place of the
// screen and the touches.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Reads one command a line from standard input: show, click NAME [N], type NAME TEXT,
    /// drag X1 Y1 X2 Y2 [FRAMES], wait SECONDS, quit. After each command it runs frames until the
    /// animations have had time to end.
    /// </summary>
    public static class Player
    {
        const float settleSeconds = 4;
        const int dragSteps = 10;

        public static void Run()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }

                if (words[0] == "quit")
                {
                    break;
                }

                try
                {
                    Execute(words);
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
                {
                    Console.WriteLine("? " + line);
                }

                RunFor(settleSeconds);
            }
        }

        static void Execute(string[] words)
        {
            switch (words[0])
            {
                case "show":
                    foreach (var root in GameObject.all.Where(g => g.transform.parent == null && g.activeSelf).ToList())
                    {
                        Print(root.transform, 0);
                    }
                    break;
                case "click":
                    var buttons = Active().Where(g => g.name == words[1]).Select(g => g.GetComponent<Button>()).Where(b => b != null && b.enabled).ToList();
                    var n = words.Length > 2 ? int.Parse(words[2], CultureInfo.InvariantCulture) : 1;
                    if (n < 1 || n > buttons.Count)
                    {
                        Console.WriteLine("No button " + words[1] + " " + n);
                        break;
                    }
                    Call(buttons[n - 1].onClick.Invoke);
                    break;
                case "type":
                    var text = words.Length > 2 ? words[2].Replace("\\n", "\n") : string.Empty;
                    var field = Active().FirstOrDefault(g => g.name == words[1] && (g.GetComponent<InputField>() != null || g.GetComponent<TMP_InputField>() != null));
                    if (field == null)
                    {
                        Console.WriteLine("No input field " + words[1]);
                    }
                    else if (field.GetComponent<InputField>() != null)
                    {
                        field.GetComponent<InputField>().text = text;
                    }
                    else
                    {
                        field.GetComponent<TMP_InputField>().text = text;
                    }
                    break;
                case "drag":
                    var numbers = string.Join(' ', words.Skip(1)).Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                    Drag(numbers[0], numbers[1], numbers[2], numbers[3], numbers.Length > 4 ? (int)numbers[4] : dragSteps);
                    break;
                case "wait":
                    RunFor(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                default:
                    Console.WriteLine("Unknown command: " + words[0]);
                    break;
            }
        }

        /// <summary>
        /// One frame: Start for each active enabled behaviour that has not started, then Update for
        /// each, then one step of every coroutine.
        /// </summary>
        public static void Frame()
        {
            // This frame sends only Start and Update, then steps the coroutines; Unity also calls
            // LateUpdate on each enabled behaviour every frame, which this loop never does.
            Time.frameCount++;
            var behaviours = GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();

            foreach (var behaviour in behaviours)
            {
                if (!behaviour.started && behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
            }

            foreach (var behaviour in behaviours)
            {
                if (behaviour.started && behaviour.isActiveAndEnabled)
                {
                    behaviour.Send("Update");
                }
            }

            Coroutine.StepAll();
        }

        public static void RunFor(float seconds)
        {
            for (var i = 0; i < seconds / Time.deltaTime; i++)
            {
                Frame();
            }
        }

        static void Drag(float x1, float y1, float x2, float y2, int steps)
        {
            TouchFrame(TouchPhase.Began, x1, y1);
            for (var i = 1; i <= steps; i++)
            {
                TouchFrame(TouchPhase.Moved, x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps);
            }
            TouchFrame(TouchPhase.Ended, x2, y2);
            Input.touches.Clear();
        }

        static void TouchFrame(TouchPhase phase, float x, float y)
        {
            Input.touches.Clear();
            Input.touches.Add(new Touch { phase = phase, position = new Vector2(x, y) });
            Frame();
        }

        static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static string Quote(string text)
        {
            return " \"" + text.Replace("\n", "\\n") + "\"";
        }

        static IEnumerable<GameObject> Active()
        {
            var stack = new Stack<Transform>(GameObject.all.Where(g => g.transform.parent == null && g.activeSelf).Select(g => g.transform).Reverse());
            while (stack.Count > 0)
            {
                var transform = stack.Pop();
                yield return transform.gameObject;
                foreach (var child in Enumerable.Reverse(transform.children).Where(c => c.gameObject.activeSelf))
                {
                    stack.Push(child);
                }
            }
        }

        /// <summary>
        /// A line an active object: its name, local position, and its text, input, image colour
        /// (#RRGGBBAA) or button.
        /// </summary>
        static void Print(Transform transform, int depth)
        {
            var line = new string(' ', depth * 2) + transform.name + string.Format(CultureInfo.InvariantCulture, " ({0}, {1})", Math.Round(transform.localPosition.x) + 0, Math.Round(transform.localPosition.y) + 0);
            foreach (var component in transform.gameObject.components)
            {
                line += component switch
                {
                    Text text => Quote(text.text),
                    TMP_Text text => Quote(text.text),
                    InputField input => " [input" + Quote(input.text) + "]",
                    TMP_InputField input => " [input" + Quote(input.text) + "]",
                    Image image => string.Format(CultureInfo.InvariantCulture, " #{0:X2}{1:X2}{2:X2}{3:X2}", (int)(image.color.r * 255), (int)(image.color.g * 255), (int)(image.color.b * 255), (int)(image.color.a * 255)),
                    Button button => button.enabled ? " [button]" : " [button off]",
                    _ => string.Empty
                };
            }
            Console.WriteLine(line);

            foreach (var child in transform.children.Where(c => c.gameObject.activeSelf))
            {
                Print(child, depth + 1);
            }
        }
    }
}
