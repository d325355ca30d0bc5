using UnityEngine;

namespace SamplerScripts.Pad
{
    /// <summary>
    /// AdaptiveToolbar holds the FreestyleButton and LearningButton and is resposible
    /// to display the one appropriate to the active View.
    /// </summary>
    public class AdaptiveToolbar : MonoBehaviour
    {
        #region Fields

        public FreestyleButtonHandler FreestyleButtonHandler;
        public LearningButtonHandler LearningButtonHandler;

        #endregion
        
        #region API

        /// <summary>
        /// Exactly one of the two buttons is active at a time; the freestyle view shows the
        /// freestyle button and hides the learning one.
        /// </summary>
        public void ShowFreestyleView()
        {
            FreestyleButtonHandler.gameObject.SetActive(true);
            LearningButtonHandler.gameObject.SetActive(false);
        }

        /// <summary>
        /// Mirror of ShowFreestyleView, used while a lesson is in progress.
        /// </summary>
        public void ShowLearningView()
        {
            LearningButtonHandler.gameObject.SetActive(true);
            FreestyleButtonHandler.gameObject.SetActive(false);
        }

        #endregion
    }
}
