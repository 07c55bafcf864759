using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The game started the way the host starts it, on a data folder of its own, driven by the
    /// host's typed commands; every printed line is kept.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public readonly List<string> Lines = new List<string>();
        public readonly string DataPath;

        public GameRun(string firstScene = "Main", string level = "Level_0_1")
        {
            DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Engine.Output = Lines.Add;
            Commands.Output = Lines.Add;
            Billing.BillingService.Reset();
            Start(firstScene, level);
        }

        /// <summary>
        /// A later start, on a data folder that has had its first start: the menu opens; the remote
        /// config fetch finds the values given, if any.
        /// </summary>
        public static GameRun AtMenu(string remoteConfig = null)
        {
            GameRun run = new GameRun();
            if (remoteConfig != null)
            {
                Firebase.RemoteConfig.FirebaseRemoteConfig.LocalFile = Path.Combine(Application.persistentDataPath, "remote-config.json");
                File.WriteAllText(Firebase.RemoteConfig.FirebaseRemoteConfig.LocalFile, remoteConfig);
            }
            PlayerPrefs.SetInt(Tags.FIRST_START, 0);
            run.Do("wait 2");
            return run;
        }

        /// <summary>
        /// A new start of the program on the same data folder.
        /// </summary>
        public void Start(string firstScene = "Main", string level = "Level_0_1")
        {
            Scenes.Boot(DataPath, firstScene, level);
        }

        public void Do(params string[] commands)
        {
            foreach (string command in commands)
                Commands.Run(command);
        }

        /// <summary>
        /// What a command prints.
        /// </summary>
        public List<string> Shows(string command)
        {
            int from = Lines.Count + 1;
            Commands.Run(command);
            return Lines.Skip(from).ToList();
        }

        // The turns that solve each level: cell x, z and how many quarter turns.
        private static readonly Dictionary<string, int[][]> solutions = new Dictionary<string, int[][]>
        {
            { "0_0", new[] { new[] { 3, 0, 1 } } },
            { "0_1", new[] { new[] { 0, 0, 1 }, new[] { 1, 0, 1 }, new[] { 2, 1, 1 }, new[] { 3, 2, 2 } } },
            { "0_2", new[] { new[] { 0, 1, 3 }, new[] { 1, 2, 1 }, new[] { 2, 0, 2 } } },
            { "1_0", new[] { new[] { 2, 0, 1 }, new[] { 2, 1, 2 }, new[] { 3, 2, 3 }, new[] { 2, 3, 1 } } },
            { "1_1", new[] { new[] { 1, 0, 3 }, new[] { 1, 1, 1 }, new[] { 3, 2, 1 } } },
            { "2_0", new[] { new[] { 0, 0, 1 }, new[] { 1, 1, 1 }, new[] { 3, 2, 1 }, new[] { 4, 3, 2 } } },
            { "2_1", new[] { new[] { 4, 1, 1 }, new[] { 3, 2, 2 }, new[] { 1, 2, 1 } } }
        };

        /// <summary>
        /// Turns the pieces that join the level's path, then lets the water settle.
        /// </summary>
        public void Solve(string level)
        {
            foreach (int[] turn in solutions[level])
                for (int i = 0; i < turn[2]; i++)
                    Do("cell " + turn[0] + " " + turn[1], "wait 0.35");
            Do("wait 8");
        }

        /// <summary>
        /// From the menu: taps the level's button and waits until its run has started.
        /// </summary>
        public void Play(string levelButton)
        {
            Do("tap " + levelButton, "wait 4");
        }

        /// <summary>
        /// The board's token for the cell at column x, row z.
        /// </summary>
        public string Cell(int x, int z)
        {
            string row = Shows("board").First(r => r.StartsWith("z=" + z.ToString().PadLeft(2) + " |"));
            return row.Substring(row.IndexOf('|') + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries)[x + 1];
        }

        public bool Printed(string text)
        {
            return Lines.Any(l => l.Contains(text));
        }

        public void Dispose()
        {
            Assert.True(Engine.Errors == 0, string.Join("\n", Lines.Where(l => l.StartsWith("error"))));
            if (Directory.Exists(DataPath))
                Directory.Delete(DataPath, true);
        }
    }
}
