/*
 * Drives the patch loading scene. Start builds the presenter from both scene graphs, then
 * synchronizes additional content and, when that finishes, decides how to reach the pad scene. If
 * an onboarding variation is already stored, it loads the pad scene at once; otherwise it requests
 * a variation, then the weekly featured track, and only then loads. Loading shows a start message,
 * sends the application start event and loads the pad scene asynchronously.
 */
using SamplerScripts.AdditionalContent;
using SamplerScripts.ApplicationPackage;
using SamplerScripts.Async;
using SamplerScripts.Common;
using SamplerScripts.IntroCarousel;
using SamplerScripts.PatchLoadingScene;
using SamplerScripts.SampleRepository;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SamplerScripts.Patch
{
    public class PatchLoadingScreen : MonoBehaviour
    {
        [SerializeField] private Text _statusText;

        private PatchLoadingPresenter _patchLoadingPresenter;

        private void Start()
        {
            _patchLoadingPresenter = new PatchLoadingPresenter(this,
                PatchLoadingSceneGraph.GetOnBoardingVariationManager(), ApplicationGraph.GetOnBoardingVariationStorage(), ApplicationGraph.GetWeeklyFeaturedTrackManager(),
                ApplicationGraph.GetExternalSamplePackDownloader());

            var additionalContentSynchronizer = PatchLoadingSceneGraph.GetAdditionalContentSynchronizer();
            additionalContentSynchronizer.Synchronize(GetOnboardingVariation);
        }

        private void OnDestroy()
        {
            _patchLoadingPresenter.Destroy();
        }

        public void SetStatusMessage(string infoMessage)
        {
            _statusText.text = infoMessage;
        }

        private void GetOnboardingVariation()
        {
            if (_patchLoadingPresenter.HasOnboardingVariation())
            {
                LoadingPadSceneJob();
            }
            else
            {
                _patchLoadingPresenter.RequestVariation(OnVariationReceived);
            }
        }

        /// <summary>
        /// The received variation is not used here; its arrival only moves the chain on to the
        /// featured track request.
        /// </summary>
        private void OnVariationReceived(VariationsValue variation)
        {
            _patchLoadingPresenter.RequestWeeklyFeaturedTrack(OnWeeklyFeaturedTrackReceived);
        }

        private void OnWeeklyFeaturedTrackReceived(Config.WeeklyFeaturedTrack weeklyFeaturedTrack)
        {
            // The track value is not used here; its arrival only lets loading begin.
            LoadingPadSceneJob();
        }

        private void LoadingPadSceneJob()
        {
            SetStatusMessage("Starting...");
            ApplicationGraph.GetEventManager().SendApplicationStartEvent();

            SceneManager.LoadSceneAsync("SamplerResources/PadScene/PadScene");
        }
    }
}
