using System.Collections.Generic;
using System.Linq;
using BRAROTIA.GameEvent;
using Facebook.Unity;
using Microsoft.AspNetCore.Builder;
using SamplerScripts.IntroCarousel;
using SamplerStubs.Server;
using UnityEngine;
using Xunit;
using EventType = BRAROTIA.GameEvent.EventType;

namespace Tests
{
    public class AnalyticsTests
    {
        /// <summary>
        /// Flattens every recorded batch into one list, oldest first, for assertions that ignore
        /// how events were grouped.
        /// </summary>
        private static List<AnalyticsEvent> Received(WebApplication server)
        {
            return SamplerServer.EventBatches(server).SelectMany(b => b.Events).ToList();
        }

        [Fact]
        public void EventsReachTheServerInBatchesWithTheInstallationIdAndTheSdksHearTheirs()
        {
            WebApplication server = App.Server;
            App.Start(SamplerServer.Address(server));
            App.Run(3);
            // Runs between two launches on the same data folder, so the restart at the next line
            // reads whatever this call stored.
            new IntroCarouselStorage().OnIntroCarouselCompleted();
            App.Restart(SamplerServer.Address(server));
            App.Run(3);
            // Drops the start-up events of both launches, so the single batch checked below holds
            // only the two taps.
            SamplerServer.ClearEventBatches(server);

            // Clicks less than 1.5 s apart go in one batch, sent 1.5 s after the last one.
            App.Tap("PadScreen/TopBar/CatalogueButton");
            // Timeline: tap at 0 s, tap at 1 s, nothing sent at 2 s (1 s after the last tap), one
            // batch by 3 s (2 s after it, past the 1.5 s delay).
            App.Run(1);
            App.Tap("CatalogueScreen/List/Content/CatalogueItem(Clone)[1]/PlayButton");
            App.Run(1);
            Assert.Empty(SamplerServer.EventBatches(server));
            App.Run(1);
            EventBatch batch = Assert.Single(SamplerServer.EventBatches(server));
            Assert.Equal(new[] {"ui_click=pad_btn_catalogue", "load_sample_pack_on_pad_screen=TidePool"}, batch.Events.Select(e => e.Type + "=" + e.Value));
            string id = GameEventSender.Instance().InstallationId;
            Assert.All(batch.Events, e => Assert.Equal(id, e.InstallationId));
            // Configs and AbTests are kept as raw JSON text by the server, so substring checks are
            // enough here.
            Assert.All(batch.Events, e => Assert.Contains("\"free_user\"", e.Configs));
            Assert.All(batch.Events, e => Assert.Contains("carousel_0001", e.AbTests));
            Assert.Equal(id, AppsFlyer.CustomerUserId);

            // The advertising id went at start; a lesson start is viewed content for Facebook.
            App.Restart(SamplerServer.Address(server));
            App.Run(3);
            Assert.Contains(Received(server), e => e.Type == "advertising_id" && e.Value.Length > 0);
            // Cleared so the check below can only match an event logged by the lesson start.
            FB.LoggedEvents.Clear();
            App.Tap("PadScreen/Toolbar/Freestyle/TryLessonButton");
            App.Run(1);
            App.Tap("LessonListScreen/List/Content/LessonItem(Clone)/PlayButton");
            App.Run(1);
            Assert.Contains(FB.LoggedEvents, e => e.StartsWith("ViewedContent") && e.Contains("ContentType: lesson"));
        }

        [Fact]
        public void OfflineEventsWaitOnDiskAndGoWithTheFirstBatchBackOnline()
        {
            WebApplication server = App.Server;
            // No server address, so nothing can be sent and the start event has to be saved
            // locally with online false.
            App.Start();
            App.Run(3);
            Assert.Contains(new GameEventStorage().GetSavedEvents(), e => e.event_type == "application_start" && !e.online);

            App.Restart(SamplerServer.Address(server));
            App.Run(3);
            Assert.Contains(Received(server), e => e.Type == "application_start" && !e.Online);
            Assert.Empty(new GameEventStorage().GetSavedEvents());

            // The network goes within a launch: the storage keeps the newest 50 until it comes back.
            Engine.NetworkReachable = false;
            for (int i = 1; i <= 55; i++) GameEventSender.Instance().SendEvent(EventType.UiClickEvent, "offline-" + i);
            App.Run(2);
            // 55 events with a limit of 50: offline-1 to offline-5 are dropped and offline-6 to
            // offline-55 remain, in order.
            Assert.Equal(Enumerable.Range(6, 50).Select(i => "offline-" + i), new GameEventStorage().GetSavedEvents().Select(e => e.value));
            SamplerServer.ClearEventBatches(server);
            Engine.NetworkReachable = true;
            GameEventSender.Instance().SendEvent(EventType.UiClickEvent, "online");
            App.Run(2);
            EventBatch batch = Assert.Single(SamplerServer.EventBatches(server));
            // 50 saved events plus the new "online" one, all sent in one batch.
            Assert.Equal(51, batch.Events.Count);
            Assert.Empty(new GameEventStorage().GetSavedEvents());
        }
    }
}
