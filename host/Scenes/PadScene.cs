using BRAROTIA.Audio;
using GlobalInput;
using SamplerScripts.Analytics;
using SamplerScripts.ApplicationPackage;
using SamplerScripts.Async;
using SamplerScripts.Audio.Preview;
using SamplerScripts.Common;
using SamplerScripts.IntroCarousel;
using SamplerScripts.Lesson;
using SamplerScripts.Pad;
using SamplerScripts.PadScene;
using SamplerScripts.Patch;
using SamplerScripts.Sample;
using SamplerScripts.SampleRepository;
using SamplerScripts.Tutorial;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.Scenes.Kit;

namespace Host.Scenes
{
    /// <summary>
    /// The pad scene: the scene graph with the services it activates, the pad screen and the
    /// screens over it. The graph's injected objects start inactive: its Awake activates them in
    /// order, and the objects whose Awake asks the graph are created after it.
    /// </summary>
    public static class PadScene
    {
        public const string Name = "SamplerResources/PadScene/PadScene";

        public static void Build()
        {
            var patchDataList = Asset<PatchDataList>("Patch/patch-data-list.asset");
            var camera = Add<Camera>("Main Camera");

            // The sample configs are read by the graph's Init without being activated by it.
            var sampleConfigs = Add<SampleConfigsRepository>("SampleConfigsRepository")
                .Set("_sampleConfigs", Asset<SampleConfigs>("Sample/SampleConfigs.asset"));

            GameObject services = New("Services");
            var graph = New("PadSceneGraph").AddComponent<PadSceneGraph>();
            graph.InternalMainCamera = camera;
            graph.InternalSampleConfigsRepository = sampleConfigs;
            graph.InternalEventSystem = Add<EventSystem>("EventSystem", services.transform, false);
            graph.InternalGlobalInputManager = Add<GlobalInputManagerImpl>("GlobalInputManager", services.transform, false);
            graph.InternalSampleRepository = Add<SampleRepositoryBehaviour>("SampleRepository", services.transform, false)
                .Set("_patchDataList", patchDataList);
            graph.InternalPreviewManager = Add<PreviewManagerBehaviour>("PreviewManager", services.transform, false);
            graph.InternalLessonRepository = Add<LessonRepositoryImpl>("LessonRepository", services.transform, false)
                .Set("_patchDataList", patchDataList);
            graph.InternalAnalyticsManager = Add<AnalyticsManager>("AnalyticsManager", services.transform, false);
            graph.InternalDebounceSampleManager = Add<DebounceSampleManager>("DebounceSampleManager", services.transform, false);
            graph.InternalLessonStepScheduler = Add<LessonStepSchedulerBehaviour>("LessonStepScheduler", services.transform, false);
            graph.InternalApplicationStatusHolder = Add<ApplicationStatusHolderBehaviour>("ApplicationStatusHolder", services.transform, false);
            graph.InternalAsyncJobExecutorBehaviour = Add<AsyncJobExecutorBehaviour>("AsyncJobExecutor", services.transform, false);
            graph.InternalIntroCarouselManagerBehaviour = Add<IntroCarouselManagerBehaviour>("IntroCarouselManager", services.transform, false)
                .Set("_introCarouselScreenPrefab", Engine.BuildAsset(IntroCarouselPrefab.Build));
            graph.InternalLessonTimerBehaviour = Add<LessonTimerBehaviour>("LessonTimer", services.transform, false);
            graph.Set("_audioEngineFactory", Add<AudioEngineFactory>("AudioEngineFactory", services.transform, false));

            var loading = Screen<LoadingScreen>("LoadingScreen", 100);
            loading.Set("_loaderAnimator", Loader(loading.transform));
            loading.gameObject.SetActive(false);
            graph.InternalLoadingScreen = loading;

            // The screens over the pads; the pad screen is built after them so that its Start
            // finds them.
            var screens = Screens.Build();
            graph.InternalInHouseAdsScreen = screens.InHouseAds;
            BuildPadScreen(screens, loading);
        }

