/*
 * Shows the lesson button only when the current sample pack has at least one lesson, and passes
 * its click on to LessonClickListener subscribers. The button is first evaluated in Start, and the
 * pack-change subscription made in Awake sends later switches through the same
 * UpdateLessonButtonState.
 */
using System;
using JetBrains.Annotations;
using SamplerScripts.Lesson;
using SamplerScripts.PadScene;
using SamplerScripts.Sample;
using UnityEngine;
using UnityEngine.UI;

namespace SamplerScripts.Pad
{
    /// <summary>
    /// FreestyleButtonHandler is responsible for:
    ///     - Changing its state depending on the availability of Lesson for the current SamplePack
    ///     - Triggering the initialization of the new Lesson
    /// </summary>
    public class FreestyleButtonHandler : MonoBehaviour
    {
        #region Fields

        [SerializeField] private Button _lessonButton;

        private SampleManager _sampleManager;
        private LessonManager _lessonManager;
        #endregion

        #region Events

        /// <summary>
        /// Raised on click; with no subscriber, the click does nothing.
        /// </summary>
        public event Action LessonClickListener;

        #endregion
        
        #region Lifecycle
        private void Awake()
        {
            _sampleManager = PadSceneGraph.GetSampleManager();
            _lessonManager = PadSceneGraph.GetLessonManager();

            // Subscribed in Awake, so pack changes raised after this point, including during other
            // objects' Start, are received.
            _sampleManager.CurrentSamplePackIdChangedEvent += OnCurrentSamplePackIdChanged;
        }

        private void Start()
        {
            var currentSamplePackId = _sampleManager.GetCurrentSamplePackId();
            UpdateLessonButtonState(currentSamplePackId);
        }

        private void OnDestroy()
        {
            _sampleManager.CurrentSamplePackIdChangedEvent -= OnCurrentSamplePackIdChanged;
        }
        #endregion

        #region UI events

        [UsedImplicitly]
        public void OnLessonClicked()
        {
            if (LessonClickListener != null)
            {
                LessonClickListener();
            }
        }
        #endregion
        
        private void OnCurrentSamplePackIdChanged(string newSamplePackId)
        {
            UpdateLessonButtonState(newSamplePackId);
        }

        private void UpdateLessonButtonState(string samplePackId)
        {
            var samplePack = _sampleManager.GetSamplePack(samplePackId);
            // The pack's lesson list decides visibility, and an empty list hides the button
            // entirely.
            var lessons = _lessonManager.GetLessons(samplePack);
                
            if (lessons.Count == 0)
            {
                _lessonButton.gameObject.SetActive(false);
            }
            else
            {
                _lessonButton.gameObject.SetActive(true);
            }
        }
    }
}
