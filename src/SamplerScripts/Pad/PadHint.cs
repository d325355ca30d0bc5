using SamplerScripts.Lesson;
using UnityEngine;
using UnityEngine.UI;

namespace SamplerScripts.Pad
{
    /// <summary>
    /// PadHint is responsible for displaying the transition information between
    /// two different Pads during a Lesson.
    /// </summary>
    public class PadHint : MonoBehaviour
    {
        #region Editor assigned field
        [SerializeField]
        private Image _hintImage;
        #endregion

        private LessonHint _lessonHint;

        private const float StartingAlpha = 0.3f;

        #region Lifecycle

        private void Start()
        {
            _hintImage.color = new Color(1f, 1f, 1f, StartingAlpha);
        }

        #endregion

        public void SetLessonHint(LessonHint lessonHint)
        {
            _lessonHint = lessonHint;
        }

        public LessonHint GetLessonHint()
        {
            return _lessonHint;
        }

        /// <summary>
        /// UpdateScale scales up the PadHint and fill up its transparency by
        /// an amount depending on the PadHint's lifespan and the currentTime.
        /// </summary>
        public void UpdateScale(float currentTime)
        {
            // The hint reaches full size 0.1 s before its end time, so it is complete before the
            // next pad is due.
            var realEndTime = _lessonHint.EndTime - 0.1f;
            var progress = (currentTime - _lessonHint.StartTime)/(realEndTime - _lessonHint.StartTime);
            // Scale is kept between 0 and 1, while alpha is bounded by Lerp clamping; before
            // StartTime progress is negative, so the hint has no size and alpha stays at the
            // starting value.
            var scale = Mathf.Max(0f, Mathf.Min(1f, progress));
            _hintImage.rectTransform.localScale = new Vector3(scale, scale, scale);

            var alpha = Mathf.Lerp(StartingAlpha, 1f, progress);
            var color = _hintImage.color;
            _hintImage.color = new Color(color.r, color.g, color.b, alpha);
        }
    }
}
