using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Starts the app as Unity would (the first scene, then frames in real time) and reads one
    /// console command a line: the console is the touchscreen and the display. With --demo it
    /// opens the library demos' scene instead.
    /// </summary>
    public static class Program
    {
        private const float FrameTime = 1f / 60f;

        public static int Main(string[] args)
        {
            Engine.Reset(false);
            Scenes.Scenes.Register();
            Engine.LoadScene(Array.IndexOf(args, "--demo") >= 0 ? Scenes.DemoScene.Name : Scenes.PatchLoadingScene.Name);

            var commands = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) commands.Add(line);
                commands.Add("quit");
            }) {IsBackground = true};
            reader.Start();

            var clock = Stopwatch.StartNew();
            double last = 0;
            double resumeAt = 0;
            while (!Engine.QuitRequested)
            {
                double now = clock.Elapsed.TotalSeconds;
                while (now >= resumeAt && commands.TryTake(out string command))
                {
                    float wait = Execute(command.Trim());
                    if (wait < 0) return 0;
                    resumeAt = now + wait;
                }

                Engine.Step((float) Math.Min(now - last, 0.1));
                last = now;
                Thread.Sleep(TimeSpan.FromSeconds(FrameTime));
            }

            return 0;
        }

        /// <summary>Runs one command; returns the seconds to wait before the next one, or -1 to quit.</summary>
        private static float Execute(string command)
        {
            string[] words = command.Split(new[] {' '}, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return 0;
            string argument = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "quit":
                    return -1;
                case "wait":
                    return float.Parse(argument, CultureInfo.InvariantCulture);
                case "show":
                    Display.Show();
                    return 0;
                case "tap":
                case "press":
                case "release":
                    Touchscreen.Touch(words[0], argument);
                    return 0;
                case "swipe":
                    Touchscreen.Swipe(argument == "left");
                    return 0;
                case "back":
                    Input.QueueKeyDown(KeyCode.Escape);
                    return 0;
                case "popup":
                    MNPopup.Choose(int.Parse(argument));
                    return 0;
                default:
                    System.Console.WriteLine("Commands: tap|press|release PATH [X], back, swipe left|right, popup N, wait SECONDS, show, quit");
                    return 0;
            }
        }
    }
}
