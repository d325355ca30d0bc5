/*
 * Exercises lessons on the pad scene: the lesson list, timed play and scoring, the result screen,
 * the auto demo, tutorial overlays and score files. Launch starts offline and taps Next three
 * times past the intro carousel. StartFromList opens a lesson from the list and returns the 0.3 s
 * that has already run on its clock. PlaySteps takes that clock, runs the engine up to each step's
 * time and taps the pads holding the step's samples or the deck button. It returns the clock so
 * calls can chain. Progress is steps done over the lesson's step count, eight for the first lesson
 * and fourteen for the second.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SamplerScripts.Common;
using SamplerScripts.FeatureDiscovery;
using SamplerScripts.Lesson;
using SamplerScripts.Lesson.ScoreStorage;
using SamplerScripts.Pad;
using SamplerScripts.PadScene;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class LessonTests
    {
        /// <summary>
        /// The row path takes an index suffix such as "[1]" to pick the n-th instantiated row.
        /// </summary>
        private const string Rows = "LessonListScreen/List/Content/LessonItem(Clone)";
        private const string Learning = "PadScreen/Toolbar/Learning";

        /// <summary>
        /// Fetched from the scene graph on each use, so it follows the manager of the current
        /// launch after a restart.
        /// </summary>
        private static LessonManager Manager => PadSceneGraph.GetLessonManager();

        /// <summary>A first launch without network, past the intro carousel.</summary>
        private static void Launch()
        {
            App.Start();
            App.Run(3);
            for (int i = 0; i < 3; i++)
            {
                App.Tap("IntroCarouselScreen(Clone)/NextButton");
                App.Run(1);
            }
        }

        private static Lesson DaftingLesson(int index)
        {
            // Index 0 is the first lesson of the "Dafting" pack and index 1 the second.
            return Manager.GetLessons(PadSceneGraph.GetSampleManager().GetSamplePack("Dafting"))[index];
        }

        /// <summary>A launch on the data of a first one where lesson 1 was passed.</summary>
        private static void LaunchWithLessonOnePassed()
        {
            Launch();
            // A best score of 1 for lesson one is written before the restart, so the next launch
            // starts with lesson two unlocked.
            new FileLessonScoreStorage().WriteBestScores(new Dictionary<string, float> {{"dafting-lesson-1", 1f}});
            App.Restart();
            App.Run(3);
        }

        /// <summary>Opens the lesson list from the top bar and taps the lesson's row, then lets the list go: returns the lesson's clock.</summary>
        private static float StartFromList(int row)
        {
            App.Tap("PadScreen/TopBar/LessonsButton");
            App.Run(1);
            App.Tap(Rows + "[" + row + "]/PlayButton");
            // The lesson clock starts at the tap, so after this run it stands at 0.3 s, which is
            // returned.
            App.Run(0.3f);
            return 0.3f;
        }

        private static string PadOf(SamplerScripts.Sample.Sample sample)
        {
            // Searches pads 1 to 12 for the one whose model has the sample's id; First throws when
            // no pad on the current deck holds it.
            return Enumerable.Range(1, 12).Select(i => "PadScreen/PadGrid/Pad" + i)
                .First(path => App.Find<PadView>(path).GetModel()?.Id == sample.Id);
        }

        /// <summary>Plays the lesson's steps from `from` up to `to` (excluded), each at its time plus `late` for the step `lateStep`.</summary>
        private static float PlaySteps(Lesson lesson, int from, int to, float clock, int lateStep = -1, float late = 0)
        {
            List<LessonStep> steps = lesson.GetLessonSteps();
            for (int i = from; i < to; i++)
            {
                // Worked timing: a step due at 1.5 s with the clock at 0.3 runs 1.2 s. If it is
                // lateStep with late 0.3, it runs 1.5 s to 1.8 instead.
                float at = steps[i].GetTime() + (i == lateStep ? late : 0);
                App.Run(at - clock);
                // The clock keeps the late offset, so the next step's wait is shortened by it and
                // only the late step is off time.
                clock = at;
                // A deck step is played with the deck button; any other step taps every pad of its
                // samples at the same instant, which plays a chord.
                if (steps[i] is LessonStepDeck) App.Tap("PadScreen/DeckButton/Button");
                else foreach (var sample in steps[i].GetSamples()) App.Tap(PadOf(sample));
            }

            return clock;
        }

        /// <summary>Plays the whole lesson started just now, then lets the result screen count up.</summary>
        private static void Play(Lesson lesson, float clock, int lateStep = -1, float late = 0)
        {
            PlaySteps(lesson, 0, lesson.GetLessonSteps().Count, clock, lateStep, late);
            // Three seconds let the result screen show and count its score up before assertions
            // read it.
            App.Run(3);
        }

        private static bool Shown(string screen)
        {
            // Compares the screen's state so a screen that is hiding or still showing does not
            // count as shown.
            return App.Find<ScreenBehaviour>(screen).GetCurrentState() == ScreenBehaviour.State.Shown;
        }

        [Theory]
        [InlineData("PadScreen/TopBar/LessonsButton")]
        [InlineData("PadScreen/Toolbar/Freestyle/TryLessonButton")]
        [InlineData("PadScreen/TopBar/CatalogueButton", "CatalogueScreen/List/Content/CatalogueItem(Clone)[0]/LessonButton")]
        public void LessonListShowsThePackLessonsWithTheirLockAndScores(params string[] taps)
        {
            // The theory's three routes, top bar, freestyle toolbar or the catalogue's first item,
            // must all open the same lesson list.
            Launch();
            foreach (string tap in taps)
            {
                App.Tap(tap);
                App.Run(1);
            }

            Assert.True(Shown("LessonListScreen"));
            Assert.Equal("Night Drift\nLessons", App.Find<Text>("LessonListScreen/Title").text);
            Assert.Equal("1/2", App.Find<Text>("LessonListScreen/TotalLessons").text);
            Assert.True(App.Find<Button>(Rows + "[0]/PlayButton").interactable);
            Assert.Equal("Best Score: 0.0%", App.Find<Text>(Rows + "[0]/BestScore").text);
            Assert.False(App.Find(Rows + "[0]/Lock").activeSelf);
            // On a fresh launch the second lesson's play button is disabled and its lock is shown.
            Assert.False(App.Find<Button>(Rows + "[1]/PlayButton").interactable);
            Assert.True(App.Find(Rows + "[1]/Lock").activeSelf);
            Assert.True(App.Find("LessonListScreen/PremiumButton").activeSelf);
            // Lesson 1 plays kick, snare, bass 1 and bass 2: pads 1, 2, 5 and 6 of deck A.
            Assert.Equal("preview-pad-enabled", App.Find<Image>(Rows + "[0]/PadsDeckA/Pad5").sprite.name);
            // Pad 3 is not used by lesson one, so its preview stays disabled.
            Assert.Equal("preview-pad-disabled", App.Find<Image>(Rows + "[0]/PadsDeckA/Pad3").sprite.name);

            App.Tap(Rows + "[0]/PlayButton");
            App.Run(1);
            // Tapping play on the first row makes the first lesson current.
            Assert.Same(DaftingLesson(0), Manager.GetCurrentLesson());
        }

        [Fact]
        public void LessonOnePlayedInTimeShowsItsResultAndUnlocksLessonTwo()
        {
            Launch();
            float clock = StartFromList(0);

            Assert.True(App.Find(Learning).activeSelf);
            Assert.False(App.Find("PadScreen/Toolbar/Freestyle").activeSelf);
            // Pads the lesson does not use are disabled while it runs.
            Assert.False(App.Find<PadView>("PadScreen/PadGrid/Pad3").enabled);
            Assert.True(App.Find("PadScreen/PadGrid/Pad1/Pastille").activeSelf);
            Play(DaftingLesson(0), clock);

            Assert.True(Shown("LessonResultScreen"));
            Assert.Equal("100.0%", App.Find<Text>("LessonResultScreen/Score").text);
            Assert.Equal("BEST SCORE 100.0%", App.Find<Text>("LessonResultScreen/BestScore").text);
            // A perfect run fills the third star completely.
            Assert.Equal(1f, App.Find<Image>("LessonResultScreen/Star3").fillAmount);
            Assert.Equal(1f, App.Find<Image>(Learning + "/Progress").fillAmount);
            Assert.True(App.Find("LessonResultScreen/NextButton").activeSelf);
            Assert.False(App.Find("LessonResultScreen/NextLessonExplanation").activeSelf);
            // A 100% run unlocks the second lesson at once.
            Assert.True(Manager.IsLessonUnlocked(DaftingLesson(1)));
            // The played lesson counts as one game in the rating statistics.
            Assert.Equal(1, Rating.StatisticsImpl.Instance.GetTotalNumberOfGames());
        }

        [Fact]
        public void HintsGrowOnThePadOfTheComingStep()
        {
            Launch();
            PlaySteps(DaftingLesson(0), 0, 1, StartFromList(0));

            // Step 1 (the snare, pad 2) is due at 1.5 s: its hint shows from 0.75 s and grows.
            App.Run(0.2f);
            Assert.Empty(App.Find("PadScreen/PadGrid/Pad2/Background").GetComponentsInChildren<PadHint>());
            App.Run(0.4f);
            float early = App.Find("PadScreen/PadGrid/Pad2/Background/PadHint(Clone)/Hint").transform.localScale.x;
            App.Run(0.3f);
            float later = App.Find("PadScreen/PadGrid/Pad2/Background/PadHint(Clone)/Hint").transform.localScale.x;
            // The hint is at least 0.01 wide 0.6 s after the step, and it grows by more than 0.1
            // in the next 0.3 s.
            Assert.InRange(early, 0.01f, later - 0.1f);
            // Only the pad of the coming step gets a hint; pad 1, just played, has none.
            Assert.Empty(App.Find("PadScreen/PadGrid/Pad1/Background").GetComponentsInChildren<PadHint>());
        }

        [Fact]
        public void ResultScreenRestartsGoesToTheNextLessonAndExits()
        {
            Launch();
            Play(DaftingLesson(0), StartFromList(0));

            // The restart makes the lesson current again with its progress back at zero.
            App.Tap("LessonResultScreen/RestartButton");
            Assert.Same(DaftingLesson(0), Manager.GetCurrentLesson());
            Assert.Equal(0f, Manager.GetProgress());
            // The clock passed is 0 because the restarted lesson's steps count from the restart
            // tap.
            Play(DaftingLesson(0), 0);
            Assert.Equal("100.0%", App.Find<Text>("LessonResultScreen/Score").text);

            // Lesson 2 has chords and switches to deck B and back.
            App.Tap("LessonResultScreen/NextButton");
            Assert.Same(DaftingLesson(1), Manager.GetCurrentLesson());
            Play(DaftingLesson(1), 0);
            Assert.Equal("100.0%", App.Find<Text>("LessonResultScreen/Score").text);
            // The second lesson has no lesson after it, so Next is hidden even at 100%.
            Assert.False(App.Find("LessonResultScreen/NextButton").activeSelf);

            App.Tap("LessonResultScreen/ExitButton");
            App.Run(1);
            Assert.False(Shown("LessonResultScreen"));
            Assert.Null(Manager.GetCurrentLesson());
            Assert.True(App.Find("PadScreen/Toolbar/Freestyle").activeSelf);
            // Leaving the lesson re-enables pads the lesson had disabled and restores the
            // freestyle toolbar.
            Assert.True(App.Find<PadView>("PadScreen/PadGrid/Pad3").enabled);
        }

        [Fact]
        public void AutoModePlaysTheLessonBehindTheInterceptorThenRestartsItInManualMode()
        {
            Launch();
            StartFromList(0);
            var played = new List<string>();
            // Records each sample id when it starts playing, so the demo's playback order can be
            // compared with the steps.
            PadSceneGraph.GetSampleManager().SamplePlayingStateChangedEvent += (sample, playing) =>
            {
                if (playing) played.Add(sample.Id);
            };

            App.Tap(Learning + "/AutoModeButton");
            Assert.Equal(LessonMode.Auto, Manager.GetCurrentMode());
            Assert.Equal("STOP DEMO", App.Find<Text>(Learning + "/AutoModeButton/Label").text);
            // EventSystem.Tap returns the object that would receive a tap on pad 1; in auto mode
            // it is the interceptor, so the user cannot play over the demo.
            Assert.Equal(App.Find("PadScreen/ClickInterceptor"), EventSystem.Tap(App.Find("PadScreen/PadGrid/Pad1")));
            App.Run(9);

            // One id per step in step order; this holds because each step of lesson one plays a
            // single sample.
            Assert.Equal(DaftingLesson(0).GetLessonSteps().Select(s => s.GetSamples()[0].Id), played);
            Assert.Equal(LessonMode.Manual, Manager.GetCurrentMode());
            Assert.Same(DaftingLesson(0), Manager.GetCurrentLesson());
            Assert.False(App.Find("PadScreen/ClickInterceptor").activeSelf);
            Assert.False(Shown("LessonResultScreen"));
            // The demo keeps no score: no result screen and no last-score file.
            Assert.False(File.Exists(Path.Combine(App.DataPath, "lesson-last-score")));
        }

        [Fact]
        public void LearningToolbarStopsTheDemoRetriesAndExitsTheLesson()
        {
            Launch();
            StartFromList(0);
            App.Tap(Learning + "/AutoModeButton");
            App.Run(2);

            // A second tap on the auto mode button stops the demo before it ends and returns to
            // manual mode.
            App.Tap(Learning + "/AutoModeButton");
            Assert.Equal(LessonMode.Manual, Manager.GetCurrentMode());
            Assert.Equal("PLAY DEMO", App.Find<Text>(Learning + "/AutoModeButton/Label").text);

            // Clock 0: after the demo stops, the manual steps count from time zero.
            PlaySteps(DaftingLesson(0), 0, 2, 0);
            // Two of eight steps are done.
            Assert.Equal(2f / 8, Manager.GetProgress());
            // Retry resets the progress but keeps the same lesson current.
            App.Tap(Learning + "/RetryButton");
            Assert.Equal(0f, Manager.GetProgress());
            Assert.Same(DaftingLesson(0), Manager.GetCurrentLesson());

            App.Tap(Learning + "/StopButton");
            Assert.Null(Manager.GetCurrentLesson());
            Assert.True(App.Find("PadScreen/Toolbar/Freestyle").activeSelf);
        }

        [Fact]
        public void TutorialOverlayLeadsToTheDemoThenToTheManualStepsAndDiscoveriesPersist()
        {
            Launch();
            // The tutorial overlay appears only once a lesson is running, not on the plain pad
            // screen.
            Assert.False(App.Find("PadScreen/PadTutorial").activeSelf);
            StartFromList(0);
            Assert.True(App.Find("PadScreen/PadTutorial").activeSelf);
            Assert.False(App.Find("PadScreen/DiscoverManualLesson").activeSelf);

            App.Tap(Learning + "/AutoModeButton");
            Assert.False(App.Find("PadScreen/PadTutorial").activeSelf);
            App.Run(9);
            // After the demo finishes, the manual-lesson discovery overlay appears.
            Assert.True(App.Find("PadScreen/DiscoverManualLesson").activeSelf);
            PlaySteps(DaftingLesson(0), 0, 1, 0);
            // Playing one manual step dismisses that overlay.
            Assert.False(App.Find("PadScreen/DiscoverManualLesson").activeSelf);

            App.Restart();
            App.Run(3);
            // The discovery state is persisted, so after a restart neither overlay comes back.
            Assert.Equal(DiscoveryState.Discovered, PadSceneGraph.GetFeatureDiscoveryManager().GetDiscoveryState(Feature.StartAutoLesson));
            StartFromList(0);
            Assert.False(App.Find("PadScreen/PadTutorial").activeSelf);
            Assert.False(App.Find("PadScreen/DiscoverManualLesson").activeSelf);
        }

        [Fact]
        public void AManualStepPlayedBeforeTheDemoKeepsItsHintHiddenAfterIt()
        {
            Launch();
            // The first step is played manually before any demo, so the manual-lesson overlay is
            // already discovered.
            PlaySteps(DaftingLesson(0), 0, 1, StartFromList(0));
            App.Tap(Learning + "/AutoModeButton");
            App.Run(9);

            Assert.Equal(LessonMode.Manual, Manager.GetCurrentMode());
            // When the demo ends, the overlay stays hidden because the manual step was already
            // played.
            Assert.False(App.Find("PadScreen/DiscoverManualLesson").activeSelf);
        }

        [Fact]
        public void TutorialOverlayLeavesWithTheLesson()
        {
            Launch();
            StartFromList(0);
            Assert.True(App.Find("PadScreen/PadTutorial").activeSelf);

            App.Tap(Learning + "/StopButton");
            // Stopping the lesson also hides the tutorial overlay.
            Assert.False(App.Find("PadScreen/PadTutorial").activeSelf);
        }

        [Theory]
        [InlineData(1.02f, 0.25f)] // within 0.05 s: full score
        [InlineData(1.1f, 0.125f)] // late, halfway between 0.05 and 0.15 s
        [InlineData(0.9f, 0.125f)] // early, the same
        [InlineData(1.2f, 0f)] // beyond 0.15 s: nothing
        public void StepScoreFollowsTheTimingError(float userInterval, float expected)
        {
            // Arguments: expected interval 1 s, the user's interval and a step weight of 0.25.
            // Worked: an error of 0.1 s is halfway from 0.05 to 0.15, giving 0.25 × 0.5 = 0.125.
            // Precision 4 absorbs float rounding.
            Assert.Equal(expected, Lessons.ComputeScoreStep(1f, userInterval, 0.25f), 4);
        }

        [Fact]
        public void EarlyAndWrongPadTapsDoNotCompleteTheStep()
        {
            Launch();
            float clock = PlaySteps(DaftingLesson(0), 0, 1, StartFromList(0));

            // Step 1 (pad 2) is due at 1.5 s and takes taps from 0.75 s on.
            App.Run(0.6f - clock);
            // The too-early tap on the right pad is ignored and progress stays at one step.
            App.Tap("PadScreen/PadGrid/Pad2");
            Assert.Equal(1f / 8, Manager.GetProgress());
            // 0.6 + 0.9 puts the clock at 1.5 s, the step's due time.
            App.Run(0.9f);
            // The wrong pad at the right time does not complete the step either.
            App.Tap("PadScreen/PadGrid/Pad5");
            Assert.Equal(1f / 8, Manager.GetProgress());
            // The right pad inside the window completes it.
            App.Tap("PadScreen/PadGrid/Pad2");
            Assert.Equal(2f / 8, Manager.GetProgress());
        }

        [Fact]
        public void ALateStepLosesItsIntervalsAndKeepsTheNextLessonLocked()
        {
            Launch();
            // Step 3 0.3 s late: the intervals before and after it score nothing, 5 of 7 remain.
            Play(DaftingLesson(0), StartFromList(0), 3, 0.3f);

            // Worked score: five scoring intervals of seven, 5/7 ≈ 0.714, shown as 71.4%.
            Assert.Equal("71.4%", App.Find<Text>("LessonResultScreen/Score").text);
            Assert.False(App.Find("LessonResultScreen/NextButton").activeSelf);
            Assert.True(App.Find("LessonResultScreen/NextLessonExplanation").activeSelf);
            // 0.714 is below the 0.75 unlock threshold, so the second lesson stays locked and the
            // explanation shows instead of Next.
            Assert.False(Manager.IsLessonUnlocked(DaftingLesson(1)));
            // This run does not add a game to the rating statistics.
            Assert.Equal(0, Rating.StatisticsImpl.Instance.GetTotalNumberOfGames());
        }

        [Fact]
        public void AChordCountsWhenItsPadsAreTappedWithinTheWindow()
        {
            LaunchWithLessonOnePassed();
            PlaySteps(DaftingLesson(1), 0, 2, StartFromList(1));

            // Step 2 is kick and bass 1 (pads 1 and 5): 0.3 s apart they start the chord again.
            App.Run(0.75f);
            App.Tap("PadScreen/PadGrid/Pad1");
            App.Run(0.3f);
            App.Tap("PadScreen/PadGrid/Pad5");
            // The pad 5 tap came 0.3 s after pad 1, so the step is still not done at 2/14.
            Assert.Equal(2f / 14, Manager.GetProgress());
            App.Run(0.1f);
            // Pad 1 again, 0.1 s after pad 5, completes the chord within the window: 3/14.
            App.Tap("PadScreen/PadGrid/Pad1");
            Assert.Equal(3f / 14, Manager.GetProgress());
        }

        [Fact]
        public void ADeckStepWaitsForTheDeckButton()
        {
            LaunchWithLessonOnePassed();
            // Index 7 is the eighth step, the deck switch, reached after the seven steps played
            // next.
            Assert.IsType<LessonStepDeck>(DaftingLesson(1).GetLessonSteps()[7]);
            PlaySteps(DaftingLesson(1), 0, 7, StartFromList(1));

            App.Run(0.5f);
            // A pad tap cannot complete a deck step; only the deck button can.
            App.Tap("PadScreen/PadGrid/Pad1");
            Assert.Equal(7f / 14, Manager.GetProgress());
            App.Tap("PadScreen/DeckButton/Button");
            Assert.Equal(8f / 14, Manager.GetProgress());
            // After the switch, pad 1 holds the riser sample of the other deck.
            Assert.Equal("dafting-riser", App.Find<PadView>("PadScreen/PadGrid/Pad1").GetModel().Id);
        }

        [Theory]
        [InlineData(0.74f, false)]
        [InlineData(0.75f, true)]
        public void LessonTwoUnlocksFromThreeQuartersOnLessonOne(float best, bool unlocked)
        {
            Launch();
            new FileLessonScoreStorage().WriteBestScores(new Dictionary<string, float> {{"dafting-lesson-1", best}});
            App.Restart();
            App.Run(3);

            App.Tap("PadScreen/TopBar/LessonsButton");
            App.Run(1);
            Assert.Equal(unlocked, App.Find<Button>(Rows + "[1]/PlayButton").interactable);
        }

        [Fact]
        public void ScoreFilesKeepTheLastAndTheBestScoresAcrossLaunches()
        {
            Launch();
            Play(DaftingLesson(0), StartFromList(0));
            App.Tap("LessonResultScreen/RestartButton");
            // The second run has step 3 0.3 s late, scoring 5/7.
            Play(DaftingLesson(0), 0, 3, 0.3f);

            App.Restart();
            App.Run(3);
            var storage = new FileLessonScoreStorage();
            // The best score keeps the first run's 1, while the last score holds the later 5/7.
            Assert.Equal(1f, storage.ReadBestScores()["dafting-lesson-1"]);
            Assert.Equal(5f / 7, storage.ReadLastScores()["dafting-lesson-1"], 4);
            App.Tap("PadScreen/TopBar/LessonsButton");
            App.Run(1);
            // Both scores are shown on the lesson row after the restart.
            Assert.Equal("Best Score: 100.0%", App.Find<Text>(Rows + "[0]/BestScore").text);
            Assert.Equal("Last Score: 71.4%", App.Find<Text>(Rows + "[0]/LastScore").text);
        }

        [Fact]
        public void TheLessonClockStartsFromZeroOnASecondRun()
        {
            Launch();
            StartFromList(0);
            App.Run(2);
            // Stopping after two seconds leaves the first run's clock at about 2.3 s.
            App.Tap(Learning + "/StopButton");

            StartFromList(0);
            // The second run starts from zero, so its clock reads 0.3 s within a tolerance of 0.05
            // s, not the first run's time.
            Assert.InRange(PadSceneGraph.GetLessonTimer().GetCurrentLessonTime(), 0.25f, 0.35f);
        }
    }
}
