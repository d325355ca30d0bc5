/*
 * Counts lesson time on a coroutine that ticks about every 0.02 s, adding the real time elapsed
 * across each wait. It caps the time at a settable limit and raises CurrentLessonTimeChangedEvent
 * after each tick, as well as on start and stop.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SamplerScripts.Lesson
{
    public class LessonTimerBehaviour : MonoBehaviour, LessonTimer
    {
        private float _currentLessonTime;
        private float _timeLimit;

        private IEnumerator _tickJob;

        public event Action<float> CurrentLessonTimeChangedEvent;

        private void Start()
        {
            // Gives a stop before the first start an enumerator to pass; each start makes a fresh
            // one, since a resumed enumerator would keep the start time of its last tick.
            _tickJob = TickJob();
        }

        public void StartTimer()
        {
            // Stopping the previous enumerator before replacing it keeps two ticking jobs from
            // adding time at once.
            StopCoroutine(_tickJob);
            _currentLessonTime = 0;
            TriggerCurrentLessonTimeChangedEvent();
            _tickJob = TickJob();
            StartCoroutine(_tickJob);
        }

        public void StopTimer()
        {
            StopCoroutine(_tickJob);
            _currentLessonTime = 0;
            TriggerCurrentLessonTimeChangedEvent();
        }

        /// <summary>
        /// Only the next tick reads the new limit; the current time is not clamped here.
        /// </summary>
        public void SetTimerLimit(float limit)
        {
            _timeLimit = limit;
        }

        public float GetCurrentLessonTime()
        {
            return _currentLessonTime;
        }

        private IEnumerator TickJob()
        {
            var waitTime = 0.02f;
            var waitForSeconds = new WaitForSeconds(waitTime);
            while (true)
            {
                var startTime = Time.time;
                yield return waitForSeconds;
                var elapsedTime = Time.time - startTime;

                _currentLessonTime += elapsedTime;

                // Clamping keeps the time from passing the current step's target: with a limit of
                // 2.0 and a time of 1.99, a 0.02 s tick gives 2.01, which is cut back to 2.0.
                if (_currentLessonTime > _timeLimit)
                {
                    _currentLessonTime = _timeLimit;
                }

                TriggerCurrentLessonTimeChangedEvent();
            }
        }

        private void TriggerCurrentLessonTimeChangedEvent()
        {
            if (CurrentLessonTimeChangedEvent != null)
            {
                CurrentLessonTimeChangedEvent(_currentLessonTime);
            }
        }
    }
}
