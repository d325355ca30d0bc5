/*
 * Checks the intro carousel and the A/B variation that picks its slide images, through the app
 * host and the sampler server. The chosen variation is read back from the "variation-storage" JSON
 * file in the app data path. Events the server received are flattened from its recorded batches.
 * Tap and Swipe each run the engine one second so page fades finish before assertions read alpha
 * values. Several tests write a storage file and then call App.Restart on the same server address.
 * The file written before the restart is therefore what the next launch reads.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using BRAROTIA.GameEvent;
using Host;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SamplerScripts.IntroCarousel;
using SamplerStubs.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class IntroCarouselTests
    {
        /// <summary>
        /// Every carousel path is rooted at the instantiated screen, whose object name carries the
        /// "(Clone)" suffix Unity gives to instances.
        /// </summary>
        private const string Carousel = "IntroCarouselScreen(Clone)";

        private static VariationStorageContainer StoredVariation()
        {
            // File.ReadAllText throws if the app has not written the file yet, so each caller runs
            // the app for some seconds first.
            return JsonConvert.DeserializeObject<VariationStorageContainer>(File.ReadAllText(Path.Combine(App.DataPath, "variation-storage")));
        }

        /// <summary>What the A/B server answers for this installation.</summary>
        private static string ServerVariation(WebApplication server)
        {
            // The installation id comes from the running sender, so the request asks the server
            // about this same installation and its answer can be set against what the app stored.
            string body = "{\"installation_id\":\"" + GameEventSender.Instance().InstallationId + "\",\"abtest_key\":\"carousel_0001\",\"device_type\":\"android\"}";
            using var client = new HttpClient();
            // Both the post and the body read block on Result; the answer is parsed as a JSON
            // object below.
            string answer = client.PostAsync(SamplerServer.Address(server) + "/v1", new StringContent(body, Encoding.UTF8)).Result.Content.ReadAsStringAsync().Result;
            // The explicit cast yields null when the answer has no "key" property.
            return (string) JObject.Parse(answer)["key"];
        }

        private static List<AnalyticsEvent> Events(WebApplication server)
        {
            // Order follows the batches, then the events inside each batch; callers only search or
            // count, so order does not matter to them.
            return SamplerServer.EventBatches(server).SelectMany(b => b.Events).ToList();
        }

        private static void Tap(string button)
        {
            App.Tap(Carousel + "/" + button);
            // One second lets the tapped transition finish before the caller asserts.
            App.Run(1);
        }

        private static void Swipe(bool left)
        {
            // A swipe with left true advances a page: Page1 to Page2 in the swipe test, while
            // false goes back.
            Touchscreen.Swipe(left);
            App.Run(1);
        }

        private static bool Active(string path)
        {
            // activeInHierarchy is false when any parent is inactive, so this reports what is
            // actually shown.
            return App.Find(Carousel + "/" + path).activeInHierarchy;
        }

        private static float Alpha(string page)
        {
            // Pages fade through their CanvasGroup: the current page reaches alpha 1 and the
            // others 0.
            return App.Find<CanvasGroup>(Carousel + "/Descriptions/" + page).alpha;
        }

        /// <summary>A first launch online, then a restart with the config storage as the weekly featured track manager writes it.</summary>
        private static void RestartWithConfig(WebApplication server, bool hasWonSubscription, bool fourthSlideDisabled)
        {
            // The first online launch creates the data directory and the storage files that are
            // overwritten next.
            App.StartOnline();
            App.Run(3);
            // Two lines with the booleans as C# prints them, "True" or "False", for example
            // "False\nTrue\n" for the path without a purchase page.
            File.WriteAllText(Path.Combine(App.DataPath, "config-storage"), hasWonSubscription + "\n" + fourthSlideDisabled + "\n");
            // The restart on the same server makes the next launch read the file just written.
            App.Restart(SamplerServer.Address(server));
            App.Run(3);
        }

        [Fact]
        public void TheServerVariationIsStoredAndAttachedToLaterEvents()
        {
            WebApplication server = App.Server;
            App.StartOnline();
            App.Run(5);

            VariationStorageContainer stored = StoredVariation();
            // The server is asked again for this installation, so equality holds only while its
            // answer for an installation stays the same between calls.
            Assert.Equal(ServerVariation(server), stored.SelectedVariation);
            Assert.Equal("carousel_0001", stored.AbTestKey);
            Assert.False(stored.IsLocal);
            AnalyticsEvent start = Events(server).Single(e => e.Type == "application_start");
            // The abtests text is matched literally, including the space after the comma.
            Assert.Contains("\"abtest_key\":\"carousel_0001\", \"variation\":\"" + stored.SelectedVariation + "\"", start.AbTests);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AVariationThisPlatformDoesNotKnowIsStoredAsLocalControlAndTheAppGoesOn()
        {
            // A private data directory whose settings offer, for this key on android, only a
            // variation the app has no slides for.
            string data = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(data, "settings.json"), "{\"AbTests\":{\"carousel_0001\":{\"android\":[\"carousel_image\"]}}}");
            // Port 0 lets the operating system pick a free port; the using block stops this server
            // once the app has run five seconds.
            using (WebApplication server = SamplerServer.Start("http://127.0.0.1:0", data))
            {
                App.Start(SamplerServer.Address(server));
                App.Run(5);
            }

            // The temporary data is deleted only after the server that read it has been disposed.
            Directory.Delete(data, true);
            VariationStorageContainer stored = StoredVariation();
            Assert.Equal("control", stored.SelectedVariation);
            Assert.True(stored.IsLocal);
            // The app does not stop on the unknown variation; it goes on to the pad scene.
            Assert.Equal(Host.Scenes.PadScene.Name, Engine.ActiveScene);
        }

        [Fact]
        public void WithoutNetworkControlIsStoredAsLocalAndNotAttached()
        {
            // Start with no server address gives the app no network, so no answer can arrive.
            App.Start();
            App.Run(3);

            VariationStorageContainer stored = StoredVariation();
            Assert.Equal("control", stored.SelectedVariation);
            Assert.True(stored.IsLocal);
            // Without network the event is never sent; it stays in local storage, where
            // GameEventStorage reads it back.
            EventPayload start = new GameEventStorage().GetSavedEvents().Single(e => e.event_type == "application_start");
            Assert.Null(start.abtests);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AStoredVariationIsReusedAndPicksTheSlideImages()
        {
            WebApplication server = App.Server;
            App.StartOnline();
            App.Run(3);
            // Picks the first variation that differs from the stored one. The restart then proves
            // the stored file, not a new server answer, decides.
            string other = new[] {"control", "carousel_image_001", "carousel_image_002"}.First(v => v != StoredVariation().SelectedVariation);
            // The false argument marks the planted variation as not local, like one the server
            // gave.
            File.WriteAllText(Path.Combine(App.DataPath, "variation-storage"), JsonConvert.SerializeObject(new VariationStorageContainer("carousel_0001", other, false)));

            App.Restart(SamplerServer.Address(server));
            App.Run(3);

            Assert.Equal(other, StoredVariation().SelectedVariation);
            // Worked mapping: "control" gives sprite 1, "carousel_image_001" 2 and
            // "carousel_image_002" 3, so for example "Slide1-image-2".
            int sprite = other == "control" ? 1 : other == "carousel_image_001" ? 2 : 3;
            Assert.Equal("Slide1-image-" + sprite, App.Find<Image>(Carousel + "/Carousel/Content/Slide1").sprite.name);
            // With a variation image in place, the slide's video player stays disabled.
            Assert.False(App.Find<UnityEngine.Video.VideoPlayer>(Carousel + "/Carousel/Content/Slide1").enabled);
        }

        [Fact]
        public void ASwipeCountsTheTravelSinceTouchDownNotEachStep()
        {
            App.Start();
            App.Run(3);
            float x = Screen.width / 2f;
            Touch At(float position, TouchPhase phase) => new Touch {fingerId = 0, position = new Vector2(position, 100), phase = phase};

            // Each Moved frame travels only 10 units, while the total from the Began position
            // reaches 20. Page2 at full alpha shows the page changed on the travel since touch
            // down.
            Input.QueueTouches(new[] {At(x, TouchPhase.Began)}, new[] {At(x - 10, TouchPhase.Moved)}, new[] {At(x - 20, TouchPhase.Moved)}, new[] {At(x - 20, TouchPhase.Ended)});
            App.Run(1);

            Assert.Equal(1, Alpha("Page2"));
        }

        [Fact]
        public void SwipesAndNextLeadToThePurchaseSlideWhereBuyFailsUnpaid()
        {
            WebApplication server = App.Server;
            App.StartOnline();
            App.Run(3);
            Assert.Equal(1, Alpha("Page1"));

            Swipe(true);
            Assert.Equal(1, Alpha("Page2"));
            Assert.Equal(0, Alpha("Page1"));
            Assert.Equal("OK", App.Find<Text>(Carousel + "/NextButton/Label").text);
            Assert.Equal(Color.white, App.Find<Image>(Carousel + "/Pager/Dot2").color);
            Assert.Equal(Color.gray, App.Find<Image>(Carousel + "/Pager/Dot1").color);

            // Next reaches Page3, the backward swipe returns to Page2 and the forward swipe comes
            // back to Page3.
            Tap("NextButton");
            Swipe(false);
            Swipe(true);
            Assert.Equal(1, Alpha("Page3"));
            Assert.Equal("GOT IT", App.Find<Text>(Carousel + "/NextButton/Label").text);

            Tap("NextButton");
            Assert.Equal(1, Alpha("Page4"));
            Assert.True(Active("PurchaseButton"));
            Assert.True(Active("ContinueButton"));
            // On the purchase slide the Next button and the pager give way to the purchase and
            // continue buttons.
            Assert.False(Active("NextButton"));
            Assert.False(Active("Pager"));

            Tap("PurchaseButton");
            // Buying without payment fails with this popup message.
            Assert.Equal("Could not complete transaction.", MNPopup.Shown.Message);
            // Choosing option 1 closes the popup; the carousel must still exist afterwards.
            MNPopup.Choose(1);
            Assert.NotNull(Engine.Find(Carousel));
            App.Run(2);

            List<AnalyticsEvent> events = Events(server);
            // Page2 is shown twice in this test, yet each display event, including the
            // second-slide one, must reach the server once.
            foreach (string type in new[] {"intro_carousel_display", "intro_carousel_display_second_slide", "intro_carousel_display_third_slide", "subscription_slide_app_launch_display"})
            {
                Assert.Single(events, e => e.Type == type);
            }

            Assert.Contains(events, e => e.Type == "user_click_buy" && e.Value.Contains("INTRO_CAROUSEL"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void BuyingOfflineShowsTheNoInternetAndErrorPopupsAndKeepsTheCarousel()
        {
            App.StartOnline();
            App.Run(3);
            Tap("NextButton");
            Tap("NextButton");
            Tap("NextButton");
            // Network off only now, after the carousel reached the purchase slide online.
            Engine.NetworkReachable = false;
            TextWriter console = System.Console.Out;
            var output = new StringWriter();
            // Popups are written to the console as "Popup: ..." lines, so the console is captured;
            // the finally block restores it even if a tap throws.
            System.Console.SetOut(output);
            try
            {
                Tap("PurchaseButton");
                Tap("ContinueButton");
                Tap("FreeTrialPopUp/PositiveButton");
            }
            finally
            {
                System.Console.SetOut(console);
            }

            // Lines are split on '\n' only, so a trailing '\r' would stay on a line; StartsWith
            // still matches.
            string[] popups = output.ToString().Split('\n').Where(l => l.StartsWith("Popup: ")).ToArray();
            // Two purchase attempts, the purchase button and the free-trial positive button, each
            // show the no-internet popup and the error popup, hence two of each.
            Assert.Equal(2, popups.Count(l => l.StartsWith("Popup: No internet connection")));
            Assert.Equal(2, popups.Count(l => l.StartsWith("Popup: Error - Could not complete transaction.")));
            Assert.NotNull(Engine.Find(Carousel));
            Assert.Empty(Engine.Errors);
        }

        /// <summary>
        /// Each row gives the exit route, the event type it must send and the expected "value"
        /// field of that event's JSON; the empty string is the value for the close without a
        /// purchase page.
        /// </summary>
        public static IEnumerable<object[]> Exits()
        {
            yield return new object[] {"FreeTrialPopupNegative", "subscription_slide_app_launch_dismiss", "FREE_TRIAL_POPUP_NEGATIVE"};
            yield return new object[] {"WithoutPurchasePage", "last_carousel_slide_close_to_main_interface", ""};
            yield return new object[] {"FreePremiumVersion", "subscription_slide_app_launch_dismiss", "CLOSE_BUTTON"};
        }

        [Theory]
        [MemberData(nameof(Exits))]
        public void EveryExitClosesTheCarouselForGood(string exit, string eventType, string eventValue)
        {
            WebApplication server = App.Server;
            switch (exit)
            {
                case "FreeTrialPopupNegative":
                    App.StartOnline();
                    App.Run(3);
                    Tap("NextButton");
                    Tap("NextButton");
                    Tap("NextButton");
                    Tap("ContinueButton");
                    Assert.True(Active("FreeTrialPopUp"));
                    // The positive button attempts a purchase, which fails unpaid like the
                    // purchase button.
                    Tap("FreeTrialPopUp/PositiveButton");
                    Assert.Equal("Could not complete transaction.", MNPopup.Shown.Message);
                    MNPopup.Choose(1);
                    Tap("FreeTrialPopUp/NegativeButton");
                    break;
                case "WithoutPurchasePage":
                    // No won subscription and the fourth slide disabled: the third slide is the
                    // last, shows "GOT IT" and closes the carousel.
                    RestartWithConfig(server, false, true);
                    Tap("NextButton");
                    Tap("NextButton");
                    Assert.Equal("GOT IT", App.Find<Text>(Carousel + "/NextButton/Label").text);
                    Tap("NextButton");
                    break;
                case "FreePremiumVersion":
                    // A won subscription: the fourth slide is the free premium page, with no
                    // purchase button.
                    RestartWithConfig(server, true, false);
                    Tap("NextButton");
                    Tap("NextButton");
                    Tap("NextButton");
                    Assert.Equal(1, Alpha("FreePremium"));
                    Assert.False(Active("PurchaseButton"));
                    Tap("AccessPremiumButton");
                    break;
            }

            // Checked before running further: the exit closes the carousel at once.
            Assert.Null(Engine.Find(Carousel));
            App.Run(2);
            // For a string token, JToken.ToString returns the raw text without quotes, so it
            // compares directly with the expected value.
            Assert.Contains(Events(server), e => e.Type == eventType && JObject.Parse(e.Value)["value"].ToString() == eventValue);
            Assert.Empty(Engine.Errors);

            // After a restart on the same server the carousel stays closed, which shows the exit
            // was persisted.
            App.Restart(SamplerServer.Address(server));
            App.Run(3);
            Assert.Null(Engine.Find(Carousel));
        }
    }
}
