using System.Collections.Generic;
using BRAROTIA.Labs.UI.ListView;
using SamplerScripts.Catalogue;
using SamplerScripts.Common;
using SamplerScripts.InHouseAds;
using SamplerScripts.Lesson.ListScreen;
using SamplerScripts.Lesson.ResultScreen;
using SamplerScripts.Rating.Dialog;
using SamplerScripts.Store;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.Scenes.Kit;

namespace Host.Scenes
{
    /// <summary>The screens of the pad scene that open over the pads.</summary>
    public class Screens
    {
        public CatalogueScreen Catalogue;
        public LessonListScreen LessonList;
        public LessonResultScreen LessonResult;
        public StoreScreen Store;
        public InHouseAdsScreen InHouseAds;
        public RatingDialogScreenBehaviour Rating;

        /// <summary>
        /// Rating is built first because the lesson result screen keeps a reference to it.
        /// </summary>
        public static Screens Build()
        {
            // Moving Rating after BuildLessonResult would hand that screen a null RatingPopup.
            var screens = new Screens {Rating = BuildRating()};
            screens.Catalogue = BuildCatalogue();
            screens.LessonList = BuildLessonList();
            screens.LessonResult = BuildLessonResult(screens.Rating);
            screens.Store = BuildStore();
            screens.InHouseAds = BuildInHouseAds();
            return screens;
        }

        /// <summary>
        /// The ScrollRect sits on the list object itself, and the layout group sits on its
        /// "Content" child, which holds the rows.
        /// </summary>
        private static StaticListView List(Transform parent)
        {
            var list = Add<StaticListView>("List", parent);
            list.InternalScrollRect = list.gameObject.AddComponent<ScrollRect>();
            list.InternalVerticalLayoutGroup = Add<VerticalLayoutGroup>("Content", list.transform);
            return list;
        }

        private static CatalogueScreen BuildCatalogue()
        {
            var catalogue = Screen<CatalogueScreen>("CatalogueScreen", 10);
            // Handlers are named with nameof, so renaming a handler is compile-checked. Buttons
            // that nothing stores are reached only through these handlers.
            Button(catalogue.transform, "BackButton", catalogue, nameof(CatalogueScreen.OnBackButtonClicked), "BACK");
            // Field names given to Set are plain strings. The StoreScreen fields below show they
            // target private serialized fields, which a rename would silently miss.
            catalogue.Set("_premiumButton", Button(catalogue.transform, "VipButton", catalogue, nameof(CatalogueScreen.OnVipButtonClicked), "VIP"));
            catalogue.InternalStaticListView = List(catalogue.transform);
            catalogue.InternalCatalogueItemBinder = Add<CatalogueItemBinder>("ItemBinder", catalogue.transform);
            // The binder gets an asset built from CatalogueItem rather than a child of the screen.
            catalogue.InternalCatalogueItemBinder.InternalPrefab = Engine.BuildAsset(CatalogueItem);
            catalogue.InternalCatalogueFooterBinder = Add<CatalogueFooterBinder>("FooterBinder", catalogue.transform);
            // The footer view is built the same way, as an asset made by this lambda.
            catalogue.InternalCatalogueFooterBinder.CatalogueFooterView = Engine.BuildAsset(() =>
            {
                var footer = Add<CatalogueFooterView>("Footer");
                footer.TextUi = Text(footer.transform, "Text");
                return footer;
            });
            catalogue.InternalFooterText = "New packs every week";
            return catalogue;
        }

