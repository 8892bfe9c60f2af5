using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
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
        // The stand-in update server, when asked for; the program is pointed at it, else at a closed local port.
        public UpdateServer.UpdateServer Server { get; }
        // The stand-in camera, when asked for; the program's start connects to it at 127.0.0.1 on its port (PIPLAYER_CAMERA).
        public global::PiPlayer.Camera.CameraServer Camera { get; }
        readonly string mOldUpdateUrl = Environment.GetEnvironmentVariable("PIPLAYER_UPDATE_URL");
        readonly string mOldCamera = Environment.GetEnvironmentVariable("PIPLAYER_CAMERA");

        public TestHost(bool updateServer = false, bool camera = false)
        {
            DataDir = Path.Combine(Path.GetTempPath(), "piplayer-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            Environment.SetEnvironmentVariable("PIPLAYER_DATA", DataDir);
            int port = 1;
            if (camera)
            {
                Camera = new global::PiPlayer.Camera.CameraServer(FreePort(), Path.Combine(DataDir, "camera"));
                OSCAPI.OSCApiUtility._Port = Camera.Port;
            }
            Environment.SetEnvironmentVariable("PIPLAYER_CAMERA", camera ? "pi:127.0.0.1:Pi Camera" : null);
            if (updateServer)
            {
                port = FreePort();
                Server = new UpdateServer.UpdateServer(port, Directory.CreateDirectory(Path.Combine(DataDir, "server")).FullName);
            }
            Environment.SetEnvironmentVariable("PIPLAYER_UPDATE_URL", UpdateServer.UpdateServer.UpdateUrl(port));
            Engine.Reset();
            ResetStatics();
        }

        internal static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // The program's own statics that outlive a world: message listeners, plain singletons, the camera session and the device store.
        static void ResetStatics()
        {
            OSCAPI.OSCApiUtility._CurrentSessionID = null;
            typeof(OSCAPI.OSCApiUtility).GetField("_IsSend", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
            ((System.Collections.IDictionary)typeof(HardwareInterface.RawDevice).GetField("_DataStoreDictionary", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            PI8895Network.mInstance._SelectedDevice = null;
            var listeners = typeof(CoreFramework.Message).GetField("mListeners", BindingFlags.NonPublic | BindingFlags.Static);
            ((System.Collections.IDictionary)listeners.GetValue(null)).Clear();
            foreach (Type t in new[] { typeof(Singleton<LocalizationConfig>), typeof(Singleton<AppInfoConfig>) })
                t.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            PanoModeBase.mEnablePatrol = false;
            PanoModeBase._IsCompareMode = false;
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
            // Threads that still log write through ConsoleHost.Out, a synchronized writer that locks itself.
            lock (ConsoleHost.Out) return output.ToString();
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
            Server?.Dispose();
            Camera?.Dispose();
            Environment.SetEnvironmentVariable("PIPLAYER_UPDATE_URL", mOldUpdateUrl);
            Environment.SetEnvironmentVariable("PIPLAYER_CAMERA", mOldCamera);
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }

    // The test's thread, which runs the program's frames, and new threads (the native players' callbacks)
    // under a comma-decimal culture until disposed.
    public sealed class CommaDecimalCulture : IDisposable
    {
        readonly CultureInfo mOld = CultureInfo.CurrentCulture;
        public CommaDecimalCulture() { CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE"); }
        public void Dispose() { CultureInfo.CurrentCulture = mOld; CultureInfo.DefaultThreadCurrentCulture = null; }
    }
}
