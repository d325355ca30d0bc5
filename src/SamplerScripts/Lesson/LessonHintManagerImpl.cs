/*
 * Builds and serves hint time windows per sample id for the lesson in progress. The constructor
 * subscribes to the lesson manager's start and stop events. On a manual-mode start it adds, for
 * each step after the first, a window ending at that step's time for every sample in the step. On
 * stop it clears everything. Both events then raise LessonHintChanged so listeners can re-query
 * GetLessonHints, which hands out copies.
 */
using System;
using System.Collections.Generic;
using SamplerScripts.Common;

namespace SamplerScripts.Lesson {
    public class LessonHintManagerImpl : LessonHintManager {
        public event Action LessonHintChanged;

        private readonly Dictionary<string, List<LessonHint>> _hints;
        private readonly float _hintDuration;

        public LessonHintManagerImpl(LessonManager lessonManager, float hintDuration) {
            Precondition.CheckNotNull(lessonManager);

            lessonManager.LessonStartedEvent += LessonManagerOnLessonStartedEvent;
            lessonManager.LessonStopedEvent += LessonManagerOnLessonStopedEvent;

            _hints = new Dictionary<string, List<LessonHint>>();
            _hintDuration = hintDuration;
        }

        /// <summary>
        /// Returns the list of lesson hints associated with a <paramref name="sampleId" />.
        /// An empty list is returned if sampleId does not exist.
        /// </summary>
        public List<LessonHint> GetLessonHints(string sampleId) {
            // A copy is returned, so callers cannot alter the stored hints.
            return _hints.ContainsKey(sampleId) ?
                new List<LessonHint>(_hints[sampleId]) :
                new List<LessonHint>();
        }

        private void LessonManagerOnLessonStopedEvent() {
            _hints.Clear();
            NotifyLessonHintsChanged();
        }

        /// <summary>
        /// Hints are rebuilt from scratch on each start; only manual mode produces any, other modes
        /// leave the hints empty.
        /// </summary>
        private void LessonManagerOnLessonStartedEvent(Lesson lesson,
            LessonMode lessonmode) {
            // Clearing first keeps Add below from meeting ids left over from the previous lesson.
            _hints.Clear();

            if (lessonmode == LessonMode.Manual) {
                foreach (var s in lesson.GetActiveSample()) {
                    _hints.Add(s.Id, new List<LessonHint>());
                }

                var steps = lesson.GetLessonSteps();

                // Index starts at 1, so the first step never gets a hint. For a step at time 10
                // with a hint duration of 2, each of its samples gets the window 8 to 10.
                for (var index = 1; index < steps.Count; index++) {
                    var step = steps[index];

                    var stepTime = step.GetTime();
                    var hintStartTime = stepTime - _hintDuration;
                    var hintEndTime = stepTime;

                    foreach (var s in step.GetSamples()) {
                        var hint = new LessonHint(hintStartTime, hintEndTime);
                        // Each sample in a step must be among the active samples; otherwise there
                        // is no list for its id and the lookup throws.
                        _hints[s.Id].Add(hint);
                    }
                }
            }

            NotifyLessonHintsChanged();
        }

        private void NotifyLessonHintsChanged() {
            // Skips raising the event when nothing is subscribed.
            if (LessonHintChanged != null) {
                LessonHintChanged();
            }
        }
    }
}
