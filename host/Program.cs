using System;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// dotnet run --project host -- [--data DIR] [--development] [FILE]
    /// Reads commands from FILE, or else from standard input. PlayerPrefs are kept under DIR.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(Environment.CurrentDirectory, ".data");
            string file = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data":
                        data = args[++i];
                        break;
                    case "--development":
                        Debug.isDebugBuild = true;
                        break;
                    default:
                        file = args[i];
                        break;
                }
            }

            var host = new GameHost(data);
            host.Start();
            using (TextReader input = file == null ? Console.In : new StreamReader(file))
            {
                host.Run(input);
            }

            return 0;
        }
    }
}
