using System;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Does the engine's part for the game's scripts: composes the scenes, loads Main (or the
    /// generation room), runs the frames and reads typed commands from standard input in place of
    /// touches. Usage: Host [--data FOLDER] [demoscene [LEVEL]]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Engine.DataPath;
            string scene = "Main";
            string level = "Level_0_1";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                    data = args[++i];
                else if (args[i] == Tags.SCENE_GENERATION_ROOM)
                {
                    scene = args[i];
                    if (i + 1 < args.Length && !args[i + 1].StartsWith("-"))
                        level = args[++i];
                }
                else
                {
                    Console.Error.WriteLine("usage: Host [--data FOLDER] [demoscene [LEVEL]]");
                    return 2;
                }
            }

            Scenes.Boot(data, scene, level);
            string line;
            while ((line = Console.In.ReadLine()) != null && Commands.Run(line))
            {
            }
            Engine.Quit();
            return 0;
        }
    }
}
