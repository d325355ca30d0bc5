using System.IO;
using System.Linq;
using BRAROTIA.GameEvent;
using SamplerScripts.ApplicationPackage;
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
            Assert.True(File.Exists(Path.Combine(App.DataPath, "game_event_iid.dat")));

            // Offline, a sent event waits in the event storage for the network.
            GameEventSender.Instance().SendEvent(EventType.InappPurchased, "queued-value");
            Assert.Contains(new GameEventStorage().GetSavedEvents(), e => e.value == "queued-value");
        }
    }
}
