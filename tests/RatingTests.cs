/*
 * Tests when the rating dialog appears and what its buttons do, both end to end and through the
 * rule check alone. SecondLaunchAfterPackLoads runs a first online launch, marks the carousel
 * done, adds pack loads to the statistics and restarts against the same server, so the second
 * launch sees two launches and the given count. LoadPack then adds one more load through the
 * catalogue. Events flattens the batches the server received into a comma-joined list of event
 * types. The Rules table feeds RatingRulesDecideTheDisplay with hand-set Counts and a ConfigFlags
 * that carries only the won-subscription flag.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Config;
using Microsoft.AspNetCore.Builder;
using Rating;
using SamplerScripts.IntroCarousel;
using SamplerStubs.Server;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RatingTests
    {
        private const string StoreUrl = "https://play.google.com/store/apps/details?id=com.brarotia.sampler";

        /// <summary>A second launch online, the carousel done, with the given pack loads counted before.</summary>
        private static void SecondLaunchAfterPackLoads(int packLoads)
        {
            App.StartOnline();
            App.Run(3);
            new IntroCarouselStorage().OnIntroCarouselCompleted();
            // The increments go straight to the statistics singleton; the launch count of 2
            // asserted after the restart shows that the statistics carry over.
            for (int i = 0; i < packLoads; i++) StatisticsImpl.Instance.IncrementNbSamplePackLoaded();
            // Kept in a static field so Events can read the batches that this server received
            // after the restart.
            s_Server = App.Server;
            App.Restart(SamplerServer.Address(s_Server));
            App.Run(3);
        }

        private static WebApplication s_Server;

        private static void LoadPack(int item)
        {
            App.Tap("PadScreen/TopBar/CatalogueButton");
            App.Run(0.5f);
            App.Tap("CatalogueScreen/List/Content/CatalogueItem(Clone)[" + item + "]/PlayButton");
            App.Run(1.5f);
        }

        /// <summary>
        /// The dialog counts as shown when its canvas is enabled.
        /// </summary>
        private static bool DialogShown => App.Find<Canvas>("RatingDialog").enabled;

        private static string Events => string.Join(",", SamplerServer.EventBatches(s_Server).SelectMany(b => b.Events).Select(e => e.Type));

        [Fact]
        public void AfterEnoughPackLoadsOnASecondLaunchTheDialogShowsAndRateOpensTheStorePage()
        {
            // 14 loads before the restart plus the one in LoadPack make 15, the pack threshold the
            // Rules table gives a non-subscriber on a second launch.
            SecondLaunchAfterPackLoads(14);
            Assert.Equal(2, StatisticsImpl.Instance.GetNumberAppLaunches());

            LoadPack(1);
            Assert.True(DialogShown);

            App.Tap("RatingDialog/RateButton");
            App.Run(2);
            Assert.False(DialogShown);
            Assert.Equal(new[] {StoreUrl}, Engine.OpenedUrls);
            // The rating statistics file is checked as JSON text: one request shown and one
            // accepted for this version.
            Assert.Contains("\"NumRatingRequestForThisVersion\":1,\"NumRatingAcceptedForThisVersion\":1", File.ReadAllText(Path.Combine(App.DataPath, "ratingStatistics.dat")));
            Assert.Contains("custom_rating_popup_displayed", Events);
            Assert.Contains("custom_rating_popup_click_ok", Events);
        }

        [Fact]
        public void NoThanksHidesTheDialogInTheSystemLanguageAndItShowsOncePerSession()
        {
            // The UI culture is switched to French and restored in finally, so the dialog texts
            // follow the system language and later tests keep the previous culture.
            CultureInfo culture = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            try
            {
                SecondLaunchAfterPackLoads(14);
                LoadPack(1);
                Assert.Equal("Vous aimez Sampler?", App.Find<UnityEngine.UI.Text>("RatingDialog/Title").text);
                Assert.Equal("Pas maintenant, merci", App.Find<UnityEngine.UI.Text>("RatingDialog/DismissButton/Label").text);

                App.Tap("RatingDialog/DismissButton");
                App.Run(2);
                Assert.False(DialogShown);
                Assert.Empty(Engine.OpenedUrls);
                Assert.Equal(0, StatisticsImpl.Instance.GetNumRatingRequestAcceptedForCurrentAppVersion());
                Assert.Contains("custom_rating_popup_click_no_thanks", Events);

                // The second load in the same session passes the pack threshold again, yet the
                // dialog stays hidden and the display count stays at 1, the once-a-session rule.
                LoadPack(0);
                Assert.False(DialogShown);
                Assert.Equal(1, StatisticsImpl.Instance.GetNumRatingRequestDisplayForCurrentAppVersion());
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void ANewAppVersionResetsTheRatingCountsAtLaunch()
        {
            App.Start();
            // Statistics saved by version 0.9.0 with five launches and three rating requests;
            // after the restart the launches count 6 and the pack loads stay at 20, while both
            // rating counts reset to 0 and the saved version becomes 1.0.0.
            File.WriteAllText(Path.Combine(App.DataPath, "baseStatistics.dat"), "{\"AppLaunches\":5,\"NbSamplePackLoaded\":20,\"LastLaunchAppVersion\":\"0.9.0\"}");
            File.WriteAllText(Path.Combine(App.DataPath, "ratingStatistics.dat"), "{\"NumRatingRequestForThisVersion\":3,\"NumRatingAcceptedForThisVersion\":1}");
            App.Restart();

            Assert.Equal(6, StatisticsImpl.Instance.GetNumberAppLaunches());
            Assert.Equal(20, StatisticsImpl.Instance.GetNbSamplePackLoaded());
            Assert.Equal(0, StatisticsImpl.Instance.GetNumRatingRequestDisplayForCurrentAppVersion());
            Assert.Equal(0, StatisticsImpl.Instance.GetNumRatingRequestAcceptedForCurrentAppVersion());
            Assert.Contains("\"LastLaunchAppVersion\":\"1.0.0\"", File.ReadAllText(Path.Combine(App.DataPath, "baseStatistics.dat")));
        }

        /// <summary>
        /// Each row is counts, wonSubscription, subscribed and the expected display, and each row
        /// sits at the edge of a rule; for example, 14 packs with 2 launches is one short of 15 and
        /// must not show.
        /// </summary>
        public static TheoryData<Counts, bool, bool, bool> Rules => new TheoryData<Counts, bool, bool, bool>
        {
            // free version (won subscription): 1 game or 4 packs, launches not counted
            {new Counts {Launches = 1, Packs = 4}, true, false, true},
            {new Counts {Launches = 1, Games = 1}, true, false, true},
            {new Counts {Launches = 5, Packs = 3}, true, false, false},
            // subscriber: 1 game or 15 packs, and 2 launches
            {new Counts {Launches = 2, Games = 1}, false, true, true},
            {new Counts {Launches = 2, Packs = 15}, false, true, true},
            {new Counts {Launches = 1, Games = 1}, false, true, false},
            {new Counts {Launches = 2, Packs = 14}, false, true, false},
            // non-subscriber: 10 games or 15 packs, and 2 launches
            {new Counts {Launches = 2, Games = 10}, false, false, true},
            {new Counts {Launches = 2, Games = 9, Packs = 14}, false, false, false},
            {new Counts {Launches = 1, Packs = 15}, false, false, false},
            // common: once a session, none after an acceptance, at most 3 displays a version
            {new Counts {Launches = 2, Packs = 15, ShownThisSession = true}, false, false, false},
            {new Counts {Launches = 2, Packs = 15, Accepted = 1}, false, false, false},
            {new Counts {Launches = 2, Packs = 15, Displays = 2}, false, false, true},
            {new Counts {Launches = 2, Packs = 15, Displays = 3}, false, false, false},
        };

        [Theory]
        [MemberData(nameof(Rules))]
        public void RatingRulesDecideTheDisplay(Counts counts, bool wonSubscription, bool subscribed, bool display)
        {
            // Counts is passed as the statistics, so the rule sees exactly the numbers of the row.
            Assert.Equal(display, RatingRules.ShouldDisplayRatingRequest(counts, new ConfigFlags(wonSubscription), subscribed));
        }

        /// <summary>
        /// A Statistics implementation backed by public fields, so each rule row sets its counts
        /// directly; each increment and getter only touches its own field.
        /// </summary>
        public class Counts : Statistics
        {
            public int Launches, Games, Packs, Displays, Accepted;
            public bool ShownThisSession;

            public void IncrementNumAppLaunches() => Launches++;
            public int GetNumberAppLaunches() => Launches;
            public void IncrementTotalNumberOfGames() => Games++;
            public int GetTotalNumberOfGames() => Games;
            public void IncrementNbSamplePackLoaded() => Packs++;
            public int GetNbSamplePackLoaded() => Packs;
            public void IncrementNumRatingRequestDisplay() => Displays++;
            public int GetNumRatingRequestDisplayForCurrentAppVersion() => Displays;
            public bool GetDidDisplayRatingRequestThisSession() => ShownThisSession;
            public void SetDidDisplayRatingRequestThisSession(bool didDisplay) => ShownThisSession = didDisplay;
            public void IncrementNumRatingRequestAccepted() => Accepted++;
            public int GetNumRatingRequestAcceptedForCurrentAppVersion() => Accepted;
        }

        /// <summary>
        /// Config storage whose GetConfig builds a new container from the won-subscription flag on
        /// each call; SaveConfig discards what it receives.
        /// </summary>
        private class ConfigFlags : ConfigStorageContainer.ConfigStorage
        {
            private readonly bool _wonSubscription;

            public ConfigFlags(bool wonSubscription) => _wonSubscription = wonSubscription;

            public void SaveConfig(ConfigStorageContainer config)
            {
            }

            public ConfigStorageContainer GetConfig() => new ConfigStorageContainer(_wonSubscription);
        }
    }
}
