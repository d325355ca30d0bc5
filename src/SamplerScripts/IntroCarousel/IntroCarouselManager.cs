namespace SamplerScripts.IntroCarousel {
    /// <summary>
    /// Callers ask whether to show the carousel, show it, then mark it completed.
    /// </summary>
    public interface IntroCarouselManager {
        /// The launch count decide if we display or not the managed Intro carousel
        /// All tests are already made in the implementation
        bool ShouldCarouselBeShown();

        void ShowCarousel();

        /// Should be called when user has terminated the first launch dialog sequence with positive response.
        void MarkCarouselAsCompleted();
    }
}
