// The host's part: starts the engine stand-in on the composed scenes and plays a player's typed commands.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

namespace SpaceWash.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // UTF-8 output, so the Cyrillic UI text prints as written.
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            // The first argument names the starting scene. Without it, the game starts in
            // MainMenu.
            Start(args.Length > 0 ? args[0] : "MainMenu");
            string line;
            // Stops on a quit request, at the end of input, or on the quit command.
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
                if (!Command(line)) break;
        }

        public static void Start(string scene)
        {
            Scenes.Register();
            Engine.Start(scene);
            Engine.Frame(); // the player's first frame, before anything is shown
        }

        /// <summary>Plays one command line; false once the player quits.</summary>
        public static bool Command(string line)
        {
            // Everything from '#' on is ignored, so command scripts can carry notes.
            int comment = line.IndexOf('#');
            if (comment >= 0) line = line.Substring(0, comment);
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            switch (words[0])
            {
                case "wait": Engine.Run(Number(words[1])); break;
                case "press": InputHost.Press(words[1]); Engine.Frame(); break;
                case "release": InputHost.Release(words[1]); Engine.Frame(); break;
                case "tap": Tap(words[1]); break;
                case "look": InputHost.MoveMouse(Number(words[1]), Number(words[2])); Engine.Frame(); break;
                case "scroll": InputHost.Scroll(Number(words[1])); Engine.Frame(); break;
                case "point": InputHost.SetPointer(Number(words[1]), Number(words[2])); Engine.Frame(); break;
                case "click":
                    GameObject target = Find(words[1]);
                    if (target == null) { Console.WriteLine($"no {words[1]} on screen"); break; }
                    // The pointer moves and a frame runs before the press, so the press lands
                    // where the pointer already rests.
                    Vector2 point = UIHost.ScreenCentreOf(target);
                    InputHost.SetPointer(point.x, point.y);
                    Engine.Frame();
                    Tap("mouse-left");
                    break;
                case "set":
                    GameObject control = Find(words[1]);
                    if (control == null) { Console.WriteLine($"no {words[1]} on screen"); break; }
                    UIHost.Set(control, Number(words[2]));
                    Engine.Frame();
                    break;
                case "screen": Console.Write(Display.Describe()); break;
                case "quit": return false;
                default: Console.WriteLine($"unknown command: {words[0]}"); break;
            }
            // Also returns false when the command itself made the engine request a quit.
            return !Engine.QuitRequested;
        }

        private static void Tap(string control)
        {
            InputHost.Press(control);
            Engine.Frame();
            InputHost.Release(control);
            Engine.Frame();
        }

        /// <summary>The first active object of that name; `Parent/Child` picks one under a named parent.</summary>
        private static GameObject Find(string path)
        {
            // For "EndingAlbumWindow/AlbumTitle", an active AlbumTitle whose direct parent is
            // EndingAlbumWindow matches. The first match in SceneObjects wins.
            string[] names = path.Split('/');
            return Engine.SceneObjects.FirstOrDefault(o => o.activeInHierarchy && o.name == names[^1] &&
                (names.Length == 1 || (o.transform.parent != null && o.transform.parent.name == names[0])));
        }

        /// <summary>
        /// Invariant culture, so "0.5" reads the same under any locale. A non-number throws
        /// FormatException.
        /// </summary>
        private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);
    }
}
