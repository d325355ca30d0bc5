/*
 * Tests the store screen and the in-app purchase manager against the launched app.
 * StartReturningUser skips the intro carousel and, online, runs to the pads and returns the
 * server. StoreEvents filters that server's recorded events to those whose type starts with store_
 * plus user_click_buy, each as type=value in arrival order. The tests open the store from each
 * entry point and buy in several states: without payment, online or not, before the store is
 * ready, and with payment refused by validation. One more restores a saved subscription that
 * billing then locks.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using SamplerScripts.Common;
using SamplerScripts.PadScene;
using SamplerScripts.Store;
using SamplerStubs.Server;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class StoreTests
    {
        private const string Weekly = InAppConst.WeeklyPremiumPassId;

        [Theory]
        [InlineData("PAD_SCREEN", "PadScreen/TopBar/PremiumButton")]
        [InlineData("BOTTOM_PREMIUM_BAR", "PadScreen/BottomPremiumBar")]
        [InlineData("CATALOGUE_SCREEN", "PadScreen/TopBar/CatalogueButton", "CatalogueScreen/VipButton")]
        [InlineData("LESSON_LIST_SCREEN", "PadScreen/TopBar/LessonsButton", "LessonListScreen/PremiumButton")]
        public void StoreOpensWithBothPricesAndClosesWithItsEvents(string origin, params string[] taps)
        {
            WebApplication server = StartReturningUser(true);
            foreach (string path in taps)
            {
                App.Tap(path);
                App.Run(1);
            }

            Assert.Equal(ScreenBehaviour.State.Shown, App.Find<StoreScreen>("StoreScreen").GetCurrentState());
            Assert.Equal("2.99 USD", App.Find<Text>("StoreScreen/WeeklyPrice").text);
            Assert.Equal("29.99 USD", App.Find<Text>("StoreScreen/AnnualPrice").text);

            App.Tap("StoreScreen/CloseButton");
            App.Run(2);

            Assert.Equal(ScreenBehaviour.State.Hidden, App.Find<StoreScreen>("StoreScreen").GetCurrentState());
            Assert.Equal(new[] {"store_display=" + origin, "store_dismiss=CLOSE_BUTTON"}, StoreEvents(server));
        }

        [Fact]
        public void UnpaidBuyShowsTheLoaderThenFailsAndTheStoreStaysUsable()
        {
            WebApplication server = StartReturningUser(true);
            App.Tap("PadScreen/TopBar/PremiumButton");
            App.Run(1);

            App.Tap("StoreScreen/BuyAnnualButton");
            // Right after the buy tap, a tap aimed at the close button is caught by the loading
            // screen background, so the loader covers the store while the purchase runs.
            Assert.Equal(App.Find("LoadingScreen/Background"), EventSystem.Tap(App.Find("StoreScreen/CloseButton")));
            App.Run(2);

            Assert.Equal(ScreenBehaviour.State.Hidden, App.Find<LoadingScreen>("LoadingScreen").GetCurrentState());
            Assert.Equal(ScreenBehaviour.State.Shown, App.Find<StoreScreen>("StoreScreen").GetCurrentState());
            // Exactly two events: the store display and the buy click with the annual product,
            // currency and price; the failed purchase adds no further store event.
            Assert.Equal(new[] {"store_display=PAD_SCREEN", "user_click_buy={\"source\":\"STORE\",\"productId\":\"" + InAppConst.AnuallyPremiumPassId + "\",\"currencyCode\":\"USD\",\"price\":29.99}"},
                StoreEvents(server));
            App.Tap("StoreScreen/CloseButton");
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UnpaidOrOfflineBuyAnswersFailureOnceAndHidesTheLoader(bool network)
        {
            StartReturningUser(true);
            // Reachability is set after the launch, so the same unpaid Buy is tried with and
            // without network, and both must report failure exactly once.
            Engine.NetworkReachable = network;
            var results = new List<bool>();

            PadSceneGraph.GetInappManager().Buy(Weekly, result => results.Add(result.IsSuccess));
            App.Run(1);

            Assert.Equal(new[] {false}, results);
            Assert.Equal(ScreenBehaviour.State.Hidden, App.Find<LoadingScreen>("LoadingScreen").GetCurrentState());
            // Offline, the failure also leaves a popup, which choice 1 closes.
            if (!network) MNPopup.Choose(1);
        }

        [Fact]
        public void ABuyBeforeTheStoreIsReadyIsAnsweredOnceItIs()
        {
            App.StartOnline();
            // The engine is stepped only until the pad scene is active, so Buy runs before the
            // store is ready; it must still be answered false within one second.
            File.WriteAllText(Path.Combine(App.DataPath, "intro-carousel-completed"), string.Empty);
            while (Engine.ActiveScene != Host.Scenes.PadScene.Name) Engine.Step(0.02f);
            var results = new List<bool>();

            PadSceneGraph.GetInappManager().Buy(Weekly, result => results.Add(result.IsSuccess));
            App.Run(1);

            Assert.Equal(new[] {false}, results);
        }

        [Fact]
        public void PaidPurchasesRefusedByValidationStayLockedAndEachCallbackHearsOnce()
        {
            StartReturningUser(true);
            var first = new List<bool>();
            var second = new List<bool>();

            // Both buys are preceded by PayNextPurchase, yet validation refuses them: each
            // callback must hear false once, the subscription stays off and the premium button
            // stays visible.
            FakeStore.PayNextPurchase();
            PadSceneGraph.GetInappManager().Buy(Weekly, result => first.Add(result.IsSuccess));
            App.Run(1);
            FakeStore.PayNextPurchase();
            PadSceneGraph.GetInappManager().Buy(Weekly, result => second.Add(result.IsSuccess));
            App.Run(1);

            Assert.Equal(new[] {false}, first);
            Assert.Equal(new[] {false}, second);
            Assert.False(PadSceneGraph.GetInappManager().IsSubscribe());
            Assert.True(App.Find("PadScreen/TopBar/PremiumButton").activeSelf);
        }

        [Fact]
        public void BillingWithoutReceiptsLocksAStoredSubscriptionEverywhere()
        {
            StartReturningUser(false);
            // Written after Start but before the scene loads, so the launch reads the weekly pass
            // as unlocked and the premium GlassCity pack as the last used one.
            File.WriteAllText(Path.Combine(App.DataPath, "unlocked-in-apps"), Weekly);
            File.WriteAllText(Path.Combine(App.DataPath, "last-used_sample_pack_id"), "GlassCity");
            while (Engine.ActiveScene != Host.Scenes.PadScene.Name) Engine.Step(0.02f);
            var locked = new List<string>();
            // Subscribed once the pad scene is active, so it records the locks that happen during
            // the Run below.
            PadSceneGraph.GetInappManager().OnInAppsLockedDelegate += locked.Add;

            // Before Run the stored subscription holds: GlassCity opens and every premium entry
            // point is hidden.
            Assert.True(PadSceneGraph.GetInappManager().IsSubscribe());
            Assert.Equal("GlassCity", PadSceneGraph.GetSampleManager().GetCurrentSamplePackId());
            Assert.False(App.Find("PadScreen/TopBar/PremiumButton").activeSelf);
            Assert.False(App.Find("PadScreen/BottomPremiumBar").activeSelf);
            Assert.False(App.Find("CatalogueScreen/VipButton").activeSelf);
            Assert.False(App.Find("LessonListScreen/PremiumButton").activeSelf);

            App.Run(1);

            // After one second of billing with no receipts, both passes are locked in this order,
            // the pack falls back to Dafting, every premium entry shows again and the unlocked
            // file is left blank.
            Assert.Equal(new[] {Weekly, InAppConst.AnuallyPremiumPassId}, locked);
            Assert.False(PadSceneGraph.GetInappManager().IsSubscribe());
            Assert.Equal("Dafting", PadSceneGraph.GetSampleManager().GetCurrentSamplePackId());
            Assert.True(App.Find("PadScreen/TopBar/PremiumButton").activeSelf);
            Assert.True(App.Find("PadScreen/BottomPremiumBar").activeSelf);
            Assert.True(App.Find("CatalogueScreen/VipButton").activeSelf);
            Assert.True(App.Find("LessonListScreen/PremiumButton").activeSelf);
            Assert.Empty(File.ReadAllText(Path.Combine(App.DataPath, "unlocked-in-apps")).Trim());
        }

        /// <summary>A launch past the intro carousel; online, the server's recorded events start empty once the pads show.</summary>
        private static WebApplication StartReturningUser(bool online)
        {
            if (online) App.StartOnline();
            else App.Start();
            File.WriteAllText(Path.Combine(App.DataPath, "intro-carousel-completed"), string.Empty);
            // Offline there is no server, so null comes back before any Run and the caller steps
            // the engine itself.
            if (!online) return null;
            App.Run(3);
            return App.Server;
        }

        private static string[] StoreEvents(WebApplication server)
        {
            return SamplerServer.EventBatches(server).SelectMany(b => b.Events)
                .Where(e => e.Type.StartsWith("store_") || e.Type == "user_click_buy")
                .Select(e => e.Type + "=" + e.Value).ToArray();
        }
    }
}