        private static void BuildPadScreen(Screens screens, LoadingScreen loading)
        {
            Canvas canvas = Canvas("PadScreen", 0);
            Background(canvas.transform);
            var padScreen = canvas.gameObject.AddComponent<PadScreen>();

            // Top bar: pack title (or the lesson), catalogue, premium and lesson buttons.
            var topBar = Add<TopBar>("TopBar", canvas.transform);
            Text packName = Text(topBar.transform, "PackTitle");
            Button displayLesson = Button(topBar.transform, "Lesson", topBar, nameof(TopBar.OnLessonClicked));
            topBar.Set("_samplePackName", packName)
                .Set("_displayLesson", displayLesson)
                .Set("_samplePackNameLesson", Text(displayLesson.transform, "PackTitle"))
                .Set("_lessonName", Text(displayLesson.transform, "LessonTitle"));
            Button(topBar.transform, "CatalogueButton", topBar, nameof(TopBar.OnCatalogClicked), "CATALOGUE");
            Button(topBar.transform, "LessonsButton", topBar, nameof(TopBar.OnLessonClicked), "LESSONS");
            Button premium = Button(topBar.transform, "PremiumButton", topBar, nameof(TopBar.OnStoreClicked), "PREMIUM");

            // The grid of 12 pads.
            var grid = Add<PadGridView>("PadGrid", canvas.transform);
            var hintPrefab = Engine.BuildAsset(PadHintPrefab);
            grid.InternalPadViewControllers = new System.Collections.Generic.List<PadView>();
            for (int i = 0; i < 12; i++)
            {
                var pad = Add<PadView>("Pad" + (i + 1), grid.transform);
                pad.InternalPadGridView = grid;
                pad.DisableSprite = Sprite.Create("pad-disabled");
                Image background = Image(pad.transform, "Background");
                pad.Set("_backgroundImage", background)
                    .Set("_activateImage", Image(pad.transform, "Active"))
                    .Set("_flashImage", Image(pad.transform, "Flash"))
                    .Set("_padHintPrefab", hintPrefab);
                Add<RawImage>("Pastille", pad.transform);
                grid.InternalPadViewControllers.Add(pad);
            }

            // The deck button switches the 12 pads between the two halves of a 24-sample pack.
            var deck = Add<DeckButtonBehaviour>("DeckButton", canvas.transform);
            var deckAnimator = deck.gameObject.AddComponent<Animator>();
            deckAnimator.AddState("Highlighted", 0.5f);
            deck.Set("_deckButton", Button(deck.transform, "Button", deck, nameof(DeckButtonBehaviour.OnDeckButtonClicked)))
                .Set("_deckText", Text(deck.transform, "Deck"))
                .Set("_highlightedImage", Image(deck.transform, "Highlight"))
                .Set("_animator", deckAnimator);

            // Drawn over the pads and the deck, under the toolbar, it takes their touches while a
            // lesson plays by itself.
            GameObject clickInterceptor = Background(canvas.transform, "ClickInterceptor").gameObject;
            clickInterceptor.SetActive(false);

            // The toolbar: freestyle (try a lesson) or learning (progress, auto mode, stop, retry).
            var toolbar = Add<AdaptiveToolbar>("Toolbar", canvas.transform);
            var freestyle = Add<FreestyleButtonHandler>("Freestyle", toolbar.transform);
            freestyle.Set("_lessonButton", Button(freestyle.transform, "TryLessonButton", freestyle, nameof(FreestyleButtonHandler.OnLessonClicked), "TRY A LESSON"));
            var learning = Add<LearningButtonHandler>("Learning", toolbar.transform, false);
            learning.InternalProgressLessonImage = Image(learning.transform, "Progress");
            learning.ProgressBarLessonManualColor = new Color(0.2f, 0.8f, 0.2f);
            learning.ProgressBarLessonAutoColor = new Color(0.2f, 0.4f, 1f);
            Button toggle = Button(learning.transform, "AutoModeButton", learning, nameof(LearningButtonHandler.OnToggleAutoModeLessonsClicked));
            learning.Set("_toggleAutoModeButton", toggle)
                .Set("_toggleAutoModeButtonImage", toggle.transform.Find("Image").GetComponent<Image>())
                .Set("_toggleAutoModeButtonText", Text(toggle.transform, "Label"))
                .Set("_autoModeSprite", Sprite.Create("auto-mode"))
                .Set("_manualModeSprite", Sprite.Create("manual-mode"))
                .Set("_autoModeText", "STOP DEMO")
                .Set("_manualModeText", "PLAY DEMO");
            Button(learning.transform, "StopButton", learning, nameof(LearningButtonHandler.OnStopLessonClicked), "EXIT");
            Button(learning.transform, "RetryButton", learning, nameof(LearningButtonHandler.OnRetryLessonClicked), "RETRY");
            toolbar.FreestyleButtonHandler = freestyle;
            toolbar.LearningButtonHandler = learning;

            var record = Add<RecordButton>("RecordButton", canvas.transform);
            record.InternalImage = Image(record.transform, "Image");
            record.InternalText = Text(record.transform, "Label", "Record");

            Button bottomBar = Button(canvas.transform, "BottomPremiumBar", padScreen, "OnBottomBarClicked", "GET PREMIUM");
            ((RectTransform) bottomBar.transform).sizeDelta = new Vector2(UnityEngine.Screen.width, 120);

            var tutorial = Add<PadTutorialScreen>("PadTutorial", canvas.transform);
            tutorial.Set("_startLessonButton", Text(tutorial.transform, "StartLessonHint", "Tap PLAY DEMO to hear the lesson").gameObject);
            GameObject discoverManualLesson = Text(canvas.transform, "DiscoverManualLesson", "Tap the lit pads in time").gameObject;

            padScreen.Set("_canvas", canvas).Set("_premiumButton", premium);
            padScreen.InternalPadGridView = grid;
            padScreen.InternalTopBarButtonHandler = topBar;
            padScreen.InternalFreestyleButtonHandler = freestyle;
            padScreen.InternalLearningButtonHandler = learning;
            padScreen.InternalAdaptiveToolbar = toolbar;
            padScreen.InternalCatalogueScreen = screens.Catalogue;
            padScreen.InternalStoreScreen = screens.Store;
            padScreen.InternalLessonResultScreen = screens.LessonResult;
            padScreen.InternalLessonListScreen = screens.LessonList;
            padScreen.InternalLoadingScreen = loading;
            padScreen.InternalClickInterceptor = clickInterceptor;
            padScreen.InternalPadTutorialScreen = tutorial;
            padScreen.InternalDiscoverManualLesson = discoverManualLesson;
            padScreen.InternalRatingPopup = screens.Rating;
            padScreen.InternalBottomBarRectTransform = (RectTransform) bottomBar.transform;
            padScreen.InternalPadGridRectTransform = (RectTransform) grid.transform;
        }

        private static PadHint PadHintPrefab()
        {
            var hint = Add<PadHint>("PadHint");
            return hint.Set("_hintImage", Stretch(Image(hint.transform, "Hint")));
        }
    }
}
