using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using SamplerScripts.Common;
using SamplerScripts.Deck;
using SamplerScripts.Lesson.ScoreStorage;
using SamplerScripts.Sample;
using SamplerScripts.Utils;

namespace SamplerScripts.Lesson
{
    /// <summary>
    /// Drives one lesson at a time: reacts to pad and deck events, advances through steps in order,
    /// scores the timing between steps and persists last and best scores for manual runs only.
    /// </summary>
    public class LessonManagerImpl : LessonManager
    {
        /// <summary>
        /// Percentage of completion to unlock the next lesson.
        /// </summary>
        public const float ScoreRequiredToUnlockNextLesson = 0.75f;

        /// <summary>
        /// Delay in seconds to detect that a user really did play 3 samples at the same time.
        /// </summary>
        public const float DelayToValidateAStep = 0.2f;

        /// <summary>
        /// Time limit in seconds in order to accept a user input. If the user input occurs before this time,
        /// it won't be taken in account.
        /// </summary>
        public const float TimeBeforeAcceptingStepInput = 0.75f;

        private readonly SampleManager _sampleManager;
        private readonly DeckManager _deckManager;
        private readonly LessonRepository _lessonRepository;
        private readonly LessonScoreStorage _lessonScoreStorage;
        private readonly TimeProvider _timeProvider;
        private readonly LessonStepScheduler _lessonStepScheduler;

        private readonly Dictionary<string, List<Lesson>> _allLessons;

        /// <summary>
        /// Samples still expected for the current step; the step completes when this list becomes
        /// empty.
        /// </summary>
        private readonly List<Sample.Sample> _currentSamplesRemainingToPlay;

        private readonly Dictionary<string, float> _bestScores;
        private readonly Dictionary<string, float> _lastScores;
        /// <summary>
        /// Samples of the current step that were pressed and not yet released; the lesson only
        /// finishes once this is empty after the last step.
        /// </summary>
        private readonly List<Sample.Sample> _samplesCurrentStepPlaying;

        private readonly LessonTimer _lessonTimer;

        private readonly global::Rating.Statistics _statistics;

        private Lesson _currentLesson;
        private LessonMode _currentLessonMode;
        private int _currentLessonStepIndex;
        /// <summary>
        /// Never assigned or read in this class.
        /// </summary>
        private int _currentLessonStepTime;
        private float _lastStepCompletedTime;
        private float _inProgressScore;
        private string _navigationOrigin;
        /// <summary>
        /// Each scored step adds at most this much, so a perfect run sums to 1. Example: 5 non-deck
        /// steps give 1/4 = 0.25 per step.
        /// </summary>
        private float _maxScoreForOneStep; // used for scoring per step

        /// <summary>
        /// Zero means no sample of the current step has been played yet; reset after each completed
        /// step and on start.
        /// </summary>
        private float _mTimeFirstSamplePlayed;

        public LessonManagerImpl(SampleManager sampleManager, DeckManager deckManager,
            LessonRepository lessonRepository, LessonScoreStorage lessonScoreStorage, TimeProvider timeProvider,
            LessonStepScheduler lessonStepScheduler, LessonTimer lessonTimer, global::Rating.Statistics statistics)
        {
            Precondition.CheckNotNull(sampleManager);
            Precondition.CheckNotNull(deckManager);
            Precondition.CheckNotNull(lessonRepository);
            Precondition.CheckNotNull(lessonScoreStorage);
            Precondition.CheckNotNull(timeProvider);
            Precondition.CheckNotNull(lessonTimer);

            _sampleManager = sampleManager;
            _deckManager = deckManager;
            _lessonRepository = lessonRepository;
            _lessonScoreStorage = lessonScoreStorage;
            _timeProvider = timeProvider;
            // Not null-checked like the others, yet StartLesson and StopLesson call it
            // unconditionally.
            _lessonStepScheduler = lessonStepScheduler;
            _lessonTimer = lessonTimer;
            _statistics = statistics;

            _samplesCurrentStepPlaying = new List<Sample.Sample>();
            _sampleManager.SamplePlayingStateChangedEvent += SampleManagerOnSamplePlayingStateChanged;
            _deckManager.DeckChanged += DeckChanged;

            _allLessons = new Dictionary<string, List<Lesson>>();

            _currentSamplesRemainingToPlay = new List<Sample.Sample>();

            // create a copy
            _bestScores = new Dictionary<string, float>(lessonScoreStorage.ReadBestScores());
            _lastScores = new Dictionary<string, float>(lessonScoreStorage.ReadLastScores());
        }