        private static CatalogueItemViewBehaviour CatalogueItem()
        {
            var item = Add<CatalogueItemViewBehaviour>("CatalogueItem");
            ((RectTransform) item.transform).sizeDelta = new Vector2(1000, 200);
            item.InternalCover = Image(item.transform, "Cover");
            item.InternalTitle = Text(item.transform, "Title");
            item.InternalGenreText = Text(item.transform, "Genre");
            item.InternalPreviewImageContainer = New("Preview", item.transform);
            item.InternalPreviewImage = Image(item.InternalPreviewImageContainer.transform, "Indicator");
            item.InternalPreviewButton = Button(item.transform, "PreviewButton", item, nameof(CatalogueItemViewBehaviour.OnPreviewButtonClicked), "PREVIEW");
            Button play = Button(item.transform, "PlayButton", item, nameof(CatalogueItemViewBehaviour.OnPlayButtonClicked), "PLAY");
            // The play button's animator is also stored on the item as _playButtonAnimator, with
            // the Idle and Highlight states named here.
            var playAnimator = play.gameObject.AddComponent<Animator>();
            playAnimator.AddState("Idle", 1f);
            playAnimator.AddState("Highlight", 1f);
            return item.Set("_inPreviewIndicator", Sprite.Create("preview-playing"))
                .Set("_notInPreviewIndicator", Sprite.Create("preview-stopped"))
                .Set("_leftIndicator", Image(item.transform, "CurrentIndicator"))
                .Set("_playButton", play)
                .Set("_playButtonAnimator", playAnimator)
                .Set("_lessonButton", Button(item.transform, "LessonButton", item, nameof(CatalogueItemViewBehaviour.OnLessonButtonClicked), "LESSONS"))
                .Set("_getPremiumButton", Button(item.transform, "GetPremiumButton", item, nameof(CatalogueItemViewBehaviour.OnGetPremiumButtonClicked), "WATCH AD TO UNLOCK"))
                .Set("_getVipButton", Button(item.transform, "GetVipButton", item, nameof(CatalogueItemViewBehaviour.OnGetVipButtonClicked), "GET VIP"))
                .Set("_lessonIncludedIndicator", Text(item.transform, "LessonIncluded"))
                .Set("_newIndicator", Text(item.transform, "New", "NEW").gameObject);
        }

        private static LessonListScreen BuildLessonList()
        {
            var lessonList = Screen<LessonListScreen>("LessonListScreen", 10);
            // Each lesson row comes from the LessonItem asset. The binder is created before the
            // list it feeds.
            var binder = Add<LessonItemBinder>("ItemBinder", lessonList.transform).Set("_itemPrefab", Engine.BuildAsset(LessonItem));
            Button(lessonList.transform, "CatalogueButton", lessonList, nameof(LessonListScreen.OnCatalogueButtonClicked), "CATALOGUE");
            return lessonList.Set("_staticListView", List(lessonList.transform))
                .Set("_lessonItemBinder", binder)
                .Set("_title", Text(lessonList.transform, "Title"))
                .Set("_totalStars", Text(lessonList.transform, "TotalStars"))
                .Set("_totalLessons", Text(lessonList.transform, "TotalLessons"))
                .Set("_premiumButton", Button(lessonList.transform, "PremiumButton", lessonList, nameof(LessonListScreen.OnPremiumButtonClicked), "UNLOCK ALL"));
        }

        private static LessonListItemViewBehaviour LessonItem()
        {
            var item = Add<LessonListItemViewBehaviour>("LessonItem");
            ((RectTransform) item.transform).sizeDelta = new Vector2(1000, 300);
            // Rows use this green by default and gray when locked.
            item.LeftIndicatorDefaultColor = new Color(0.2f, 0.8f, 0.2f);
            item.LeftIndicatorLockedColor = Color.gray;
            return item.Set("_playButton", Button(item.transform, "PlayButton", item, nameof(LessonListItemViewBehaviour.OnLessonListItemViewClicked), "PLAY"))
                .Set("_title", Text(item.transform, "Title"))
                .Set("_bestScore", Text(item.transform, "BestScore"))
                .Set("_lastScore", Text(item.transform, "LastScore"))
                .Set("_lockIcon", Image(item.transform, "Lock"))
                .Set("_leftIndicator", Image(item.transform, "LeftIndicator"))
                .Set("_star1FilledImage", Image(item.transform, "Star1"))
                .Set("_star2FilledImage", Image(item.transform, "Star2"))
                .Set("_star3FilledImage", Image(item.transform, "Star3"))
                .Set("_padsPreviewDeckA", PadPreview(item.transform, "PadsDeckA"))
                .Set("_padsPreviewDeckB", PadPreview(item.transform, "PadsDeckB"));
        }

        private static PadPreviewView PadPreview(Transform parent, string name)
        {
            var preview = Add<PadPreviewView>(name, parent);
            preview.Pads = new List<Image>();
            // Twelve pads per deck, named Pad1 to Pad12. Index i in Pads holds "Pad" + (i + 1), so
            // Pads[0] is Pad1.
            for (int i = 0; i < 12; i++) preview.Pads.Add(Image(preview.transform, "Pad" + (i + 1)));
            // Both lesson rows have two decks, so each row holds 24 pad images.
            return preview.Set("_imageEnablePad", Sprite.Create("preview-pad-enabled"))
                .Set("_imageDisablePad", Sprite.Create("preview-pad-disabled"))
                .Set("_colorUnlockedLesson", Color.white)
                .Set("_colorLockedLesson", Color.gray);
        }

