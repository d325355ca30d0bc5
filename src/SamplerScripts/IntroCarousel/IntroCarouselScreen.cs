/*
 * Screen contract: hide, show an error, show the free-trial popup, or switch to premium for free.
 */
namespace SamplerScripts.IntroCarousel {
    public interface IntroCarouselScreen {
        void Hide();

        void ShowErrorMessage(string title, string message);

        void ShowFreeTrialPopUp();

        void SwitchToPremiumVersionForFree();
    }
}