        public event LessonStarted LessonStartedEvent;

        public event LessonProgressed LessonProgressedEvent;

        public event LessonStoped LessonStopedEvent;

        public event LessonFinished LessonFinishedEvent;

        public event Action<Lesson> CurrentLessonChangedEvent;

        public event Action<LessonMode> CurrentLessonModeChangedEvent;

        public void StartLesson(Lesson lesson, string navigationOrigin = "",
            LessonMode lessonMode = LessonMode.Manual)
        {
            Precondition.CheckNotNull(lesson);

            var samplePack = _sampleManager.GetSamplePack(lesson.GetSamplePackId());
            if (lessonMode == LessonMode.Auto && !samplePack.IsAutoModeSupported())
            {
                throw new ArgumentException($"Cannot start a lesson in auto mode for a sample pack that does not support the auto mode. Id: {samplePack.Id}");
            }

            // Reference comparison, so restarting the same instance only sends the mode event, not
            // the lesson-changed event.
            var hasLessonChanged = !ReferenceEquals(_currentLesson, lesson);

            _currentLesson = lesson;
            _currentLessonMode = lessonMode;
            _navigationOrigin = navigationOrigin;
            _inProgressScore = 0;
            _mTimeFirstSamplePlayed = 0f;
            // Must be computed before any step completes, since CompleteCurrentStep uses it for
            // every scored step.
            _maxScoreForOneStep = ComputeMaxScoreForOneStep(_currentLesson);

            SendCurrentModeChangedEvent(_currentLessonMode);
            if (hasLessonChanged)
            {
                SendCurrentLessonChangedEvent(lesson);
            }

            _samplesCurrentStepPlaying.Clear();
            _currentSamplesRemainingToPlay.Clear();
            // SetStep must run after the lists are cleared because it appends the first step's
            // samples to the remaining list.
            _sampleManager.DisableUnusedPads(_currentLesson.GetActiveSample());

            // always restart at the first step
            SetStep(0);


            // Stopping samples after SetStep means release events arrive while step 0 is active;
            // they only touch the playing list.
            _sampleManager.StopAllSamples();
            ResetStartDeck();
            _lessonTimer.StartTimer();

            if (LessonStartedEvent != null)
            {
                LessonStartedEvent(lesson, lessonMode);
            }

            if (lessonMode == LessonMode.Auto)
            {
                // Auto mode plays the steps itself; the resulting play events go through the same
                // checks as user input, so the score is computed the same way.
                _lessonStepScheduler.Schedule(lesson.GetLessonSteps());
            }
        }

        public void StopLesson()
        {
            // Cancels auto playback first so no scheduled sample fires after the lesson state is
            // reset.
            _lessonStepScheduler.CancelLastSchedule();
            _samplesCurrentStepPlaying.Clear();
            _currentSamplesRemainingToPlay.Clear();
            _lastStepCompletedTime = 0;
            _inProgressScore = 0;
            _maxScoreForOneStep = 0f;

            _sampleManager.EnableAllPads();

            _lessonTimer.StopTimer();

            if (LessonStopedEvent != null)
            {
                LessonStopedEvent();
            }
        }

        /// <summary>
        /// Does nothing when no lesson is set, so the null change event is sent at most once.
        /// </summary>
        public void ClearCurrentLesson()
        {
            if (_currentLesson != null)
            {
                StopLesson();
                _currentLesson = null;
                SendCurrentLessonChangedEvent(null);
            }
        }

        public Lesson GetCurrentLesson()
        {
            return _currentLesson;
        }

        public LessonMode GetCurrentMode()
        {
            return _currentLessonMode;
        }

        public List<Lesson> GetLessons(SamplePack samplePack)
        {
            return GetLessonsForSamplePackId(samplePack.Id);
        }

