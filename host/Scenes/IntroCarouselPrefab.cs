using SamplerScripts.Common;
using SamplerScripts.IntroCarousel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using static Host.Scenes.Kit;

namespace Host.Scenes
{
    /// <summary>
    /// The intro carousel screen that the carousel manager instantiates on a first launch: three
    /// slides in a scroll snap, the purchase slide kept aside until the screen appends it, the
    /// descriptions of each page, the pager and the buttons.
    /// </summary>
    public static class IntroCarouselPrefab
    {
        public static IntroCarouselScreenBehaviour Build()
        {
            Canvas canvas = Canvas("IntroCarouselScreen", 60);
            Background(canvas.transform);
            var screen = canvas.gameObject.AddComponent<IntroCarouselScreenBehaviour>();

            var scrollSnap = Stretch(Add<IntroCarouselScrollSnap>("Carousel", canvas.transform));
            Transform content = New("Content", scrollSnap.transform).transform;
            scrollSnap.Set("_content", content);
            scrollSnap.OnPageChangeStart.AddPersistentListener(screen, nameof(IntroCarouselScreenBehaviour.OnCarouselPageChangeStart));
            scrollSnap.OnPageChangeEnd.AddPersistentListener(screen, nameof(IntroCarouselScreenBehaviour.OnCarouselPageChangeEnd));
            for (int i = 1; i <= 3; i++) Slide(content, "Slide" + i);
            screen.ScrollSnap = scrollSnap;
            screen.LastSlide = Slide(canvas.transform, "PurchaseSlide");
            screen.LastSlide.gameObject.SetActive(false);

            Transform descriptions = New("Descriptions", canvas.transform).transform;
            screen.DescriptionContainers = new[]
            {
                Description(descriptions, "Page1", "Play the beat on the pads", 1),
                Description(descriptions, "Page2", "Learn with lessons scored on your timing", 0),
                Description(descriptions, "Page3", "New sample packs every week", 0),
                Description(descriptions, "Page4", "Unlock every pack and lesson", 0)
            };
            screen.Set("_freePremiumDescriptionCanvasGroup", Description(descriptions, "FreePremium", "Premium is yours, for free", 0));

            screen.SwipeRecognizer = Add<IntroCarouselSwipeRecognizer>("SwipeRecognizer", canvas.transform);
            var pager = Add<IntroCarouselPager>("Pager", canvas.transform);
            pager.Dots = new[] {Image(pager.transform, "Dot1"), Image(pager.transform, "Dot2"), Image(pager.transform, "Dot3")};
            pager.NotSelectedColor = Color.gray;
            pager.SelectedColor = Color.white;
            screen.Pager = pager;

            screen.NextButton = Button(canvas.transform, "NextButton", label: "NEXT");
            screen.PurchaseButton = Button(canvas.transform, "PurchaseButton", label: "START FREE TRIAL", active: false);
            screen.AccessPremiumButton = Button(canvas.transform, "AccessPremiumButton", label: "GET PREMIUM", active: false);
            screen.ContinueButton = Button(canvas.transform, "ContinueButton", label: "CONTINUE WITH LIMITED VERSION", active: false);
            screen.ContinueButton.gameObject.AddComponent<CanvasGroup>();

            screen.PrivacyPoliciesContainerIos = Add<CanvasGroup>("PrivacyPoliciesIos", canvas.transform, false);
            screen.PrivacyPoliciesContainerAndroid = Add<CanvasGroup>("PrivacyPolicies", canvas.transform, false);
            var legal = Add<TextMeshProUGUI>("Legal", screen.PrivacyPoliciesContainerAndroid.transform);
            legal.text = "By subscribing you accept the <link=\"link1\">Terms of Use</link> and the <link=\"link3\">Privacy Policy</link>";
            legal.gameObject.AddComponent<TextMeshProLinkClickHandler>();

            GameObject popup = New("FreeTrialPopUp", canvas.transform, false);
            Background(popup.transform);
            Text(popup.transform, "Message", "Try every pack for free for 3 days?");
            Button(popup.transform, "PositiveButton", screen, nameof(IntroCarouselScreenBehaviour.OnFreeTrialPopupPositiveButtonClicked), "TRY FOR FREE");
            Button(popup.transform, "NegativeButton", screen, nameof(IntroCarouselScreenBehaviour.OnFreeTrialPopupNegativeButtonClicked), "NO THANKS");
            screen.FreeTrialPopUp = popup;

            return screen.Set("_internalCamera", canvas);
        }

        private static IntroCarouselVideoSlide Slide(Transform parent, string name)
        {
            var slide = Add<IntroCarouselVideoSlide>(name, parent);
            return slide.Set("_videoPlayer", slide.gameObject.AddComponent<VideoPlayer>())
                .Set("_rawImage", slide.gameObject.AddComponent<RawImage>())
                .Set("_clipResourceName", "intro-" + name.ToLowerInvariant())
                .Set("_spriteCarouselImage1", Sprite.Create(name + "-image-1"))
                .Set("_spriteCarouselImage2", Sprite.Create(name + "-image-2"))
                .Set("_spriteCarouselImage3", Sprite.Create(name + "-image-3"));
        }

        private static CanvasGroup Description(Transform parent, string name, string text, float alpha)
        {
            var group = Add<CanvasGroup>(name, parent);
            group.alpha = alpha;
            Text(group.transform, "Text", text);
            return group;
        }
    }
}
