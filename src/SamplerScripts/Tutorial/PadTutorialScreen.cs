using UnityEngine;

namespace SamplerScripts.Tutorial
{
    /// <summary>
    /// Overlay over the pads that points at the start-lesson button while auto lessons are still
    /// to discover; PadScreen shows and hides it.
    /// </summary>
    public class PadTutorialScreen : MonoBehaviour, PadTutorialView
    {
        [SerializeField] private GameObject _startLessonButton;

        public void HideStartLessonButton()
        {
            _startLessonButton.SetActive(false);
        }
    }
}
