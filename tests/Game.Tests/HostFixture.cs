using System;
using System.IO;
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

        public void Dispose()
        {
            if (Directory.Exists(DataPath))
            {
                Directory.Delete(DataPath, true);
            }
        }
    }
}
