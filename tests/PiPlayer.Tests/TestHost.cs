using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PiPlayer.Tests
{
    // Starts the program as examples/Host does, in a fresh stand-in world with its own data folder.
    public sealed class TestHost : IDisposable
    {
        public string DataDir { get; }

        public TestHost()
        {
            DataDir = Path.Combine(Path.GetTempPath(), "piplayer-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            Environment.SetEnvironmentVariable("PIPLAYER_DATA", DataDir);
            Engine.Reset();
            ResetStatics();
        }

        // The program's own statics that outlive a world: message listeners and plain singletons.
        static void ResetStatics()
        {
            var listeners = typeof(CoreFramework.Message).GetField("mListeners", BindingFlags.NonPublic | BindingFlags.Static);
            ((System.Collections.IDictionary)listeners.GetValue(null)).Clear();
            foreach (Type t in new[] { typeof(Singleton<LocalizationConfig>), typeof(Singleton<AppInfoConfig>) })
                t.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        // Boots AppMain and runs the console commands; returns what the host printed.
        public string Run(string script)
        {
            Boot();
            return Continue(script);
        }

        public void Boot()
        {
            new GameObject("AppMain").AddComponent<AppMain>();
        }

        public string Continue(string script)
        {
            var output = new StringWriter();
            ConsoleHost.Run(new StringReader(script), output);
            return output.ToString();
        }

        // A second start on the same data folder.
        public string Restart(string script)
        {
            Engine.Reset();
            ResetStatics();
            return Run(script);
        }

        public void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