        /// <summary>
        /// Throws when the lesson is not among its pack's lessons. Lesson i unlocks when lesson i-1
        /// has a best score of at least 0.75.
        /// </summary>
        public bool IsLessonUnlocked(Lesson lesson)
        {
            var samplePackId = lesson.GetSamplePackId();
            var lessonsForSamplePackId = GetLessonsForSamplePackId(samplePackId);

            var lessonIndex = -1;
            for (var i = 0; i < lessonsForSamplePackId.Count; i++)
            {
                var currentLesson = lessonsForSamplePackId[i];
                if (currentLesson.GetId() == lesson.GetId())
                {
                    lessonIndex = i;
                    break;
                }
            }

            if (lessonIndex == -1)
            {
                throw new ArgumentException("Lesson with if " + lesson.GetId() + "not found for sample pack " +
                                            samplePackId);
            }

            if (lessonIndex == 0)
            {
                // the first lesson of each current sample pack is always unlocked
                return true;
            }

            var previousLesson = lessonsForSamplePackId[lessonIndex - 1];
            var previousLessonBestScore = GetBestScore(previousLesson);
            return previousLessonBestScore >= ScoreRequiredToUnlockNextLesson;
        }

        public float GetProgress()
        {
            // Example: on step 2 of 8 this returns 0.25.
            return _currentLesson == null ? 0 : ComputeProgress(_currentLessonStepIndex, _currentLesson);
        }

        public float GetInProgressScore()
        {
            return _inProgressScore;
        }

        public float GetBestScore(Lesson lesson)
        {
            var lessonId = lesson.GetId();
            return !_bestScores.ContainsKey(lessonId) ? 0f : _bestScores[lessonId];
        }

        public float GetLastScore(Lesson lesson)
        {
            var lessonId = lesson.GetId();
            return !_lastScores.ContainsKey(lessonId) ? 0f : _lastScores[lessonId];
        }

        /// <summary>
        /// Advances past a deck step when the deck changes; ignored unless the current step is a
        /// deck step.
        /// </summary>
        private void DeckChanged(Deck.Deck deck)
        {
            if (_currentLesson == null)
            {
                return;
            }

            var lessonSteps = _currentLesson.GetLessonSteps();
            if (_currentLessonStepIndex >= lessonSteps.Count)
            {
                // lesson step is completed, let's not check anything more
                return;
            }

            var currentStep = lessonSteps[_currentLessonStepIndex];
            if (currentStep.GetType() != typeof(LessonStepDeck))
            {
                // nothing to do, the current step does not expect a deck change
                return;
            }

            // set back deck to idle. This is important so that the next lesson step with highlighted deck
            // can retrigger the highlighted event even if the step index is the same (for instance for step [0] and [2] of the lesson4-1)
            _deckManager.SetStatus(Status.Idle);

            var nextStepIndex = _currentLessonStepIndex + 1;
            if (nextStepIndex >= lessonSteps.Count)
            {
                _currentLessonStepIndex = nextStepIndex;
                // entering here should not be possible because a deck is not supposed to be the last step. But still need to be handled.
                if (LessonProgressedEvent != null)
                {
                    // lesson completed. 1f = complete 100%
                    LessonProgressedEvent(1f, _currentLessonMode);
                }
            }
            else
            {
                SetStep(nextStepIndex);
            }
        }

        /// <summary>
        /// Single subscriber for pad events; presses try to complete the step, releases may finish
        /// the lesson.
        /// </summary>
        private void SampleManagerOnSamplePlayingStateChanged(Sample.Sample sample, bool playing)
        {
            if (_currentLesson == null)
            {
                return;
            }

            if (playing)
            {
                SampleManagerOnSamplePlaying(sample);
            }
            else
            {
                SampleManagerOnSampleNotPlaying(sample);
            }
        }

