// Plays the example's scenes as a player does: typed commands and the display.
using System;
using System.IO;
using SpaceWash.Example;
using UnityEngine;

namespace SpaceWash.Tests
{
    public static class Play
    {
        private static readonly string PrefsPath = Path.Combine(Path.GetTempPath(), $"spacewash-tests-{System.Environment.ProcessId}.txt");

        /// <summary>Starts the engine in the scene with no saved settings or progress.</summary>
        public static void Start(string scene, bool keepProgress = false)
        {
            System.Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", PrefsPath);
            if (!keepProgress) PlayerPrefs.DeleteAll();
            Program.Start(scene);
        }

        /// <summary>Plays the commands, one a line, and returns the last display printed.</summary>
        public static string Do(string commands)
        {
            foreach (string line in commands.Split('\n')) Program.Command(line);
            return Screen();
        }

        public static string Screen() => Display.Describe();

        /// <summary>Asserts that the display shows each line.</summary>
        public static void Shows(string screen, params string[] lines)
        {
            foreach (string line in lines) Xunit.Assert.Contains(line, screen);
        }

        public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindFirstObjectByType<T>();
    }
}
