/*
 * Keeps the lesson toolbar in step with the lesson manager. A progress bar's fill and color follow
 * lesson progress and mode, and an auto-mode toggle's sprite and label show the current mode.
 * Managers are fetched in Awake, and events are subscribed in Start, where the toggle and the
 * progress fill are also synced once; OnDestroy unsubscribes. Stop, retry and toggle clicks do no
 * work here; they only raise events for other code to handle.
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
    /// LearningButtonHandler is responsible for:
    ///     - Changing its state depending on the progress made during the current Lesson
    ///     - Triggering the update of the progress made during the Lesson
    ///     - Exiting the Lesson and returning to the Freestyle initial state
    /// </summary>
    public class LearningButtonHandler : MonoBehaviour
    {
        #region Editor assigned fields
        /// <summary>
        /// Its fillAmount is set directly from the manager's progress value.
        /// </summary>
        public Image InternalProgressLessonImage;
        /// <summary>
        /// Bar tint for manual lessons; ProgressBarLessonAutoColor is used in auto mode.
        /// </summary>
        public Color ProgressBarLessonManualColor;
        public Color ProgressBarLessonAutoColor;
        
        [SerializeField]
        private Sprite _autoModeSprite;
        [SerializeField]
        private Sprite _manualModeSprite;
        
        /// <summary>
        /// Label texts shown on the toggle for each mode, paired with the sprites above.
        /// </summary>
        [SerializeField]
        private string _autoModeText;
        [SerializeField]
        private string _manualModeText;

        [SerializeField]
        private Button _toggleAutoModeButton;
        [SerializeField]
        private Image _toggleAutoModeButtonImage;
        [SerializeField]
        private Text _toggleAutoModeButtonText;
        #endregion

        #region Events
        public event Action ClearLessonClickListener;
        public event Action ToggleAutoModeClickListener;
        public event Action RetryLessonButtonClickListener;
        #endregion

        private LessonManager _lessonManager;
        private SampleManager _sampleManager;

        #region Lifecycle
        private void Awake()
        {
            _lessonManager = PadSceneGraph.GetLessonManager();
            _sampleManager = PadSceneGraph.GetSampleManager();
        }

        private void Start()
        {
            _lessonManager.LessonStartedEvent += LessonManagerOnLessonStartedEvent;
            _lessonManager.LessonProgressedEvent += LessonManagerOnLessonProgressed;
            _lessonManager.CurrentLessonModeChangedEvent += LessonManagerOnCurrentLessonModeChangedEvent;
            
            SyncToggleAutoModeButton();
            
            // The initial fill comes from the manager, so a lesson that is already running shows
            // its progress.
            InternalProgressLessonImage.fillAmount = _lessonManager.GetProgress();
        }
        
        private void OnDestroy()
        {
            _lessonManager.LessonStartedEvent -= LessonManagerOnLessonStartedEvent;
            _lessonManager.LessonProgressedEvent -= LessonManagerOnLessonProgressed;
            _lessonManager.CurrentLessonModeChangedEvent -= LessonManagerOnCurrentLessonModeChangedEvent;
        }
        #endregion

        #region UI events

        [UsedImplicitly]
        public void OnStopLessonClicked()
        {
            if (ClearLessonClickListener != null)
            {
                ClearLessonClickListener();
            }
        }

        [UsedImplicitly]
        public void OnRetryLessonClicked()
        {
            if (RetryLessonButtonClickListener != null)
            {
                RetryLessonButtonClickListener();
            }
        }

        [UsedImplicitly]
        public void OnToggleAutoModeLessonsClicked()
        {
            if (ToggleAutoModeClickListener != null)
            {
                ToggleAutoModeClickListener();
            }
        }
        #endregion

        #region UI sync method

        private void LessonManagerOnLessonStartedEvent(Lesson.Lesson lesson, LessonMode lessonMode)
        {
            // A started lesson sets the bar from the manager's own progress, not from an event
            // argument.
            InternalProgressLessonImage.fillAmount = _lessonManager.GetProgress();
            SyncProgressLessonColor(lessonMode);
        }
        
        private void LessonManagerOnLessonProgressed(float progress, LessonMode lessonMode)
        {
            InternalProgressLessonImage.fillAmount = progress;
            SyncProgressLessonColor(lessonMode);
        }

        /// <summary>
        /// A mode change refreshes only the toggle; the bar color updates on the next start or
        /// progress event.
        /// </summary>
        private void LessonManagerOnCurrentLessonModeChangedEvent(LessonMode lessonMode)
        {
            SyncToggleAutoModeButton();
        }

        private void SyncToggleAutoModeButton()
        {
            // Without a current lesson samplePack is null, which counts as supported, so the
            // toggle stays visible.
            var lesson = _lessonManager.GetCurrentLesson();
            var samplePack = lesson == null ? null : _sampleManager.GetSamplePack(lesson.GetSamplePackId());
            
            var isAutoModeUnsupported = samplePack != null && !samplePack.IsAutoModeSupported();
            
            if (isAutoModeUnsupported)
            {
                _toggleAutoModeButton.gameObject.SetActive(false);
                return;
            }
            
            _toggleAutoModeButton.gameObject.SetActive(true);
            
            var lessonMode = _lessonManager.GetCurrentMode();
            // Any mode other than Manual or Auto throws instead of leaving stale visuals.
            switch (lessonMode)
            {
                case LessonMode.Manual:
                    _toggleAutoModeButtonImage.sprite = _manualModeSprite;
                    _toggleAutoModeButtonText.text = _manualModeText;
                    
                    break;
                case LessonMode.Auto:
                    _toggleAutoModeButtonImage.sprite = _autoModeSprite;
                    _toggleAutoModeButtonText.text = _autoModeText;
                    
                    break;
                default:
                    throw new ArgumentOutOfRangeException("lessonMode", lessonMode, null);
            }
        }

        #endregion
        
        /// <summary>
        /// The mode picks the bar tint; an unknown mode throws, as in SyncToggleAutoModeButton.
        /// </summary>
        private void SyncProgressLessonColor(LessonMode lessonMoode)
        {
            switch (lessonMoode)
            {
                case LessonMode.Manual:
                    InternalProgressLessonImage.color = ProgressBarLessonManualColor;
                    break;
                case LessonMode.Auto:
                    InternalProgressLessonImage.color = ProgressBarLessonAutoColor;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("lessonMoode", lessonMoode, null);
            }
        }
    }
}
