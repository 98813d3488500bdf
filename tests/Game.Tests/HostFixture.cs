using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>A fresh host on a temporary PlayerPrefs folder, as a person starts the game.</summary>
    public abstract class HostTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "alvoro-tests", Guid.NewGuid().ToString("N"));

        protected GameHost NewHost() => new GameHost(DataPath);

        /// <summary>Starts the scene and runs it until Loader has loaded every settings class and singleton.</summary>
        protected GameHost Boot()
        {
            GameHost host = NewHost();
            host.Start();
            host.Execute("wait 3");
            return host;
        }

        /// <summary>The warnings, errors and exceptions logged while the action runs.</summary>
        protected static List<string> Problems(Action action)
        {
            var problems = new List<string>();
            UnityEngine.Application.LogCallback collect = (message, stack, type) =>
            {
                if (type != UnityEngine.LogType.Log)
                {
                    problems.Add(message);
                }
            };
            UnityEngine.Application.logMessageReceived += collect;
            try
            {
                action();
            }
            finally
            {
                UnityEngine.Application.logMessageReceived -= collect;
            }

            return problems;
        }

        /// <summary>Carries out the host's commands, one to a line.</summary>
        protected static void Run(GameHost host, string commands)
        {
            foreach (string line in commands.Split('\n'))
            {
                host.Execute(line);
            }
        }

        /// <summary>The screen's line for the first object of that name, without its number.</summary>
        protected static string Line(GameHost host, string name) =>
            host.Screen().Split('\n').Select(l => System.Text.RegularExpressions.Regex.Replace(l.Trim(), "^([^:<\\[]+?)#\\d+(?=[ :])", "$1"))
                .FirstOrDefault(l => l.StartsWith(name + " ") || l.StartsWith(name + ":")) ?? "";

        /// <summary>A first launch, played to the first raid, so that the next launch opens the main menu.</summary>
        protected GameHost LaunchTwice()
        {
            Run(Boot(), "wait 10");
            GameHost host = NewHost();
            host.Start();
            Run(host, "wait 12");
            return host;
        }

        public void Dispose()
        {
            if (Directory.Exists(DataPath))
            {
                Directory.Delete(DataPath, true);
            }
        }
    }
}
