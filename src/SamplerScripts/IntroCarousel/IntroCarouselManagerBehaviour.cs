/*
 * Unity component that decides whether the intro carousel still needs showing from a stored
 * completion flag created in Awake. It instantiates the carousel screen prefab along with an
 * onboarding-open event, and records completion when MarkCarouselAsCompleted is called.
 */
using SamplerScripts.ApplicationPackage;
using UnityEngine;

namespace SamplerScripts.IntroCarousel {
    public class IntroCarouselManagerBehaviour : MonoBehaviour, IntroCarouselManager {
        [SerializeField] private IntroCarouselScreenBehaviour _introCarouselScreenPrefab;
        private IntroCarouselStorage _introCarouselStorage;

        private void Awake() {
            _introCarouselStorage = new IntroCarouselStorage();
        }

        public bool ShouldCarouselBeShown() {
            return !_introCarouselStorage.DidAlreadyCompleteIntroCarousel();
        }

        public void ShowCarousel() {
            Instantiate(_introCarouselScreenPrefab);

            ApplicationGraph.GetEventManager().SendOnBoardingScreenOpen();
        }

        public void MarkCarouselAsCompleted() {
            _introCarouselStorage.OnIntroCarouselCompleted();
        }
    }
}
