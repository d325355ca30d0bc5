using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Rating;
using SamplerScripts.Catalogue;
using SamplerScripts.Common;
using SamplerScripts.InHouseAds;
using SamplerScripts.PadScene;
using SamplerScripts.Store;
using SamplerStubs.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class CatalogueTests
    {
        private const string Item = "CatalogueScreen/List/Content/CatalogueItem(Clone)";
        private const string Carousel = "IntroCarouselScreen(Clone)";

        [Fact]
        public void CatalogueListsThePacksPreviewsOneAndPlaysOne()
        {
            LaunchAfterIntro();
            App.Tap("PadScreen/TopBar/CatalogueButton");
            App.Run(1);

            // The server's order, the downloaded pack marked new, the premium pack locked.
            Assert.Equal(new[] {"Night Drift", "Tide Pool", "Glass City"}, Enumerable.Range(0, 3).Select(i => App.Find<Text>(Item + "[" + i + "]/Title").text));
            Assert.Equal("Lo-Fi", App.Find<Text>(Item + "[1]/Genre").text);
            Assert.All(Enumerable.Range(0, 3), i => Assert.NotNull(App.Find<Image>(Item + "[" + i + "]/Cover").sprite));
            Assert.True(App.Find<Image>(Item + "[0]/CurrentIndicator").enabled);
            Assert.False(App.Find<Image>(Item + "[1]/CurrentIndicator").enabled);
            Assert.True(App.Find(Item + "[1]/New").activeSelf);
            Assert.True(App.Find(Item + "[1]/LessonButton").activeSelf);
            Assert.False(App.Find(Item + "[2]/PlayButton").activeSelf);
            Assert.True(App.Find(Item + "[2]/GetPremiumButton").activeSelf);

            // The preview plays for the pack's preview length (4 s).
            App.Tap(Item + "[0]/PreviewButton");
            App.Run(1);
            Assert.Equal("preview-playing", App.Find<Image>(Item + "[0]/Preview/Indicator").sprite.name);
            App.Run(3.5f);
            Assert.Equal("preview-stopped", App.Find<Image>(Item + "[0]/Preview/Indicator").sprite.name);

            App.Tap(Item + "[1]/PreviewButton");
            App.Run(1);
            // Read before the tap so the check below proves that exactly one load was counted.
            int loaded = StatisticsImpl.Instance.GetNbSamplePackLoaded();
            // Reading App.Server clears the recorded batches, so the event check below sees only
            // what this tap sent.
            WebApplication server = App.Server;
            App.Tap(Item + "[1]/PlayButton");
            // 2 s is longer than the 1.5 s batching delay, so the load event has already reached
            // the server.
            App.Run(2);
            Assert.Null(PadSceneGraph.GetPreviewManager().GetSamplePackInPreview());
            Assert.Equal("TidePool", PadSceneGraph.GetSampleManager().GetCurrentSamplePackId());
            Assert.Equal(loaded + 1, StatisticsImpl.Instance.GetNbSamplePackLoaded());
            Assert.Contains(SamplerServer.EventBatches(server).SelectMany(b => b.Events), e => e.Type == "load_sample_pack_on_pad_screen" && e.Value == "TidePool");
            Assert.Equal(ScreenBehaviour.State.Hidden, App.Find<CatalogueScreen>("CatalogueScreen").GetCurrentState());

            App.Tap("PadScreen/TopBar/CatalogueButton");
            App.Run(1);
            App.Tap("CatalogueScreen/BackButton");
            App.Run(1);
            Assert.Equal(ScreenBehaviour.State.Hidden, App.Find<CatalogueScreen>("CatalogueScreen").GetCurrentState());
        }

        [Fact]
        public void GetPremiumUnlocksThePackForTheSessionAfterARewardedVideoAndVipOpensTheStore()
        {
            LaunchAfterIntro();
            App.Tap("PadScreen/TopBar/CatalogueButton");
            App.Run(1);
            App.Tap(Item + "[2]/GetPremiumButton");
            App.Run(1);
            Assert.Equal("GlassCity", PadSceneGraph.GetSampleManager().GetCurrentSamplePackId());
            Assert.Equal(ScreenBehaviour.State.Hidden, App.Find<CatalogueScreen>("CatalogueScreen").GetCurrentState());

            App.Tap("PadScreen/TopBar/CatalogueButton");
            App.Run(1);
            // The unlock also shows in the catalogue: the play button of the premium item now
            // appears.
            Assert.True(App.Find(Item + "[2]/PlayButton").activeSelf);
            WebApplication server = App.Server;
            App.Tap("CatalogueScreen/VipButton");
            App.Run(2);
            Assert.Equal(ScreenBehaviour.State.Shown, App.Find<StoreScreen>("StoreScreen").GetCurrentState());
            Assert.Contains(SamplerServer.EventBatches(server).SelectMany(b => b.Events), e => e.Type == "store_display" && e.Value == "CATALOGUE_SCREEN");

            // A new launch on the same data relocks the pack, which shows that the unlock lasts
            // only for the session.
            App.Restart(SamplerServer.Address(server));
            App.Run(3);
            Assert.False(PadSceneGraph.GetSampleManager().IsSamplePackUnlocked(PadSceneGraph.GetSampleManager().GetSamplePack("GlassCity")));
        }

        [Fact]
        public void GetPremiumWithoutNetworkLeavesThePackLocked()
        {
            LaunchAfterIntro();
            Engine.NetworkReachable = false;
            App.Tap("PadScreen/TopBar/CatalogueButton");
            App.Run(1);
            App.Tap(Item + "[2]/GetPremiumButton");
            App.Run(1);

            // The pack is not switched, no loading screen stays open and the catalogue remains on
            // screen.
            Assert.Equal("Dafting", PadSceneGraph.GetSampleManager().GetCurrentSamplePackId());
            Assert.False(App.Find(Item + "[2]/PlayButton").activeSelf);
            Assert.Equal(ScreenBehaviour.State.Hidden, App.Find<LoadingScreen>("LoadingScreen").GetCurrentState());
            Assert.Equal(ScreenBehaviour.State.Shown, App.Find<CatalogueScreen>("CatalogueScreen").GetCurrentState());
        }

        [Fact]
        public void AnInHouseAdShowsOnOpeningTheCatalogueAtMostOnceIn30Seconds()
        {
            LaunchAfterIntro();
            // No ad on the first opening. After 30 s more (33 s since that opening) a store ad
            // shows. An immediate reopening, about 3 s later, shows none.
            Assert.Null(OpenCatalogue());
            App.Run(30);
            Assert.Equal("store", OpenCatalogue());
            Assert.Null(OpenCatalogue());
            App.Run(30);
            Assert.Equal("store", OpenCatalogue());
        }

        [Fact]
        public void NoInHouseAdWithoutNetwork()
        {
            LaunchAfterIntro();
            Engine.NetworkReachable = false;
            App.Run(30);
            Assert.Null(OpenCatalogue());
        }

        [Fact]
        public void TheFirstFiveAdsAreStoreAdsCountedAcrossLaunchesThenInterstitials()
        {
            LaunchAfterIntro();
            // Three store ads in the first launch, each one 30 s after the previous opening.
            for (int i = 0; i < 3; i++)
            {
                App.Run(30);
                Assert.Equal("store", OpenCatalogue());
            }

            App.Restart(SamplerServer.Address(App.Server));
            // Two more after the restart make five in total. The sixth, below, is an interstitial,
            // so the count carried over from the first launch.
            for (int i = 0; i < 2; i++)
            {
                App.Run(33);
                Assert.Equal("store", OpenCatalogue());
            }

            App.Run(30);
            Assert.Equal("interstitial", OpenCatalogue());
        }

        [Theory]
        [InlineData("deployed", "store")]
        [InlineData("dev", "store")]
        [InlineData("review", "interstitial")]
        [InlineData(null, "interstitial")]
        public async Task TheAppStatusFromTheServerChoosesTheAd(string status, string ad)
        {
            LaunchAfterIntro();
            // A remote config server answering this status for android (none: an error).
            string data = Directory.CreateTempSubdirectory("sampler-status-").FullName;
            // Start throws without settings.json in the folder, so it is copied from the default
            // data.
            File.Copy(Path.Combine(SamplerServer.DefaultDataFolder(), "settings.json"), Path.Combine(data, "settings.json"));
            // With "{}" there is no entry for android, so the server answers 404 and the app gets
            // no status.
            File.WriteAllText(Path.Combine(data, "remote-config-learning-sampler.json"), status == null ? "{}" : "{\"android\": {\"*\": \"" + status + "\"}}");
            // Port 0 lets the system pick a free port, so this server runs beside the shared one.
            WebApplication server = SamplerServer.Start("http://127.0.0.1:0", data);
            try
            {
                App.Restart(SamplerServer.Address(server));
                App.Run(33);
                Assert.Equal(ad, OpenCatalogue());
            }
            finally
            {
                // In finally, so the extra server stops and its folder goes even when the
                // assertion fails.
                await server.DisposeAsync();
                Directory.Delete(data, true);
            }
        }

        [Fact]
        public void AnInterstitialThatFailsToLoadClosesItsLoader()
        {
            LaunchAfterIntro();
            // Launched without network, then online: the app status is unknown, so the ad is an
            // interstitial, and the network drops while it loads.
            App.Restart();
            Engine.NetworkReachable = true;
            App.Run(33);
            App.Tap("PadScreen/TopBar/CatalogueButton");
            // Checked right after the tap with no time run, while the interstitial is still
            // loading.
            Assert.True(App.Find("InHouseAdsScreen/Loading").activeSelf);
            Engine.NetworkReachable = false;
            App.Run(1);
            Assert.Equal(ScreenBehaviour.State.Hidden, App.Find<InHouseAdsScreen>("InHouseAdsScreen").GetCurrentState());
        }

        /// <summary>A new user's first launch, online, through the intro carousel to the pads.</summary>
        private static void LaunchAfterIntro()
        {
            App.StartOnline();
            App.Run(3);
            // Three Next taps go through the carousel, then Continue, then the free-trial pop-up
            // is declined.
            for (int i = 0; i < 3; i++)
            {
                App.Tap(Carousel + "/NextButton");
                App.Run(1);
            }

            App.Tap(Carousel + "/ContinueButton");
            App.Run(1);
            App.Tap(Carousel + "/FreeTrialPopUp/NegativeButton");
            App.Run(1);
        }

        /// <summary>
        /// Opens the catalogue from the pads and tells which in-house ad came over it ("store",
        /// "interstitial" or null), then closes the ad and the catalogue.
        /// </summary>
        private static string OpenCatalogue()
        {
            App.Tap("PadScreen/TopBar/CatalogueButton");
            // The ad is classified before any time runs, from the state the tap left.
            string ad = App.Find<InHouseAdsScreen>("InHouseAdsScreen").GetCurrentState() == ScreenBehaviour.State.Hidden ? null
                : App.Find("InHouseAdsScreen/StoreAd").activeSelf ? "store" : "interstitial";
            App.Run(1);
            // Only the store ad is closed by a tap. Any other ad has to close on its own during
            // the next second, or the assertion below fails.
            if (ad == "store") App.Tap("InHouseAdsScreen/StoreAd/BackButton");
            App.Run(1);
            Assert.Equal(ScreenBehaviour.State.Hidden, App.Find<InHouseAdsScreen>("InHouseAdsScreen").GetCurrentState());
            App.Tap("CatalogueScreen/BackButton");
            App.Run(1);
            return ad;
        }
    }
}
