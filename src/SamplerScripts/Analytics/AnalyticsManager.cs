/*
 * Initialises the Facebook SDK when the component wakes and reports each lesson start as a
 * viewed-content app event. In Start, which runs after Awake, the lesson manager is fetched from
 * the pad scene graph, and its LessonStartedEvent drives the logging.
 */
using System.Collections.Generic;
using Facebook.Unity;
using SamplerScripts.ApplicationPackage;
using SamplerScripts.Lesson;
using UnityEngine;

namespace SamplerScripts.Analytics
{
    public class AnalyticsManager : MonoBehaviour
    {
        private LessonManager _lessonManager;

        void Awake()
        {
            if (FB.IsInitialized)
            {
                // Already initialized, signal an app activation App Event
                FB.ActivateApp();
            }
            else
            {
                // Initialize the Facebook SDK
                FB.Init(FB.ActivateApp, null);
            }
        }

        private void Start()
        {
            _lessonManager = PadScene.PadSceneGraph.GetLessonManager();
            _lessonManager.LessonStartedEvent += LessonManagerOnLessonStartedEvent;
        }

        private void LessonManagerOnLessonStartedEvent(Lesson.Lesson lesson, LessonMode lessonMode)
        {
            SendLessonStartedEvent(lesson);
        }

        private void SendLessonStartedEvent(Lesson.Lesson lesson)
        {
            // Lessons started before the SDK finishes initialising are not logged; the event is
            // dropped, not queued.
            if (FB.IsInitialized)
            {
                var parameters = new Dictionary<string, object>()
                {
                    {AppEventParameterName.ContentID, lesson.GetId()},
                    {AppEventParameterName.ContentType, "lesson"},
                };

                FB.LogAppEvent(AppEventName.ViewedContent, null, parameters);
            }
        }
    }
}
