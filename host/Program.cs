// The start: plays the engine's part for the game's first scene (or, with "viewer", the unit viewer's) and runs its frames until stopped.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GameServerStandIn;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// dotnet run --project host [dev|viewer|walkthrough]: the game (a release build), a development
    /// build whose console takes the typed lines that are no touch, the unit viewer, whose buttons a
    /// line typed on standard input clicks by their caption and whose changed labels are printed, or
    /// the game logged in with the walkthrough account (GameSettings.walkthroughDebug): a new
    /// player's tutorial. In the game each typed line is a touch (Touchscreen).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string mode = args.Length > 0 ? args[0] : string.Empty;
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-host");

            Broker broker = null;
            if (mode == "viewer")
            {
                Scene.CreateViewer();
            }
            else
            {
                broker = Broker.Start();
                Scene.CreateGame(mode != "dev", broker.Url, mode == "walkthrough");
            }

            ConcurrentQueue<string> typed = new ConcurrentQueue<string>();
            Thread reader = new Thread(delegate()
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    typed.Enqueue(line);
                }
            });
            reader.IsBackground = true;
            reader.Start();

            bool running = true;
            Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
            {
                e.Cancel = true;
                running = false;
            };
            Application.quitting += delegate
            {
                running = false;
            };

            Stopwatch clock = Stopwatch.StartNew();
            double due = 0;
            while (running)
            {
                // One line a frame, as one touch, click or entry at a time.
                string line;
                if (mode != "viewer")
                {
                    Touchscreen.Frame();
                }
                if (typed.TryDequeue(out line))
                {
                    if (mode == "viewer")
                    {
                        GUIScreen.Click(line);
                    }
                    else
                    {
                        Touchscreen.Type(line, mode == "dev");
                    }
                }
                float frameTime = EngineLoop.FrameTime;
                EngineLoop.Step(frameTime);
                if (mode == "dev")
                {
                    foreach (string shown in Scene.NewConsoleLines())
                    {
                        Console.WriteLine("[Console] " + shown);
                    }
                }
                if (mode == "viewer")
                {
                    foreach (string shown in Scene.ChangedScreenTexts())
                    {
                        Console.WriteLine("[Screen] " + shown);
                    }
                }
                due += frameTime;
                double wait = due - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }

            EngineLoop.Quit();
            if (broker != null)
            {
                broker.Stop();
            }
        }
    }
}