        private static LessonResultScreen BuildLessonResult(RatingDialogScreenBehaviour rating)
        {
            var result = Screen<LessonResultScreen>("LessonResultScreen", 20);
            result.InternalCurrentScoreText = Text(result.transform, "Score");
            result.InternalBestScoreText = Text(result.transform, "BestScore");
            // Stars and particle systems line up by index: entry i of each array belongs to star i
            // + 1. Both arrays must keep three entries in the same order.
            result.InternalStars = new[] {Image(result.transform, "Star1"), Image(result.transform, "Star2"), Image(result.transform, "Star3")};
            result.InternalStarParticleSystems = new[]
            {
                Add<ParticleSystem>("Star1Particles", result.transform), Add<ParticleSystem>("Star2Particles", result.transform), Add<ParticleSystem>("Star3Particles", result.transform)
            };
            Button(result.transform, "ExitButton", result, nameof(LessonResultScreen.OnExitButtonClicked), "EXIT");
            Button(result.transform, "RestartButton", result, nameof(LessonResultScreen.OnRestartButtonClicked), "RESTART");
            // The result screen takes the Next button as a GameObject, not as a Button.
            result.InternalNextButton = Button(result.transform, "NextButton", result, nameof(LessonResultScreen.OnNextButtonClicked), "NEXT").gameObject;
            // This is the same dialog instance as Screens.Rating, not a second copy.
            result.RatingPopup = rating;
            // The explanation is stored as a GameObject.
            return result.Set("_nextLessonExplanation", Text(result.transform, "NextLessonExplanation", "Score 75% to unlock the next lesson").gameObject);
        }

        private static StoreScreen BuildStore()
        {
            var store = Screen<StoreScreen>("StoreScreen", 30);
            Button(store.transform, "BuyWeeklyButton", store, nameof(StoreScreen.OnBuyWeeklyButtonClicked), "WEEKLY");
            // _weekPriceText and _annualPriceText are StoreScreen's private serialized fields, so
            // these strings must match their names.
            store.Set("_weekPriceText", Text(store.transform, "WeeklyPrice"));
            Button(store.transform, "BuyAnnualButton", store, nameof(StoreScreen.OnBuyAnnualButtonClicked), "ANNUAL");
            store.Set("_annualPriceText", Text(store.transform, "AnnualPrice"));
            Button(store.transform, "RestoreButton", store, nameof(StoreScreen.OnRestoreButtonClicked), "RESTORE");
            Button(store.transform, "CloseButton", store, nameof(StoreScreen.OnCloseButtonClicked), "CLOSE");
            return store;
        }

        private static InHouseAdsScreen BuildInHouseAds()
        {
            var ads = Screen<InHouseAdsScreen>("InHouseAdsScreen", 40);
            // The ad offer and the loader are sibling containers under the screen.
            // InHouseAdsScreen gets each one as a separate field.
            GameObject store = New("StoreAd", ads.transform);
            Text(store.transform, "Title", "Try premium for free");
            Button(store.transform, "StartFreeTrialButton", ads, nameof(InHouseAdsScreen.OnStartFreeTrialButtonClicked), "START FREE TRIAL");
            Button(store.transform, "BackButton", ads, nameof(InHouseAdsScreen.OnBackButtonClicked), "NO THANKS");
            GameObject loading = New("Loading", ads.transform);
            return ads.Set("_storeContent", store).Set("_loadingContent", loading).Set("_loaderAnimator", Loader(loading.transform));
        }

        private static RatingDialogScreenBehaviour BuildRating()
        {
            var rating = Screen<RatingDialogScreenBehaviour>("RatingDialog", 50);
            // No label is passed here. The Label texts added below are what the dialog stores.
            Button rate = Button(rating.transform, "RateButton", rating, nameof(RatingDialogScreenBehaviour.OnRateClicked));
            Button dismiss = Button(rating.transform, "DismissButton", rating, nameof(RatingDialogScreenBehaviour.OnDismissClicked));
            // _rateButton and _dismissButton receive the Text labels, not the Buttons.
            return rating.Set("_sparkleParticle", Add<ParticleSystem>("Sparkles", rating.transform))
                .Set("_title", Text(rating.transform, "Title"))
                .Set("_rateButton", Text(rate.transform, "Label"))
                .Set("_dismissButton", Text(dismiss.transform, "Label"));
        }
    }
}
