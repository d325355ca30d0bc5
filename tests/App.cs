using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using Microsoft.AspNetCore.Builder;
using SamplerStubs.Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the app as the host does, with simulated time and one data folder for the test
    /// process, emptied at each fresh start (the app's storages keep their paths for the process).
    /// </summary>
    public static class App
    {
        public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "sampler-tests-" + Environment.ProcessId);

        [ModuleInitializer]
        internal static void SetUpProcess()
        {
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("SAMPLER_DATA", DataPath);
            Environment.SetEnvironmentVariable("SAMPLER_SERVER", null);
        }

        private static WebApplication s_Server;

        /// <summary>The server stand-in, started once for the test process; its recorded events are cleared.</summary>
        public static WebApplication Server
        {
            get
            {
                s_Server = s_Server ?? SamplerServer.Start("http://127.0.0.1:0");
                SamplerServer.ClearEventBatches(s_Server);
                return s_Server;
            }
        }

        /// <summary>A first launch with the network and the server stand-in.</summary>
        public static void StartOnline()
        {
            Start(SamplerServer.Address(Server));
        }

        /// <summary>A first launch: no data yet.</summary>
        public static void Start(string server = null)
        {
            foreach (string entry in Directory.GetFileSystemEntries(DataPath))
            {
                if (Directory.Exists(entry)) Directory.Delete(entry, true);
                else File.Delete(entry);
            }

            Restart(server);
        }

        /// <summary>A new launch on the data of the previous ones.</summary>
        public static void Restart(string server = null)
        {
            Environment.SetEnvironmentVariable("SAMPLER_SERVER", server);
            Engine.Reset(true);
            typeof(Rating.StatisticsImpl).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Host.Scenes.Scenes.Register();
            Engine.LoadScene(Host.Scenes.PatchLoadingScene.Name);
        }

        public static void Run(float seconds)
        {
            Engine.Run(seconds);
        }

        public static GameObject Find(string path)
        {
            return Engine.Find(path) ?? throw new ArgumentException("No object at " + path);
        }

        public static T Find<T>(string path)
        {
            return Find(path).GetComponent<T>();
        }

        public static void Tap(string path)
        {
            Assert.Equal(Find(path), EventSystem.Tap(Find(path)));
        }
    }
}