        private void SampleManagerOnSamplePlaying(Sample.Sample sample)
        {
            if (_currentLesson == null)
            {
                return;
            }

            var lessonSteps = _currentLesson.GetLessonSteps();
            if (_currentLessonStepIndex >= lessonSteps.Count)
            {
                // lesson step is completed, let's not check anything more
                return;
            }

            var currentLessonStep = lessonSteps[_currentLessonStepIndex];
            if (currentLessonStep.GetType() == typeof(LessonStepDeck))
            {
                // a deck is not supposed to be played by user.
                return;
            }

            // The timer is capped at the step time by SetStep, so input is accepted only in the
            // last 0.75 s before the step time. Example: step at 4.0 s accepts input from 3.25 s.
            if (_lessonTimer.GetCurrentLessonTime() < currentLessonStep.GetTime() - TimeBeforeAcceptingStepInput)
            {
                // user input did occur too fast, this jump to next lesson step should not occur
                return;
            }

            // should ensure that the user did play 3 samples at the same time (next condition)
            CheckDelayBetweenPlayedSamplesOfAStep();

            // Pressing a wrong pad, or the same pad twice, removes nothing and so cannot complete
            // the step.
            var removedCorrectly = _currentSamplesRemainingToPlay.Remove(sample);

            if (removedCorrectly)
            {
                _samplesCurrentStepPlaying.Add(sample);
            }

            if (_currentSamplesRemainingToPlay.Count != 0)
            {
                // not all samples played correctly yet, wait for next sample to be played.
                return;
            }

            CompleteCurrentStep();
        }

        private void CheckDelayBetweenPlayedSamplesOfAStep()
        {
            var currentTime = _timeProvider.CurrentTime();
            if (_mTimeFirstSamplePlayed == 0f)
            {
                // nothing to do, first sample of the lesson step
                _mTimeFirstSamplePlayed = currentTime;
            }
            else if (currentTime - _mTimeFirstSamplePlayed > DelayToValidateAStep)
            {
                // a step consist in playing different sounds. We want to verify actually that 3 samples were played at the same time and not one after one.
                // Since the 3 samples are supposed to be at the exact same timing and because of the perf issue if the system, we can check the delay between the 2 samples
                // if the delay is too long, then we should not consider the in progress step.
                _mTimeFirstSamplePlayed = currentTime;
                // Presses spread over more than 0.2 s restart the chord: all of the step's samples
                // are expected again, counted from this press.
                _currentSamplesRemainingToPlay.Clear();
                var currentLessonStep = _currentLesson.GetLessonSteps()[_currentLessonStepIndex];
                _currentSamplesRemainingToPlay.AddRange(currentLessonStep.GetSamples());
            }
        }

        private void CompleteCurrentStep()
        {
            var lessonSteps = _currentLesson.GetLessonSteps();
            var stepCompletedTime = _timeProvider.CurrentTime();

            // Step 0 has no previous step to measure an interval against, so a lesson with N
            // non-deck steps scores N-1 intervals.
            if (_currentLessonStepIndex > 0) // Do not score the first iteration
            {
                var currentLessonStep = lessonSteps[_currentLessonStepIndex];
                var previousLessonStep = GetPreviousLessonStepWhichIsNotDeckStep(lessonSteps);

                var previousStepTargetTime = currentLessonStep.GetTime();
                var previousStepStartTime = previousLessonStep.GetTime();
                // Target interval is the gap between this step and the previous non-deck step;
                // user interval is wall time since the last completed step.
                var previousStepTargetInterval = previousStepTargetTime - previousStepStartTime;

                var previousStepUserInterval = stepCompletedTime - _lastStepCompletedTime;

                var score = Lessons.ComputeScoreStep(previousStepTargetInterval, previousStepUserInterval,
                    _maxScoreForOneStep);
                _inProgressScore += score;
            }

            _mTimeFirstSamplePlayed = 0;

            var samples = lessonSteps[_currentLessonStepIndex].GetSamples();
            foreach (var sample in samples)
            {
                NotifySamplerManagerStateChanged(sample, SampleState.Activated);
            }

            // Set after scoring so the next step measures from this completion.
            _lastStepCompletedTime = stepCompletedTime;

            var nextStepIndex = _currentLessonStepIndex + 1;
            if (nextStepIndex >= lessonSteps.Count)
            {
                // Index equal to Count marks all steps done; the lesson itself finishes only when
                // every pad is released.
                _currentLessonStepIndex = nextStepIndex;
                if (LessonProgressedEvent != null)
                {
                    // lesson completed. 1f = complete 100%
                    LessonProgressedEvent(1f, _currentLessonMode);
                }

                // Lifts the cap so the timer keeps counting after the last step.
                _lessonTimer.SetTimerLimit(float.MaxValue);
            }
            else
            {
                SetStep(nextStepIndex);
            }
        }

