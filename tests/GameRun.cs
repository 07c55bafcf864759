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
            Start(firstScene, level);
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

        public bool Printed(string text)
        {
            return Lines.Any(l => l.Contains(text));
        }

        public void Dispose()
        {
            Assert.Equal(0, Engine.Errors);
            if (Directory.Exists(DataPath))
                Directory.Delete(DataPath, true);
        }
    }
}
