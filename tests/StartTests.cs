/*
 * Checks the start-up path: the services the first scene registers, the offline queuing of game
 * events, the online boot into the pad scene with the downloaded pack on disk and in the
 * catalogue, the weekly featured track request, the rejection of a cut pack archive, and the
 * offline fallback to the first pack.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using BRAROTIA.GameEvent;
using Config;
using SamplerScripts.AdditionalContent;
using SamplerScripts.ApplicationPackage;
using SamplerScripts.PadScene;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstSceneBuildsTheAppServicesAndQueuesEvents()
        {
            App.Start();

            Assert.NotNull(ApplicationGraph.GetEventManager());
            Assert.NotNull(ApplicationGraph.GetConfigStorage());
            Assert.NotNull(ApplicationGraph.GetAdditionalContentProvider());
            Assert.Equal("android", ApplicationGraph.GetDeviceManager().GetDevicePlatform());
            // The event install id file must exist as soon as the first scene starts, before any
            // Run.
            Assert.True(File.Exists(Path.Combine(App.DataPath, "game_event_iid.dat")));

            // Offline, a sent event waits in the event storage for the network.
            GameEventSender.Instance().SendEvent(EventType.InappPurchased, "queued-value");
            // Started without StartOnline, the event cannot go out, so it must be found among the
            // events saved by the event storage.
            Assert.Contains(new GameEventStorage().GetSavedEvents(), e => e.value == "queued-value");
        }

        [Fact]
        public void BootsBothScenesAndTheDownloadedPackReachesTheCatalogue()
        {
            App.StartOnline();
            App.Run(3);

            Assert.Equal(Host.Scenes.PadScene.Name, Engine.ActiveScene);
            Assert.Contains(PadSceneGraph.GetSampleManager().GetAllSamplePacks(), p => p.Id == "TidePool");
            Assert.True(Directory.Exists(Path.Combine(App.DataPath, "SamplePack", "TidePool")));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheWeeklyFeaturedTrackArrivesWithEveryField()
        {
            App.StartOnline();
            WeeklyFeaturedTrack track = null;

            ApplicationGraph.GetWeeklyFeaturedTrackManager().RequestWeeklyFeaturedTrack(t => track = t);
            App.Run(1);

            // Serializing the received track with JsonUtility and searching for field names checks
            // that each field arrived and was mapped.
            string fields = JsonUtility.ToJson(track);
            Assert.Contains("\"display_name\":\"Harbour Lights\"", fields);
            Assert.Contains("\"preferred_skin\":\"default\"", fields);
        }

        [Fact]
        public void ATruncatedPackArchiveIsRejectedAndLeavesNoFolder()
        {
            // A one-entry zip is built in memory; leaveOpen set to true keeps the stream readable
            // after the archive is disposed, so its bytes can be taken below.
            var archive = new MemoryStream();
            using (var zip = new ZipArchive(archive, ZipArchiveMode.Create, true))
            using (var entry = new StreamWriter(zip.CreateEntry("kick.opus").Open()))
            {
                entry.Write("kick");
            }

            string folder = Path.Combine(App.DataPath, "SamplePack", "Truncated");
            // The private static extractor is called by reflection with only the first 40 bytes,
            // which cuts the archive short; it must return false and create no folder.
            object extracted = typeof(ExternalSamplePackDownloaderImpl).GetMethod("ExtractAndSaveSamplePackArchive", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] {archive.ToArray().Take(40).ToArray(), folder});

            Assert.Equal(false, extracted);
            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void WithoutTheServerThePadSceneStillOpensWithTheFirstPack()
        {
            App.Start();
            App.Run(3);

            Assert.Equal("Dafting", PadSceneGraph.GetSampleManager().GetCurrentSamplePackId());
            // Offline, the downloadable TidePool pack must not be listed at all.
            Assert.DoesNotContain(PadSceneGraph.GetSampleManager().GetAllSamplePacks(), p => p.Id == "TidePool");
        }
    }
}
