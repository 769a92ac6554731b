// The host's part: starts the game on the engine stand-in and reads commands, one a line, from standard input.
using System;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int seed = 1;
            int at = Array.IndexOf(args, "--seed");
            if (at >= 0 && at + 1 < args.Length) seed = int.Parse(args[at + 1]);
            Scenes.Start(seed);
            string line;
            while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
                if (!Commands.Run(line)) break;
        }
    }
}
