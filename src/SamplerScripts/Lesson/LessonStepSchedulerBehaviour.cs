/*
 * Plays a lesson's steps automatically on a Unity coroutine: for each step it waits until the
 * step's time, then either switches the deck or plays every sample of the step. Only one schedule
 * runs at a time, because Schedule cancels any previous one before starting. The coroutine clears
 * its own handle when it ends, so a later cancel does nothing. The sample and deck managers are
 * fetched in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SamplerScripts.PadScene;
using SamplerScripts.Sample;
using SamplerScripts.Deck;

namespace SamplerScripts.Lesson
{
    public class LessonStepSchedulerBehaviour : MonoBehaviour, LessonStepScheduler
    {
        private SampleManager _sampleManager;
        private DeckManager _deckManager;
        private Coroutine _currentScheduleCoroutine;

        private void Start()
        {
            _sampleManager = PadSceneGraph.GetSampleManager();
            _deckManager = PadSceneGraph.GetDeckManager();
        }

        public void Schedule(List<LessonStep> lessonSteps)
        {
            CancelLastSchedule();
            _currentScheduleCoroutine = StartCoroutine(ScheduleJob(lessonSteps));
        }

        public void CancelLastSchedule()
        {
            if (_currentScheduleCoroutine != null)
            {
                StopCoroutine(_currentScheduleCoroutine);
                _currentScheduleCoroutine = null;
            }
        }

        private IEnumerator ScheduleJob(List<LessonStep> lessonSteps)
        {
            // previousTime holds the real elapsed time after the last step rather than that step's
            // target time, so late frames shorten the next wait: for steps at 1.0 and 2.0 s, if
            // the first wait really took 1.02 s, the second wait is 0.98 s.
            var previousTime = 0f;

            var startTime = Time.time;
            for (var i = 0; i < lessonSteps.Count; i++)
            {
                var lessonStep = lessonSteps[i];
                var stepTime = lessonStep.GetTime();
                
                var timeToWait = stepTime - previousTime;

                var isLessonStepDeck = lessonStep.GetType() == typeof(LessonStepDeck);
                // A deck step stays highlighted for the whole wait, and the deck is switched only
                // once the step's time is reached.
                if (isLessonStepDeck)
                {
                    _deckManager.SetStatus(Status.Highlighted);
                }

                yield return new WaitForSeconds(timeToWait);

                if (isLessonStepDeck)
                {
                    var deckStep = (LessonStepDeck) lessonStep;
                    _deckManager.SetDeck(deckStep.GetDeck());
                    // set back deck to idle. This is important so that the next lesson step with highlighted deck
                    // can retrigger the highlighted event even if the step index is the same (for instance for step [0] and [2] of the lesson4-1)
                    _deckManager.SetStatus(Status.Idle);
                }
                else
                {
                    var samples = lessonStep.GetSamples();
                    for (var j = 0; j < samples.Count; j++)
                    {
                        var sample = samples[j];
                        _sampleManager.PlaySample(sample);
                    }
                }

                previousTime = Time.time - startTime;
            }

            _currentScheduleCoroutine = null;
        }
    }
}
