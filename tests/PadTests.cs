/*
 * Drives the launched app through taps and timed runs to check the pad screen: which samples start
 * and stop, which pads light, deck switching, which pack is current after a start, the new state
 * of packs, and pads disabled by a lesson. Each test first calls StartOnThePads. It starts the
 * app, writes the files the launch reads, runs three seconds and only then subscribes to the
 * sample manager, so _started and _stopped hold sample ids in event order from that point on. Pad
 * builds the scene path that Tap, SampleOn and Lit all share.
 */
using System.Collections.Generic;
using System.IO;
using SamplerScripts.ApplicationPackage;
using SamplerScripts.Pad;
using SamplerScripts.PadScene;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PadTests
    {
        /// <summary>
        /// xUnit builds a new test class instance for each test, so both lists start empty in every
        /// test; the asserts compare them with exact ordered arrays.
        /// </summary>
        private readonly List<string> _started = new List<string>();
        private readonly List<string> _stopped = new List<string>();

        /// <summary>
        /// A launch on the pads, the intro carousel already completed; the last used pack id, if
        /// given, is the one a previous launch left. Records the samples that start and stop.
        /// </summary>
        private void StartOnThePads(bool online = false, string lastUsedPackId = null)
        {
            if (online) App.StartOnline();
            else App.Start();
            // Written between Start and Run, so the scene loading done during Run already finds
            // the carousel marked completed and opens on the pads.
            File.WriteAllText(Path.Combine(App.DataPath, "intro-carousel-completed"), "");
            if (lastUsedPackId != null) File.WriteAllText(Path.Combine(App.DataPath, "last-used_sample_pack_id"), lastUsedPackId);
            // Three seconds of simulated time are enough for every test below to find the pad
            // scene loaded; the subscription comes after, so anything reported during the launch
            // itself is not recorded.
            App.Run(3);
            // The handler routes each event by its playing flag: true appends the sample id to
            // _started, false to _stopped.
            PadSceneGraph.GetSampleManager().SamplePlayingStateChangedEvent += (sample, playing) => (playing ? _started : _stopped).Add(sample.Id);
        }

        /// <summary>
        /// Pads are numbered as in the scene hierarchy; the tests use 1 for the first pad and 12
        /// for the last, twelve pads per deck.
        /// </summary>
        private static string Pad(int number)
        {
            return "PadScreen/PadGrid/Pad" + number;
        }

        private static string SampleOn(int pad)
        {
            // Reads the id of the sample model bound to the pad view, which changes when the deck
            // or the pack changes.
            return App.Find<PadView>(Pad(pad)).GetModel().Id;
        }

        private static bool Lit(int pad)
        {
            // A pad counts as lit when its Active overlay image has a non-zero alpha.
            return App.Find<Image>(Pad(pad) + "/Active").alpha > 0;
        }

        private static string CurrentPack()
        {
            return PadSceneGraph.GetSampleManager().GetCurrentSamplePackId();
        }

        [Fact]
        public void ATapOnAPadPlaysItsSample()
        {
            StartOnThePads();

            App.Tap(Pad(1));
            App.Run(0.1f);
            App.Tap(Pad(9));

            // On the first pack, Dafting, deck A, pad 1 carries the kick and pad 9 the first lead.
            Assert.Equal(new[] {"dafting-kick", "dafting-lead-1"}, _started);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ThePadIsLitWhileItsSamplePlays()
        {
            StartOnThePads();

            App.Tap(Pad(5));
            // The bass is expected to be playing at 0.6 seconds and finished by 1.1 seconds, so
            // its length lies between the two; pad 6 was never tapped and stays dark.
            App.Run(0.6f);
            Assert.True(Lit(5));
            Assert.False(Lit(6));
            App.Run(0.5f);

            Assert.Equal(new[] {"dafting-bass-1"}, _stopped);
            Assert.False(Lit(5));
        }

        [Fact]
        public void AnInterruptingSampleStopsTheOtherOfItsGroupOnly()
        {
            StartOnThePads();

            // Drums do not interrupt each other; the basses do.
            App.Tap(Pad(1));
            App.Tap(Pad(2));
            App.Tap(Pad(5));
            App.Run(0.02f);
            // Pad 6 is tapped after pad 5 has started: bass-2 stops bass-1, while the kick and
            // snare, tapped back to back, both keep playing and stay lit.
            App.Tap(Pad(6));
            App.Run(0.02f);

            Assert.Equal(new[] {"dafting-kick", "dafting-snare", "dafting-bass-1", "dafting-bass-2"}, _started);
            Assert.Equal(new[] {"dafting-bass-1"}, _stopped);
            Assert.True(Lit(1) && Lit(2) && Lit(6));
            Assert.False(Lit(5));
        }

        [Fact]
        public void TheDeckButtonSwitchesTheTwelvePadsBetweenTheTwoDecks()
        {
            StartOnThePads();

            // After one tap the label reads B, pad 1 holds the riser and pad 12 the fourth pad
            // sample, so the first pack fills a second deck of twelve; a second tap brings back
            // deck A.
            App.Tap("PadScreen/DeckButton/Button");
            Assert.Equal("B", App.Find<Text>("PadScreen/DeckButton/Deck").text);
            Assert.Equal("dafting-riser", SampleOn(1));
            Assert.Equal("dafting-pad-4", SampleOn(12));
            App.Tap(Pad(1));
            Assert.Equal(new[] {"dafting-riser"}, _started);

            App.Tap("PadScreen/DeckButton/Button");
            Assert.Equal("A", App.Find<Text>("PadScreen/DeckButton/Deck").text);
            Assert.Equal("dafting-kick", SampleOn(1));
        }

        [Fact]
        public void TheDeckButtonIsInactiveForATwelveSamplePack()
        {
            // Online, with TidePool written as the last used pack, the launch opens on it; it has
            // only twelve samples, so there is no second deck.
            StartOnThePads(true, "TidePool");
            Assert.Equal("TidePool", CurrentPack());

            // A tap on the non-interactable button must change nothing: the label stays A and pad
            // 1 keeps the TidePool kick.
            App.Tap("PadScreen/DeckButton/Button");

            Assert.False(App.Find<Button>("PadScreen/DeckButton/Button").interactable);
            Assert.Equal("A", App.Find<Text>("PadScreen/DeckButton/Deck").text);
            Assert.Equal("tidepool-kick", SampleOn(1));
        }

        [Fact]
        public void TheLastUsedPackIsTheCurrentOneAtTheNextStart()
        {
            StartOnThePads(true);
            App.Tap("PadScreen/TopBar/CatalogueButton");
            App.Run(1);
            // Catalogue item 1 is expected to be TidePool; its play button makes it the current
            // pack, which the restart below must keep.
            App.Tap("CatalogueScreen/List/Content/CatalogueItem(Clone)[1]/PlayButton");
            App.Run(1);
            Assert.Equal("TidePool", CurrentPack());

            // The restart is pointed at the same server as the first launch, so the downloaded
            // pack is still available on the second start.
            App.Restart(SamplerStubs.Server.SamplerServer.Address(App.Server));
            App.Run(3);

            Assert.Equal("TidePool", CurrentPack());
            Assert.Equal("tidepool-kick", SampleOn(1));
        }

        [Theory]
        [InlineData("GlassCity")] // bundled but Premium, locked without a subscription
        [InlineData("NoSuchPack")]
        public void TheStartFallsBackToTheFirstPackWhenTheLastUsedOneIsLockedOrUnknown(string lastUsedPackId)
        {
            // The given id is written before the launch; both a locked pack and an unknown id must
            // end on Dafting with no engine error logged.
            StartOnThePads(lastUsedPackId: lastUsedPackId);

            Assert.Equal("Dafting", CurrentPack());
            Assert.Equal("dafting-kick", SampleOn(1));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheFirstTapOfANewPackClearsItsNewStateForGood()
        {
            StartOnThePads(true);
            var sampleManager = PadSceneGraph.GetSampleManager();
            // Before any play, TidePool is reported as new.
            Assert.True(sampleManager.IsSamplePackNew(sampleManager.GetSamplePack("TidePool")));

            App.Tap("PadScreen/TopBar/CatalogueButton");
            App.Run(1);
            App.Tap("CatalogueScreen/List/Content/CatalogueItem(Clone)[1]/PlayButton");
            App.Run(1);
            Assert.False(sampleManager.IsSamplePackNew(sampleManager.GetSamplePack("TidePool")));
            // The New badge on the catalogue item hides right after the first play.
            Assert.False(App.Find("CatalogueScreen/List/Content/CatalogueItem(Clone)[1]/New").activeInHierarchy);

            // The next launch, back on the first pack, reads the played packs back (the pack is
            // still listed as new).
            App.Tap("PadScreen/TopBar/CatalogueButton");
            App.Run(1);
            // Item 0 switches back to Dafting, so the restart opens on it and the check below does
            // not depend on TidePool being current.
            App.Tap("CatalogueScreen/List/Content/CatalogueItem(Clone)[0]/PlayButton");
            App.Run(1);
            App.Restart();
            App.Run(3);
            sampleManager = PadSceneGraph.GetSampleManager();
            Assert.Equal("Dafting", CurrentPack());
            // The content provider still lists TidePool as new, yet the sample manager reports it
            // as not new, so the played state is kept apart from that list and survives the
            // restart.
            Assert.Contains("TidePool", ApplicationGraph.GetAdditionalContentProvider().GetNewSamplePacks());
            Assert.False(sampleManager.IsSamplePackNew(sampleManager.GetSamplePack("TidePool")));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void APadDisabledByALessonReceivesNoTouch()
        {
            StartOnThePads();
            App.Tap("PadScreen/TopBar/LessonsButton");
            App.Run(1);
            App.Tap("LessonListScreen/List/Content/LessonItem(Clone)[0]/PlayButton");
            App.Run(1);
            // Lesson item 0 is expected to disable the view of pad 3; its tap must then neither
            // start a sample nor light the pad, while pad 1 still plays.
            Assert.False(App.Find<PadView>(Pad(3)).enabled);

            App.Tap(Pad(3));
            App.Tap(Pad(1));
            App.Run(0.1f);

            Assert.Equal(new[] {"dafting-kick"}, _started);
            Assert.False(Lit(3));
        }
    }
}