        /// <summary>
        /// Assumes no two deck steps in a row and no deck step at index 0 before a scored step;
        /// otherwise this returns a deck step or reads index -1.
        /// </summary>
        private LessonStep GetPreviousLessonStepWhichIsNotDeckStep(List<LessonStep> lessonSteps)
        {
            if (lessonSteps[_currentLessonStepIndex - 1].GetType() == typeof(LessonStepDeck))
            {
                return lessonSteps[_currentLessonStepIndex - 2];
            }

            return lessonSteps[_currentLessonStepIndex - 1];
        }

        private void SampleManagerOnSampleNotPlaying(Sample.Sample sample)
        {
            if (_currentLesson == null)
            {
                return;
            }

            // a _currentLessonStepIndex greater than the number of lesson steps means that the lesson is already finished.
            if (_currentLessonStepIndex > _currentLesson.GetLessonSteps().Count)
            {
                return;
            }

            _samplesCurrentStepPlaying.Remove(sample);

            // True only after the last step was completed by CompleteCurrentStep; DeckChanged can
            // reach the same state.
            var currentStepIsCompleted = _currentLessonStepIndex == _currentLesson.GetLessonSteps().Count;
            if (!currentStepIsCompleted)
            {
                // the lesson is considered finished only once all its steps are completed and all samples are released.
                return;
            }

            var samplesToCompleteCurrentStepAreAllPlayed = _currentSamplesRemainingToPlay.Count == 0;
            if (!samplesToCompleteCurrentStepAreAllPlayed)
            {
                return;
            }

            var samplesCurrentStepPlayingIsEmpty = _samplesCurrentStepPlaying.Count == 0;
            if (!samplesCurrentStepPlayingIsEmpty)
            {
                return;
            }

            // Moves the index past Count so the guard above ignores further releases.
            _currentLessonStepIndex++;
            LessonFinished();
        }

        private void LessonFinished()
        {
            var lessonId = _currentLesson.GetId();

            // Summed float step scores can land just below 1 and would then convert to 2 stars
            // instead of 3.
            if (Floats.AreEquals(_inProgressScore, 1f, 0.0005f) /*to be sure to get 100% and display 3 stars*/)
            {
                _inProgressScore = 1f;
            }

            // Auto-mode results are never stored and never unlock lessons.
            if (_currentLessonMode == LessonMode.Manual)
            {
                _lastScores[lessonId] = _inProgressScore;
                _lessonScoreStorage.WriteLastScores(_lastScores);

                if (!_bestScores.ContainsKey(lessonId) || _inProgressScore > _bestScores[lessonId])
                {
                    _bestScores[lessonId] = _inProgressScore;
                    _lessonScoreStorage.WriteBestScores(_bestScores);
                }
            }

            if (_currentLessonMode == LessonMode.Manual && _inProgressScore >= ScoreRequiredToUnlockNextLesson)
            {
                _statistics.IncrementTotalNumberOfGames();
            }

            // StopLesson clears in-progress state but keeps _currentLesson, which is still needed
            // for the result below.
            StopLesson();

            var lastResult = _lastScores.ContainsKey(lessonId) ? _lastScores[lessonId] : 0;
            var bestResult = _bestScores.ContainsKey(lessonId) ? _bestScores[lessonId] : 0;
            var lessonScoreResult = new LessonScoreResult(_currentLesson, lastResult, bestResult, _navigationOrigin);
            if (LessonFinishedEvent != null)
            {
                LessonFinishedEvent(lessonScoreResult, _currentLessonMode);
            }
        }

