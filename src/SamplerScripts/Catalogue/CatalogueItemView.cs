/*
 * Display contract for one catalogue entry. It sets the cover, title and genre, and toggles the
 * current, preview, play, lesson, premium, VIP, lesson-included and new indicators or buttons. It
 * also sets the preview playing state and runs highlight or idle animations.
 */
using SamplerScripts.SampleRepository;

namespace SamplerScripts.Catalogue {
    public interface CatalogueItemView {
        void SetCurrentIndicatorVisibility(bool visible);

        void SetPreviewButtonVisibility(bool visible);

        void SetPreviewIndicator(bool playing);

        void SetCover(SamplePackCover samplePackCover);

        void SetTitle(string title);

        void SetGenre(string genre);

        void SetPlayButtonVisibility(bool visible);

        void SetLessonButtonVisibility(bool visible);

        void SetGetPremiumButtonVisibility(bool visible);

        void SetGetVipButtonVisibility(bool visible);

        void SetLessonIncludedIndicatorVisibility(bool visible);

        void PlayHighlightAnimation();

        void PlayIdleAnimation();

        void SetNewIndicatorVisibility(bool visible);
    }
}
