/*
 * Builds and holds the app-wide services as a singleton component that persists across scenes.
 * Awake keeps the first instance, destroys the game object of any later duplicate, keeps the
 * survivor across scene loads and then wires the services in Init. The static getters read the
 * services from that instance and throw if none exists yet. Init creates dependencies before their
 * consumers: storages before the game event sender and event manager, the event manager before the
 * sample pack downloader, and the downloader before the content provider that wraps it.
 */
using System;
using BRAROTIA.Audio;
using BRAROTIA.GameEvent;
using SamplerScripts.AdditionalContent;
using SamplerScripts.Ads;
using SamplerScripts.Async;
using SamplerScripts.Audio;
using SamplerScripts.Common;
using Config;
using SamplerScripts.Devices;
using SamplerScripts.Event;
using SamplerScripts.IntroCarousel;
using SamplerScripts.Lesson;
using SamplerScripts.PadScene;
using SamplerScripts.Quality;
using SamplerScripts.Sample;
using SamplerScripts.Store;
using UnityEngine;
using UnityEngine.Assertions;

namespace SamplerScripts.ApplicationPackage
{
    public class ApplicationGraph : MonoBehaviour
    {
        private static ApplicationGraph _instance;

        /// <summary>
        /// Assigned in the inspector. Init throws when it is missing, otherwise activates its game
        /// object; the executor builds its job table in its own Awake, which Unity runs when the
        /// object first becomes active.
        /// </summary>
        [SerializeField] private AsyncJobExecutorBehaviour _internalAsyncJobExecutorBehaviour;
        [SerializeField] private InAppEventSenderIOS _inAppEventSenderIos; // Used to send store events.

        private EventManager _eventManager;
        private AdditionalContentProvider _additionalContentProvider;
        private OnBoardingVariationStorage _onBoardingVariationStorage;
        private QualityManager _qualityManager;
        private WeeklyFeaturedTrackManager _weeklyFeaturedTrackManager;
        private ConfigStorageContainer.ConfigStorage _configStorage;
        private DeviceManager _deviceManager;
        private ExternalSamplePackDownloaderImpl _externalSamplePackDownloader;

        /// <summary>
        /// Throws rather than returning null, so any caller that runs before this component's Awake
        /// fails loudly.
        /// </summary>
        public static ApplicationGraph Get()
        {
            if (_instance == null)
            {
                throw new Exception(
                    "ApplicationGraph not instanciated. " +
                    "The ApplicationGraph must be attached to a game object of the very first scene of the app.");
            }

            return _instance;
        }

        public static EventManager GetEventManager()
        {
            return Get()._eventManager;
        }

        public static AdditionalContentProvider GetAdditionalContentProvider()
        {
            return Get()._additionalContentProvider;
        }

        public static ExternalSamplePackDownloader GetExternalSamplePackDownloader()
        {
            return Get()._externalSamplePackDownloader;
        }

        public static OnBoardingVariationStorage GetOnBoardingVariationStorage()
        {
            return Get()._onBoardingVariationStorage;
        }

        public static WeeklyFeaturedTrackManager GetWeeklyFeaturedTrackManager()
        {
            return Get()._weeklyFeaturedTrackManager;
        }

        public static ConfigStorageContainer.ConfigStorage GetConfigStorage()
        {
            return Get()._configStorage;
        }

        public static DeviceManager GetDeviceManager()
        {
            return Get()._deviceManager;
        }

        private void Awake()
        {
            // The first instance wins. A second ApplicationGraph, e.g. from reloading the first
            // scene, destroys its whole game object and skips Init, so the services are not built
            // twice.
            if (_instance == null)
            {
                _instance = this;
            }
            else if (_instance != this)
            {
                Destroy(gameObject);
                return;
            }

            // Kept across scene loads so the static getters keep working after the first scene
            // unloads.
            DontDestroyOnLoad(this);
            Init();
        }

        private void Init()
        {
            // Quality is applied first, which sets the target frame rate before any other service
            // is created.
            _qualityManager = new QualityManagerStatic();
            QualityOption qualityOption = _qualityManager.GetQualityOption();
            ApplyQuality(qualityOption);

            // Audio listener
            gameObject.AddComponent<AudioListener>();

            _onBoardingVariationStorage = new OnBoardingVariationStoragePersistent();
            _configStorage = new ConfigStoragePersistent();

            // The shared game event sender receives the same onboarding variation and config
            // storage instances that the getters hand out.
            GameEventSender gameEventSender = GameEventSender.Instance();
            gameEventSender.SetVariationStorage(_onBoardingVariationStorage);
            gameEventSender.SetConfigStorage(_configStorage);
            EventSender eventSender = new EventSender(gameEventSender);
            _eventManager = new EventManagerImpl(eventSender, _onBoardingVariationStorage);

            // These checks run after the event manager has been built. A missing reference stops
            // Init with an ArgumentException, and the services after this point stay unset.
            if (_internalAsyncJobExecutorBehaviour == null)
            {
                throw new ArgumentException("An async job executor must be provided to the ApplicationGraph.");
            }

            _internalAsyncJobExecutorBehaviour.gameObject.SetActive(true);

            if (_inAppEventSenderIos == null)
            {
                throw new ArgumentException("An InAppEventSenderIos must be provided to the ApplicationGraph.");
            }

            _inAppEventSenderIos.gameObject.SetActive(true);

            AdditionalContentProviderStorageImpl additionalContentProviderStorage =
                new AdditionalContentProviderStorageImpl();


            // The executor behaviour also serves as the downloader's AsyncJobExecutor, so download
            // coroutines run on its game object.
            _externalSamplePackDownloader =
                new ExternalSamplePackDownloaderImpl(_internalAsyncJobExecutorBehaviour, _eventManager);
            _additionalContentProvider = new AdditionalContentProviderImpl(additionalContentProviderStorage,
                _externalSamplePackDownloader);

            // Counted each time Init runs; duplicates skip Init, so reloading the first scene does
            // not add to the count.
            global::Rating.StatisticsImpl.Instance.IncrementNumAppLaunches();

            _deviceManager = new DeviceModule().ProvideDeviceManager();
            _weeklyFeaturedTrackManager =
                new WeeklyFeaturedTrackManagerWeb(this, _configStorage, _deviceManager, WeeklyFeaturedTrackManagerWeb.DefaultTimeoutDuration);
        }

        private static long UnixTimeInSeconds()
        {
            return (long) (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        /// <summary>
        /// Maps the quality option to a frame-rate target: Low gives 50 and Normal gives 60. Any
        /// other value throws, which aborts Init.
        /// </summary>
        private static void ApplyQuality(QualityOption qualityOption)
        {
            switch (qualityOption)
            {
                case QualityOption.Low:
                    Application.targetFrameRate = 50;
                    break;
                case QualityOption.Normal:
                    Application.targetFrameRate = 60;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(qualityOption), qualityOption, null);
            }
        }

        /// <summary>
        /// Adapts the shared GameEventSender to the EventManagerImpl.Sender interface by forwarding
        /// each event type and value unchanged.
        /// </summary>
        private class EventSender : EventManagerImpl.Sender
        {
            private readonly GameEventSender _gameEventSender;

            public EventSender(GameEventSender gameEventSender)
            {
                _gameEventSender = gameEventSender;
            }

            public void SendEvent(BRAROTIA.GameEvent.EventType eventType, string value = "")
            {
                _gameEventSender.SendEvent(eventType, value);
            }
        }
    }
}
