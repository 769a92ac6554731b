// The host's part: typed commands turned into frames, button clicks and touches.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Commands
    {
        // Runs one command line; false when the program should end.
        public static bool Run(string line)
        {
            // Splitting on single spaces with empty entries removed lets runs of spaces act as one
            // separator; a blank line or one starting with # does nothing and keeps the loop
            // going.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            try
            {
                // A missing argument raises IndexOutOfRangeException and an unparsable number
                // raises FormatException; both are caught below and reported, so the loop goes on.
                // Each touch, move and release advances one frame so the game sees the input.
                switch (words[0])
                {
                    case "wait": Host.RunSeconds(Number(words[1])); break;
                    // Every word after the target is rejoined with single spaces into one
                    // argument, so "call Obj Comp.Method a b" passes the string "a b".
                    case "call": Call(words[1], words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null); break;
                    case "touch": Host.Touch(new Vector2(Number(words[1]), Number(words[2]))); Host.Frame(); break;
                    case "move": Host.Move(new Vector2(Number(words[1]), Number(words[2]))); Host.Frame(); break;
                    case "release": Host.Release(); Host.Frame(); break;
                    case "show": Console.Write(Show()); break;
                    case "quit": return false;
                    default: Console.WriteLine("unknown command: " + words[0]); break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is InvalidCastException || e is ArgumentException || e is OverflowException)
            {
                Console.WriteLine("bad command: " + line);
            }
            // Even after a command that worked, the run ends once the host has seen a quit
            // request.
            return !Host.QuitRequested;
        }

        /// <summary>
        /// The invariant culture makes "1.5" parse the same whatever the machine's locale.
        /// </summary>
        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        // What a button's On Click does: a method of a component (or of the object itself) on a named object, with at most one argument.
        public static void Call(string objectName, string target, string arg)
        {
            GameObject go = Kit.Find(objectName);
            string[] parts = target.Split('.');
            // A first part of "GameObject" targets the object itself; otherwise the first
            // component whose class name matches is used, and a missing object leaves comp null.
            object comp = parts[0] == "GameObject" ? go : go?.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == parts[0]);
            // Overloads are told apart only by parameter count (none without an argument, one with
            // it), and the first match wins.
            MethodInfo method = comp?.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == parts[1] && m.GetParameters().Length == (arg == null ? 0 : 1));
            if (method == null) { Console.WriteLine("no such target: " + objectName + " " + target); return; }
            // The one text argument is converted to the type of the method's single parameter.
            object[] args = arg == null ? null : new[] { Convert(arg, method.GetParameters()[0].ParameterType) };
            object result;
            try { result = method.Invoke(comp, args); }
            catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); return; }
            // A method that returns IEnumerator is a coroutine, so it is started on the component
            // rather than left as an unused iterator.
            if (result is IEnumerator routine) ((MonoBehaviour)comp).StartCoroutine(routine);
            Host.Frame();
        }

        static object Convert(string arg, Type type)
        {
            // Enum names match without regard to case, so lower-case input parses.
            if (type.IsEnum) return Enum.Parse(type, arg, true);
            if (type == typeof(string)) return arg;
            if (type == typeof(GameObject)) return Kit.Find(arg); // a scene object, by name
            if (typeof(Component).IsAssignableFrom(type)) return Kit.Find(arg)?.GetComponent(type); // an object's component, by object name
            // Other types go through ChangeType with the invariant culture, so "2" becomes 2 for
            // an int parameter and 2.0 for a float parameter.
            return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
        }

        // Every active Text by object name; in the ingame scene also the field.
        public static string Show()
        {
            var text = new System.Text.StringBuilder();
            // ToList takes a snapshot of the active objects before any text is read.
            foreach (GameObject go in Host.AllObjects().Where(g => g.activeInHierarchy).ToList())
            {
                Text t = go.GetComponent<Text>();
                // Line breaks in a text become " / ", so each object stays on one output line.
                if (t != null && t.enabled && !string.IsNullOrEmpty(t.text)) text.AppendLine(go.name + ": " + t.text.Replace("\n", " / "));
            }
            text.Append(Scenes.ShowField());
            return text.ToString();
        }
    }
}
