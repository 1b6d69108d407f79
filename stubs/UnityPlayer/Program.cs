// The host program's start: `dotnet run --project stubs/UnityPlayer -- <scene> [--data <folder>]`.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.Hosting;

namespace UnityPlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: UnityPlayer <scene> [--data <folder>]");
                return 2;
            }
            var dataIndex = Array.IndexOf(args, "--data");
            if (dataIndex >= 0 && dataIndex + 1 < args.Length) Application.SetPersistentDataPath(args[dataIndex + 1]);

            Player.Start(args[0]);
            if (Console.IsInputRedirected) RunScript();
            else RunInteractive();
            return 0;
        }

        /// <summary>Commands from a pipe or file: each runs at once, then one frame; the end of input quits.</summary>
        private static void RunScript()
        {
            string line;
            while (!PlayerLoop.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                Console.WriteLine("> " + line.Trim());
                Print(Player.Execute(line));
                PlayerLoop.Step();
            }
        }

        /// <summary>A person typing: frames run in real time while the commands wait to be read.</summary>
        private static void RunInteractive()
        {
            Console.WriteLine(Player.Help);
            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) commands.Add(line);
                commands.Add("quit");
            }) { IsBackground = true }.Start();

            while (!PlayerLoop.QuitRequested)
            {
                while (commands.TryTake(out var command)) Print(Player.Execute(command));
                PlayerLoop.Step();
                Thread.Sleep((int)(PlayerLoop.FrameStep * 1000));
            }
        }

        private static void Print(string text)
        {
            if (!string.IsNullOrEmpty(text)) Console.WriteLine(text);
        }
    }
}
