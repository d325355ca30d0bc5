/*
 * Shows the recap screen after a non-auto lesson ends and sends its button clicks to a presenter
 * that drives it. Awake builds a LessonResultPresenter from scene and application services and
 * passes itself in as the view. Start subscribes to the lesson-finished event, and each qualifying
 * result goes to the presenter through SetModel, which then calls back into the view setters. The
 * score and star setters start coroutines that reset the display, wait a shared delay and then
 * animate frame by frame. HideView stops both coroutines and OnDestroy stops the star one, so a
 * hidden screen does not keep animating.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using SamplerScripts.Common;
using SamplerScripts.Rating.Dialog;
using SamplerScripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace SamplerScripts.Lesson.ResultScreen
{
    /// <summary>
    /// LessonResultScreen is responsible for:
    ///     - Showing a complete recap after a Lesson was finished.
    ///     - Starting the next Lesson of the current SamplePack.
    ///     - Restarting the current Lesson.
    ///     - Returning to the Freestyle view.
    ///     - Providing information about the next Lesson.
    /// The result is given by LessonManager in the LessonFinishedEvent event.
    /// </summary>
    public class LessonResultScreen : ScreenBehaviour, LessonResultView
    {
        /// <summary>
        /// Pause, shared by the score count-up and the star fill, between a setter call and the
        /// start of its animation.
        /// </summary>
        private const float ResultAnimationsDelay = 0.75f;
        /// <summary>
        /// Seconds to fill one whole star; a partial star takes proportionally less time, so 0.5 of
        /// a star takes 0.2 s.
        /// </summary>
        private const float StarAnimationDuration = 0.4f;

        public Text InternalCurrentScoreText;
        public Text InternalBestScoreText;
        /// <summary>
        /// Must hold exactly Lessons.NumberOfMaxStarsPerLesson images, which Awake checks.
        /// </summary>
        public Image[] InternalStars;
        /// <summary>
        /// Indexed in parallel with InternalStars: the particle system at index i plays when star i
        /// fills completely.
        /// </summary>
        public ParticleSystem[] InternalStarParticleSystems;
        public GameObject InternalNextButton;
        public RatingDialogScreenBehaviour RatingPopup;

        [SerializeField]
        private GameObject _nextLessonExplanation;

        private LessonManager _lessonManager;
        private LessonResultPresenter _presenter;

        /// <summary>
        /// Handles to the running coroutines, kept so they can be stopped; null when none has been
        /// started or after a stop.
        /// </summary>
        private IEnumerator _starAnimation;
        private IEnumerator _scoreAnimation;

        protected override void Awake()
        {
            base.Awake();

            _lessonManager = PadScene.PadSceneGraph.GetLessonManager();
            var sampleManager = PadScene.PadSceneGraph.GetSampleManager();
            var eventManager = ApplicationPackage.ApplicationGraph.GetEventManager();
            var inappManager = PadScene.PadSceneGraph.GetInappManager();
            var configStorage = ApplicationPackage.ApplicationGraph.GetConfigStorage();
            _presenter = new LessonResultPresenter(this, _lessonManager, sampleManager, eventManager,
                inappManager, configStorage);

            // Fails at load if the editor-assigned star images don't match the allowed star count,
            // instead of misdrawing stars later.
            if (InternalStars.Length != Lessons.NumberOfMaxStarsPerLesson)
            {
                throw new MissingFieldException(
                    "Wrong number of stars. InternalStars.Length: " + InternalStars.Length +
                    " != Lessons.NumberOfMaxStarsPerLesson: " + Lessons.NumberOfMaxStarsPerLesson);
            }
        }

        private void Start()
        {
            // Removed again in OnDestroy, so results are received only while this object exists.
            _lessonManager.LessonFinishedEvent += LessonManagerOnLessonFinished;
        }

        private void OnDestroy()
        {
            // Clears any star particles before the component goes away.
            StopStarsAnimation();

            _lessonManager.LessonFinishedEvent -= LessonManagerOnLessonFinished;
        }

        [UsedImplicitly]
        public void OnExitButtonClicked()
        {
            _presenter.OnExitClicked();
        }

        [UsedImplicitly]
        public void OnRestartButtonClicked()
        {
            _presenter.OnRestartClicked();
        }

        [UsedImplicitly]
        public void OnNextButtonClicked()
        {
            _presenter.OnNextClicked();
        }

        private void LessonManagerOnLessonFinished(LessonScoreResult lessonScoreResult, LessonMode lessonMode)
        {
            // Auto-mode results are ignored; only other modes reach the presenter and update this
            // screen.
            if (lessonMode == LessonMode.Auto)
            {
                return;
            }

            _presenter.SetModel(lessonScoreResult);
        }

        public void ShowView()
        {
            Show(TransitionOrientation.Bottom);
        }

        public void HideView()
        {
            Hide(TransitionOrientation.Bottom);

            // Cancels animations that are still running, so a later display starts fresh from the
            // setters.
            StopStarsAnimation();
            StopScoreAnimation();
        }

        public void SetBestScorePrecentage(float bestScorePercentage)
        {
            // Uses one decimal place, so 87.34 is shown as "BEST SCORE 87.3%".
            InternalBestScoreText.text = "BEST SCORE " + bestScorePercentage.ToString("0.0") + "%";
        }

        public void SetCurrentScorePercentage(float currentScorePercentage)
        {
            StartScoreAnimation(currentScorePercentage);
        }

        public void SetNumberOfStars(float numberOfStars)
        {
            // The count is fractional: 2.5 fills two stars fully and the third halfway.
            StartStarsAnimation(numberOfStars);
        }

        public void SetNextButtonVisibility(bool visible)
        {
            InternalNextButton.SetActive(visible);
        }

        public void SetNextLessonExplanationVisibility(bool visible)
        {
            _nextLessonExplanation.SetActive(visible);
        }

        public void ShowRatingDialog()
        {
            StartCoroutine(DisplayRatingPopupWithDelay());
        }

        private IEnumerator DisplayRatingPopupWithDelay()
        {
            // Waits two seconds of scaled game time before showing the rating popup.
            yield return new WaitForSeconds(2);
            RatingPopup.Show(TransitionOrientation.Bottom);
        }

        private void StartStarsAnimation(float numberOfStars)
        {
            // Stored so StopStarsAnimation can cancel this run.
            _starAnimation = StarAnimation(numberOfStars, StarAnimationDuration);
            StartCoroutine(_starAnimation);
        }

        private void StopStarsAnimation()
        {
            if (_starAnimation == null)
            {
                return;
            }

            StopCoroutine(_starAnimation);
            _starAnimation = null;

            // Stops and clears the particles started for full stars, so none linger after a
            // cancel.
            for (var i = 0; i < InternalStarParticleSystems.Length; i++)
            {
                InternalStarParticleSystems[i].Stop();
                InternalStarParticleSystems[i].Clear();
            }
        }

        /// <summary>
        /// Fills the stars from left to right, giving each up to 1 of the remaining amount over a
        /// time proportional to its fill. For example, 2.5 stars at 0.4 s per star fill 1 (0.4 s),
        /// then 1 (0.4 s), then 0.5 (0.2 s), and then the loop stops.
        /// </summary>
        private IEnumerator StarAnimation(float numberOfStars, float maxFillTimePerStar)
        {
            // Every star is reset to empty first, so a zero or negative result shows empty stars
            // with no delay.
            foreach (var star in InternalStars)
            {
                star.fillAmount = 0;
            }

            var remainingFillAmount = numberOfStars;

            if (remainingFillAmount <= 0)
            {
                yield break;
            }

            yield return new WaitForSeconds(ResultAnimationsDelay);

            for (int i = 0; i < InternalStars.Length; i++)
            {
                var fillAmount = Math.Min(1, remainingFillAmount);
                remainingFillAmount -= fillAmount;

                var fillTime = fillAmount * maxFillTimePerStar;
                var currentTime = 0f;
                var star = InternalStars[i];
                star.fillAmount = 0;

                // Each frame sets the fill to the elapsed fraction of fillTime, then yields until
                // the next frame.
                while (currentTime < fillTime)
                {
                    var relativeProgress = Mathf.Lerp(0f, 1f, currentTime / fillTime);
                    star.fillAmount = fillAmount * relativeProgress;

                    currentTime += Time.deltaTime;
                    yield return null;
                }

                // Snaps to the exact target, because the fill set on the last frame falls short of
                // it.
                star.fillAmount = fillAmount;
                
                // Only a completely filled star plays its particle system, taken from the same
                // index.
                if (Floats.AreEquals(star.fillAmount, 1, 1e-08f))
                {
                    InternalStarParticleSystems[i].Play();
                }

                // Once the amount is spent, the remaining stars are left at zero.
                if (remainingFillAmount <= 0)
                {
                    break;
                }
            }
        }

        private void StartScoreAnimation(float score)
        {
            _scoreAnimation = ScoreAnimation(score);
            StartCoroutine(_scoreAnimation);
        }

        private void StopScoreAnimation()
        {
            if (_scoreAnimation == null)
            {
                return;
            }

            StopCoroutine(_scoreAnimation);
            _scoreAnimation = null;
        }

        /// <summary>
        /// Counts the text up from 0.0% to the final score after the shared delay. The duration
        /// scales with the score (1.2 s for 100, 0.6 s for 50), so every score rises at the same
        /// rate.
        /// </summary>
        private IEnumerator ScoreAnimation(float score)
        {
            InternalCurrentScoreText.text = "0.0%";

            // A zero or negative score stays at 0.0%.
            if (score <= 0)
            {
                yield break;
            }

            yield return new WaitForSeconds(ResultAnimationsDelay);

            var duration = 1.2f * score / 100;
            var currentTime = 0f;

            while (currentTime < duration)
            {
                var relativeProgress = Mathf.Lerp(0f, 1f, currentTime / duration);
                var intermediateScore = score * relativeProgress;

                InternalCurrentScoreText.text = intermediateScore.ToString("0.0") + "%";

                currentTime += Time.deltaTime;
                yield return null;
            }

            // Set last, so the text ends on the exact score whatever the frame timing.
            InternalCurrentScoreText.text = score.ToString("0.0") + "%";
        }
    }
}
