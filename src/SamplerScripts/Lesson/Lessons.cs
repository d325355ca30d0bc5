/*
 * Static scoring helpers for lessons. They convert a score in [0,1] to whole or fractional stars,
 * find the lesson that follows a given id, and score one step by how far the user's interval lies
 * from the target interval. They also rebuild a lesson with duplicate samples removed from each
 * step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using SamplerScripts.Sample;
using UnityEngine;

namespace SamplerScripts.Lesson
{
    public static class Lessons
    {
        public const float PerfectThreshold = 0.05f;
        public const float GoodThreshold = 0.15f;
        public const int NumberOfMaxStarsPerLesson = 3;
        public const float MinScorePossible = 0.0f;  // Must be in range [0,1]
        public const float MaxScorePossible = 1.0f;  // Must be in range [0,1] and must be greater than MinScorePossible

        /// <summary>
        /// Bands: below 0.33 gives 0, below 0.66 gives 1, anything else below 1.0 gives 2, and only
        /// exactly 1.0 gives 3. For example, 0.9 yields 2 stars.
        /// </summary>
        public static int ConvertToNumberOfStars(float score)
        {
            if (score < MinScorePossible || score > MaxScorePossible)
            {
                throw new ArgumentException("Score must be in range [0,1]. Found: " + score);
            }

            if (score < 0.33f)
            {
                return 0;
            }

            if (score < 0.66f)
            {
                return 1;
            }

            if (score < MaxScorePossible)
            {
                return 2;
            }

            return NumberOfMaxStarsPerLesson;
        }

        /// <summary>
        /// Unlike ConvertToNumberOfStars this is linear, so 0.5 gives 1.5 stars.
        /// </summary>
        public static float ConvertToNumberOfStarsFloat(float score)
        {
            if (score < MinScorePossible || score > MaxScorePossible)
            {
                throw new ArgumentException("Score must be in range [0,1]. Found: " + score);
            }

            // 1.0f corresponds to 3 stars, that's why there is a multiplication.
            return score * NumberOfMaxStarsPerLesson;
        }

        /// <summary>
        /// Returns null when the id is absent or belongs to the last lesson.
        /// </summary>
        [CanBeNull]
        public static Lesson GetNextLesson(List<Lesson> lessons, string currentLessonId)
        {
            // the next lesson can only be found if at least one lesson exists after the current one.
            for (int i = 0; i < lessons.Count - 1; i++)
            {
                Lesson lesson = lessons[i];
                if (lesson.GetId() == currentLessonId)
                {
                    return lessons[i + 1];
                }
            }

            return null;
        }

        /// <summary>
        /// Gives the full maxScore when the intervals differ by less than PerfectThreshold, zero
        /// above GoodThreshold, and a linear fall in between. Example: target 1.0, user 1.1 and
        /// maxScore 0.25 give diff 0.1, weight 1 - 0.05/0.10 = 0.5 and score 0.125. A diff of
        /// exactly 0.15 gives weight 0 and so also scores 0.
        /// </summary>
        public static float ComputeScoreStep(float targetInterval, float userInterval, float maxScore)
        {
            if (targetInterval < 0)
            {
                    throw new Exception("targetInterval should be >= 0. Found: " + targetInterval);
            }

            if (userInterval < 0)
            {
                throw new Exception("userInterval should be >= 0. Found: " + userInterval);
            }
            
            if (maxScore < 0)
            {
                throw new Exception("maxScore should be >= 0. Found: " + maxScore);
            }

            float diff = Mathf.Abs(userInterval - targetInterval);

            if (diff < PerfectThreshold)
            {
                return maxScore;
            }

            if (diff > GoodThreshold)
            {
                return 0f;
            }

            // GoodThreshold > diff >= PerfectThreshold
            float weight = (1 - ((diff - PerfectThreshold) / (GoodThreshold - PerfectThreshold)));
            return Mathf.Lerp(0f, maxScore, weight);
        }

        /// <summary>
        /// Returns a new Lesson with the same id, title, active sample and sample pack id; the
        /// lesson passed in is left unchanged.
        /// </summary>
        public static Lesson RemoveSampleDuplicatedPerLessonStep(Lesson lesson)
        {
            var lessonSteps = lesson.GetLessonSteps();
            var newLessonsSteps = new List<LessonStep>();

            foreach (var lessonStep in lessonSteps)
            {
                newLessonsSteps.Add(RemoveDuplicatedSample(lessonStep));
            }

            return new Lesson(lesson.GetId(), lesson.GetTitle(), newLessonsSteps, lesson.GetActiveSample(),
                lesson.GetSamplePackId());
        }

        private static LessonStep RemoveDuplicatedSample(LessonStep lessonStep)
        {
            if (lessonStep.GetType() == typeof(LessonStepDeck))
            {
                return lessonStep;
            }

            var samples = lessonStep.GetSamples();

            // Duplicates are judged by the sample type's equality, and the set's enumeration order
            // need not match the original order of the step's samples.
            var set = new HashSet<Sample.Sample>(samples);
            return new LessonStep(lessonStep.GetTime(), set.ToList());
        }
    }
}