        private void SetStep(int stepIndex)
        {
            // Steps may only move forward, or restart at 0.
            if (stepIndex < 0 || (stepIndex != 0 && stepIndex < _currentLessonStepIndex))
            {
                throw new ArgumentException(
                    $"Invalid step index: {stepIndex} _currentLessonStepIndex: {_currentLessonStepIndex}. Should always increase or reset to 0.");
            }

            var lessonSteps = _currentLesson.GetLessonSteps();
            var lessonStep = lessonSteps[stepIndex];

            // update the timer limit so that the the user is unable to win a point when he press 2 times the right sample at the same time
            var timeLimit = lessonStep.GetTime();
            // Caps the lesson timer at this step's time, so pressing early cannot run the clock
            // past the step.
            _lessonTimer.SetTimerLimit(timeLimit);

            var samplesCurrentStep = lessonStep.GetSamples();
            _samplesCurrentStepPlaying.Clear();
            // Appends rather than replaces; the list is expected empty here, because each step
            // completes only when it has emptied.
            _currentSamplesRemainingToPlay.AddRange(samplesCurrentStep);

            // sample pads are highlighted only when manual mode is selected
            if (_currentLessonMode == LessonMode.Manual)
            {
                var isStepDeckType = lessonStep.GetType() == typeof(LessonStepDeck);

                if (isStepDeckType)
                {
                    _deckManager.SetStatus(Status.Highlighted);
                }
                else if (stepIndex == 0)
                {
                    // only the first step outside of the step_deck type is highlighted. The others are done in Auto.
                    NotifySamplerManagerStateChanged(samplesCurrentStep, SampleState.Highlight);
                }
            }

            var progress = ComputeProgress(stepIndex, _currentLesson);
            if (LessonProgressedEvent != null)
            {
                LessonProgressedEvent(progress, _currentLessonMode);
            }

            // Assigned last, so the bounds check above still compares against the previous index.
            _currentLessonStepIndex = stepIndex;
        }

        private void NotifySamplerManagerStateChanged(List<Sample.Sample> samples, SampleState sampleState)
        {
            for (var i = 0; i < samples.Count; i++)
            {
                var sample = samples[i];
                NotifySamplerManagerStateChanged(sample, sampleState);
            }
        }

        private void NotifySamplerManagerStateChanged(Sample.Sample sample, SampleState sampleState)
        {
            _sampleManager.SetSampleState(sample, sampleState);
        }

        private List<Lesson> GetLessonsForSamplePackId(string samplePackId)
        {
            if (_allLessons.ContainsKey(samplePackId))
            {
                return _allLessons[samplePackId];
            }

            var samplePack = _sampleManager.GetSamplePack(samplePackId);

            // Caches per pack; later changes to the repository are not seen for packs already
            // loaded.
            return _allLessons[samplePackId] = _lessonRepository.GetLessonsForSamplePack(samplePack);
        }

        private void SendCurrentLessonChangedEvent([CanBeNull] Lesson newCurrentLesson)
        {
            if (CurrentLessonChangedEvent != null)
            {
                CurrentLessonChangedEvent(newCurrentLesson);
            }
        }

        private void SendCurrentModeChangedEvent(LessonMode newCurrentLessonMode)
        {
            if (CurrentLessonModeChangedEvent != null)
            {
                CurrentLessonModeChangedEvent(newCurrentLessonMode);
            }
        }

        private void ResetStartDeck()
        {
            // Throws if the first step has no samples, so a lesson must not start with a deck
            // step.
            var lessonStep = _currentLesson.GetLessonSteps()[0];
            // the deck of the first sample of the first step is the starting deck
            var sample = lessonStep.GetSamples()[0];
            _deckManager.SetDeck(DeckManagerImpl.GetSampleDeck(sample));
        }

        private float ComputeMaxScoreForOneStep(Lesson currentLesson)
        {
            List<LessonStep> filtered = currentLesson.GetLessonSteps().FindAll(step => step.GetType() != typeof(LessonStepDeck));
            // Counts non-deck steps. A lesson with exactly one such step divides by zero and gives
            // infinity.
            return 1f / (filtered.Count - 1);
        }

        private static float ComputeProgress(int stepIndex, Lesson lesson)
        {
            var totalNumberOfLessonStep = lesson.GetLessonSteps().Count;
            // Uses all steps, deck steps included, so progress moves on deck steps as well.
            return (float) stepIndex / totalNumberOfLessonStep;
        }

        public interface TimeProvider
        {
            /// <summary>
            /// Returns the time in seconds since the application started.
            /// </summary>
            float CurrentTime();
        }
    }
}
