/*
 * Builds and holds the pad scene's services. One MonoBehaviour instance, kept in a static field,
 * checks that the inspector-assigned components are present, activates their GameObjects, then
 * constructs the managers and wires them together. Static getters reach everything through Get,
 * which throws until this object's Awake has run, so callers must not use them earlier.
 * Construction order matters because later managers take earlier ones as arguments: the audio
 * manager feeds samples, player and rewards, the sample manager feeds lessons, and lessons feed
 * hints. Start then chooses the opening sample pack and links lesson events to feature discovery.
 */
using System;
using System.Linq;
using SamplerScripts.Analytics;
using SamplerScripts.ApplicationPackage;
using SamplerScripts.AdditionalContent;
using SamplerScripts.Audio;
using SamplerScripts.Audio.Preview;
using SamplerScripts.Common;
using SamplerScripts.FeatureDiscovery;
using GlobalInput;
using SamplerScripts.InHouseAds;
using SamplerScripts.IntroCarousel;
using SamplerScripts.Lesson;
using SamplerScripts.Lesson.Parser;
using Rating;
using SamplerScripts.Sample;
using SamplerScripts.Store;
using SamplerScripts.Record;
using SamplerScripts.SampleRepository;
using SamplerScripts.Ads;
using SamplerScripts.Async;
using SamplerScripts.Deck;
using SamplerScripts.Lesson.ScoreStorage;
using BRAROTIA.Audio;
using SamplerScripts.Reward;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SamplerScripts.PadScene
{
	public class PadSceneGraph : MonoBehaviour
	{
		/// <summary>
		/// Set by the first instance to wake. OnDestroy clears it only when that same instance
		/// goes, so a destroyed duplicate never clears it.
		/// </summary>
		private static PadSceneGraph _instance;

		// INJECTED CONSTRUCTOR
		public Camera InternalMainCamera;
		/// <summary>
		/// These public fields are assigned in the inspector. Init rejects a null for each of them
		/// except InternalMainCamera, InternalSampleConfigsRepository and InternalInHouseAdsScreen,
		/// which are used without that check.
		/// </summary>
		public EventSystem InternalEventSystem;
		public SampleRepositoryBehaviour InternalSampleRepository;
		public SampleConfigsRepository InternalSampleConfigsRepository;
		public PreviewManagerBehaviour InternalPreviewManager;
		public LessonRepositoryImpl InternalLessonRepository;
		public AnalyticsManager InternalAnalyticsManager;
		public LessonStepSchedulerBehaviour InternalLessonStepScheduler;
		public DebounceSampleManager InternalDebounceSampleManager;
		public InHouseAdsScreen InternalInHouseAdsScreen;
		public LoadingScreen InternalLoadingScreen;
		public ApplicationStatusHolderBehaviour InternalApplicationStatusHolder;
		public AsyncJobExecutorBehaviour InternalAsyncJobExecutorBehaviour;
		public IntroCarouselManagerBehaviour InternalIntroCarouselManagerBehaviour;
		public LessonTimerBehaviour InternalLessonTimerBehaviour;
		public GlobalInputManagerImpl InternalGlobalInputManager;
		/// <summary>
		/// Private but serialized, so it is still set in the inspector. Init requires it and passes
		/// it to the audio manager.
		/// </summary>
		[SerializeField]
		private AudioEngineFactory _audioEngineFactory;

		// CALLED FROM THE POST CONSTRUCTOR
		private LastUsedSamplePackStorage _lastUsedSamplePackStorage;
		/// <summary>
		/// These are built in Init, so they stay null on a duplicate instance and stay null on the
		/// kept one until its Awake has run.
		/// </summary>
		private AudioManager _audioManager;
		private SampleManager _sampleManager;
		private LessonManager _lessonManager;
		private Player.PlayerManager _playerManager;
		private InAppManager _inappManager;
		private RecordManager _recordManager;
		private RewardManager _rewardManager;
		private InHouseAdsManager _inHouseAdsManager;
		private ExternalAdsWrapper _externalAdsWrapper;
		private FeatureDiscoveryManager _featureDiscoveryManager;
		private DeckManager _deckManager;
		private LessonHintManager _lessonHintManager;
		private QuitDialog.QuitDialogManager _quitDialogManager;

		/// <summary>
		/// Throws rather than returning null. A scene without this behaviour, or a call made before
		/// its Awake, therefore fails at the caller instead of later on a null manager.
		/// </summary>
		public static PadSceneGraph Get()
		{
			if (_instance == null)
			{
				throw new Exception("Pad Scene graph not instanciated. The pad scene graph behaviour must be attached to the PadScene.");
			}
			return _instance;
		}

		public static SampleManager GetSampleManager()
		{
			return Get()._sampleManager;
		}

		public static Player.PlayerManager GetPlayerManager()
		{
			return Get()._playerManager;
		}

		public static InAppManager GetInappManager()
		{
			return Get()._inappManager;
		}

		/// <summary>
		/// Like several getters below, this returns an inspector-assigned behaviour typed as its
		/// interface, not a manager built in Init.
		/// </summary>
		public static PreviewManager GetPreviewManager()
		{
			return Get().InternalPreviewManager;
		}

		public static RewardManager GetRewardManager()
		{
			return Get()._rewardManager;
		}

		public static RecordManager GetRecordManager()
		{
			return Get()._recordManager;
		}

		public static LessonManager GetLessonManager()
		{
			return Get()._lessonManager;
		}

		public static SampleRepository.SampleRepository GetSampleRepository()
		{
			return Get().InternalSampleRepository;
		}

		public static InHouseAdsManager GetInHouseAdsManager()
		{
			return Get()._inHouseAdsManager;
		}

		public static ExternalAdsWrapper GetExternalAdsWrapper()
		{
			return Get()._externalAdsWrapper;
		}
    
		public static FeatureDiscoveryManager GetFeatureDiscoveryManager()
		{
			return Get()._featureDiscoveryManager;
		}

		public static Camera GetMainCamera()
		{
			return Get().InternalMainCamera;
		}

		public static ApplicationStatusHolder GetApplicationStatusHolder()
		{
			return Get().InternalApplicationStatusHolder;
		}

		public static AsyncJobExecutor GetAsyncJobExecutor()
		{
			return Get().InternalAsyncJobExecutorBehaviour;
		}

		public static IntroCarouselManager GetIntroCarouselManager()
		{
			return Get().InternalIntroCarouselManagerBehaviour;
		}

		public static DeckManager GetDeckManager()
		{
			return Get()._deckManager;
		}

		public static LessonTimer GetLessonTimer()
		{
			return Get().InternalLessonTimerBehaviour;
		}

		public static LessonHintManager GetLessonHintManager()
		{
			return Get()._lessonHintManager;
		}

		/// <summary>
		/// The first instance to wake claims the slot and builds the graph. Any other copy removes
		/// only this component, not its GameObject, and returns before Init.
		/// </summary>
		private void Awake()
		{
			if (_instance == null)
			{
				_instance = this;
			}
			else if (_instance != this)
			{
				Destroy(this);
				return;
			}

			Init();
		}

		/// <summary>
		/// The quit dialog and audio manager are torn down before the instance is cleared. This
		/// runs even for a duplicate that was destroyed in Awake, whose managers are still null
		/// and are skipped.
		/// </summary>
		private void OnDestroy()
		{
			_quitDialogManager?.Destroy();
			_audioManager?.Destroy();

			if (_instance == this)
			{
				_instance = null;
			}
		}

		/// <summary>
		/// Runs after Awake, so the sample and lesson managers built in Init already exist.
		/// </summary>
		private void Start()
		{
			SetStartSamplePack();
			ListenLessonForFeatureDiscovery();
		}

		/// <summary>
		/// Validation comes first. Each required component is null-checked and its GameObject
		/// activated, so a missing reference throws ArgumentException before any manager is
		/// created.
		/// </summary>
		private void Init()
		{
			if (InternalEventSystem == null)
			{
				throw new ArgumentException("An event system must be provided to pad scene graph");
			}

			InternalEventSystem.gameObject.SetActive(true);

			if (InternalGlobalInputManager == null)
			{
				throw new ArgumentException("A InternalGlobalInputManager must be provided to the application graph");
			}

			InternalGlobalInputManager.gameObject.SetActive(true);

			if (InternalSampleRepository == null)
			{
				throw new ArgumentException("A Sample Repository must be provided to pad scene graph");
			}

			InternalSampleRepository.gameObject.SetActive(true);

			if (InternalPreviewManager == null)
			{
				throw new ArgumentException("A Preview Manager must be provided to pad scene graph");
			}

			InternalPreviewManager.gameObject.SetActive(true);

			if (InternalLessonRepository == null)
			{
				throw new ArgumentException("A Lesson Repository must be provided to pad scene graph");
			}

			InternalLessonRepository.gameObject.SetActive(true);

			if (InternalAnalyticsManager == null)
			{
				throw new ArgumentException("An analytics manager must be provided to pad scene graph");
			}

			InternalAnalyticsManager.gameObject.SetActive(true);

			if (InternalDebounceSampleManager == null)
			{
				throw new ArgumentException("An debounce sample manager must be provided to pad scene graph");
			}

			InternalDebounceSampleManager.gameObject.SetActive(true);

			if (InternalLessonStepScheduler == null)
			{
				throw new ArgumentException("A lesson step scheduler must be provided to pad scene graph");
			}

			InternalLessonStepScheduler.gameObject.SetActive(true);

			if (InternalApplicationStatusHolder == null)
			{
				throw new ArgumentException("An application status status holder must be provided to pad scene graph");
			}

			InternalApplicationStatusHolder.gameObject.SetActive(true);

			if (InternalAsyncJobExecutorBehaviour == null)
			{
				throw new ArgumentException("An async job executor must be provided to pad scene graph.");
			}

			InternalAsyncJobExecutorBehaviour.gameObject.SetActive(true);

			if (InternalIntroCarouselManagerBehaviour == null)
			{
				throw new ArgumentException("An intro carousel manager must be provided to pad scene graph");
			}

			InternalIntroCarouselManagerBehaviour.gameObject.SetActive(true);

			if (InternalLessonTimerBehaviour == null)
			{
				throw new ArgumentException("A LessonTimer must be provided to pad scene graph");
			}

			InternalLessonTimerBehaviour.gameObject.SetActive(true);

			if (_audioEngineFactory == null)
			{
				throw new ArgumentException("An audio engine factory must be provided to the pad scene graph");
			}

			_audioEngineFactory.gameObject.SetActive(true);

			if (InternalLoadingScreen == null)
			{
				throw new ArgumentException("A loading screen must be provided to the pad scene graph");
			}

			InternalLoadingScreen.gameObject.SetActive(true);

			_deckManager = new DeckManagerImpl();
			_lastUsedSamplePackStorage = new LastUsedSamplePackStorageImpl();
			var freeTrialLogger = new FreeTrialLogger();

			InternalApplicationStatusHolder.GetAppStatus(ApplicationGraph.GetDeviceManager().GetDevicePlatform());
			// The loading screen is shown at once with no transition. The audio manager also
			// receives this screen, and the in-app wrapper below shows and hides it with a bottom
			// transition.
			InternalLoadingScreen.Show(ScreenBehaviour.TransitionOrientation.NoTransition);
			_inappManager = new InAppManagerImpl(this, ApplicationGraph.GetDeviceManager(), freeTrialLogger, ApplicationGraph.GetConfigStorage());
			// The wrapper replaces the plain in-app manager in this field. Every consumer built
			// afterwards, and GetInappManager, therefore receives the wrapper, which toggles the
			// loading screen when told to show or hide loading.
			_inappManager = new InAppManagerWrapperWithLoader(_inappManager, showLoading =>
			{
				if (showLoading)
				{
					InternalLoadingScreen.Show(ScreenBehaviour.TransitionOrientation.Bottom);
				}
				else
				{
					InternalLoadingScreen.Hide(ScreenBehaviour.TransitionOrientation.Bottom);
				}
			});
			_inappManager.VerifySubscription();
			_audioManager = new AudioManagerImpl(_audioEngineFactory, InternalLoadingScreen);
			var samplePacksIdsPlayedStore = new SamplePacksIdsPlayedStoreImpl();
			// The sample module combines the repository's packs, the new packs from the
			// additional-content provider and the sample configs. It returns the manager that
			// lessons, SetStartSamplePack and GetSampleManager use.
			_sampleManager = new SampleModule(
				InternalDebounceSampleManager,
				_inappManager,
				_audioManager,
				InternalSampleRepository.GetAllSamplePacks(),
				ApplicationGraph.GetAdditionalContentProvider().GetNewSamplePacks(),
				InternalSampleConfigsRepository.GetSampleConfigs(),
				_lastUsedSamplePackStorage,
				samplePacksIdsPlayedStore
			).ProvideSampleManager();
			_playerManager = new Player.PlayerModule(_audioManager).ProvidePlayerManager();
			_recordManager = new RecordManager();
			// Lesson timing comes from the nested TimeProvider, which uses scaled game time.
			// Scores go to the new file storage returned by CreateLessonScoreStorage.
			_lessonManager = new LessonManagerImpl(_sampleManager, _deckManager, InternalLessonRepository, CreateLessonScoreStorage(), new TimeProvider(),
				InternalLessonStepScheduler, InternalLessonTimerBehaviour, StatisticsImpl.Instance);
			_externalAdsWrapper = new ExternalAdsWrapperImpl(BRAROTIA.Ads.BRAROTIAMoPubWrapper.Instance());
			// The ads wrapper built above is shared with the reward manager, which also receives
			// the audio manager.
			_rewardManager = new RewardManagerAdsImpl(_externalAdsWrapper, _audioManager);
			var inHouseAdsStorage = new InHouseAdsStorageFile();
			// The show callback asks the in-house ads screen to display and reports true each
			// time. The clock is Time.realtimeSinceStartup, which keeps running when
			// Time.timeScale is zero.
			_inHouseAdsManager = new InHouseAdsManagerPersistent(inHouseAdsStorage, (placement, orientation) =>
				{
					InternalInHouseAdsScreen.Show(placement, orientation);
					return true;
				}, () => Time.realtimeSinceStartup, _inappManager, InternalApplicationStatusHolder);
			var featureDiscoveryStorage = new FeatureDiscoveryStorageFile();
			_featureDiscoveryManager = new FeatureDiscoveryManagerPersistent(featureDiscoveryStorage);
			// Each lesson hint starts 0.75 s before its step.
			_lessonHintManager = new LessonHintManagerImpl(_lessonManager, 0.75f);
			// Created last. The quit dialog registers for back presses in its constructor, and
			// OnDestroy undoes that through Destroy.
			_quitDialogManager = new QuitDialog.QuitDialogManagerImpl(InternalGlobalInputManager);
		}

		/// <summary>
		/// Returns a new file-backed score storage; Init calls it once per graph.
		/// </summary>
		private static LessonScoreStorage CreateLessonScoreStorage()
		{
			return new FileLessonScoreStorage();
		}

		/// <summary>
		/// Restores the stored pack only if the repository still lists it and the sample manager
		/// reports it unlocked; otherwise the repository's first pack becomes current. Example: a
		/// stored id that is no longer listed, or one whose pack is locked, both lead to
		/// samplePacks[0]. The repository must hold at least one pack, since indexing [0] throws on
		/// an empty list.
		/// </summary>
		private void SetStartSamplePack()
		{
			var lastUsedSamplePackId = _lastUsedSamplePackStorage.ReadLastUsedSamplePackId();
			var samplePacks = InternalSampleRepository.GetAllSamplePacks();
			var isLastUsedExist = samplePacks.Any(candidate => candidate.Id == lastUsedSamplePackId);

			if (isLastUsedExist == false)
			{
				lastUsedSamplePackId = samplePacks[0].Id;
				_sampleManager.SetCurrentSamplePackId(lastUsedSamplePackId);

				return;
			}

			var lastUsedSamplePack = _sampleManager.GetSamplePack(lastUsedSamplePackId);

			if (!_sampleManager.IsSamplePackUnlocked(lastUsedSamplePack))
			{
				lastUsedSamplePackId = samplePacks[0].Id;
				_sampleManager.SetCurrentSamplePackId(lastUsedSamplePackId);
				return;
			}

			_sampleManager.SetCurrentSamplePackId(lastUsedSamplePackId);
		}

		/// <summary>
		/// Marks auto-lesson start as discovered when any lesson starts in auto mode. It marks the
		/// manual step feature once a manual lesson reports progress above zero, so progress of
		/// exactly 0 does not count.
		/// </summary>
		private void ListenLessonForFeatureDiscovery()
		{
			_lessonManager.LessonStartedEvent += (lesson, mode) =>
			{
				if (mode == LessonMode.Auto)
				{
					_featureDiscoveryManager.MarkFeatureAsDiscovered(Feature.StartAutoLesson);
				}
			};

			_lessonManager.LessonProgressedEvent += (progress, mode) =>
			{
				if (mode == LessonMode.Manual && progress > 0.0f)
				{
					_featureDiscoveryManager.MarkFeatureAsDiscovered(Feature.ManualLessonStep);
				}
			};
		}

		/// <summary>
		/// Feeds Unity's scaled Time.time to the lesson manager, so lesson time stands still while
		/// Time.timeScale is zero.
		/// </summary>
		private class TimeProvider : LessonManagerImpl.TimeProvider
		{
			public float CurrentTime()
			{
				return Time.time;
			}
		}
	}
}
