/*
 * Singleton component that turns game events into payloads and delivers them in batches to the
 * configured endpoint. When the device is online, each event joins a pending list and restarts a
 * 1.5 second debounce coroutine, so a burst of events becomes one POST. When it is offline, the
 * event goes to a persisted list that is capped at 50 and rewritten to disk on every change. The
 * next batch to go out also drains the persisted list and clears its file. Awake loads saved
 * events, starts AppsFlyer and sends the advertising id; variation and config storages can be
 * attached later and enrich payloads from then on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.BRAROTIA.Core.Utils;
using Config;
using JetBrains.Annotations;
using BRAROTIA.GameEvent.Settings;
using SamplerScripts.IntroCarousel;
using UnityEngine;

namespace BRAROTIA.GameEvent
{
    public class GameEventSender : MonoBehaviour, IGameEventSender
    {
        /// <summary>
        /// When the list is full, the oldest persisted event is dropped for each new one, so at
        /// most 50 offline events survive.
        /// </summary>
        private const int MaximumNumberOfEventsPersisted = 50;
        private const float SendJobDebounceTime = 1.5f;

        /// <summary>
        /// Created once and reused by every send job instead of allocating a new wait per job.
        /// </summary>
        private static readonly WaitForSeconds WaitDebounceTime = new WaitForSeconds(SendJobDebounceTime);
        /// <summary>
        /// Set by the first instance's Awake; any later instance destroys itself.
        /// </summary>
        private static GameEventSender _instance;

        public GameEventSettings InternalGameEventSettings;

        private InstallationIdProvider _installationIdProvider;
        private GameEventStorage _eventStorage;
        private List<EventPayload> _persistedEvents; // Will contain the events if we lost connection.
        private List<EventPayload> _pendingEvents; // Events to send on next tick.
        /// <summary>
        /// Handle of the waiting debounce coroutine, kept so it can be cancelled when another event
        /// arrives.
        /// </summary>
        private Coroutine _sendJob;

        /// <summary>
        /// Unix epoch. Timestamps are milliseconds since this point, so one second past it gives
        /// 1000.
        /// </summary>
        private readonly DateTime _epochDateTime = new DateTime(1970, 1, 1, 0, 0, 0);

        private OnBoardingVariationStorage _variationStorage;

        private ConfigStorageContainer.ConfigStorage _configStorage;

        /// <summary>
        /// Throws rather than returning null when no sender has run Awake yet, so callers running
        /// before that point fail.
        /// </summary>
        public static GameEventSender Instance()
        {
            if (_instance == null)
            {
                throw new ArgumentException("No GameEventSender has been attached to a scene.");
            }

            return _instance;
        }

        /// <summary>
        /// Fixed for the provider's lifetime; read for each payload and when configuring AppsFlyer.
        /// </summary>
        public string InstallationId => _installationIdProvider.GetInstallationId();
        
        void Awake()
        {
            // The first sender is kept. A second copy, such as one in a scene loaded again,
            // destroys its whole GameObject and never reaches DontDestroyOnLoad.
            if (_instance == null)
            {
                _instance = this;
                Initialize();
            }
            else
            {
                Destroy(gameObject);
                return;
            }
            
            DontDestroyOnLoad(this);
        }

        /// <summary>
        /// The id provider must exist before AppsFlyer is given the installation id. Both lists
        /// must exist before the advertising id callback can send an event.
        /// </summary>
        void Initialize()
        {
            if (InternalGameEventSettings == null)
            {
                throw new ArgumentException("A GameEventSettings must be provide");
            }

            _installationIdProvider = new InstallationIdProvider();
            _eventStorage = new GameEventStorage();
            // Events left unsent by an earlier offline session are reloaded here and go out with
            // the next batch.
            _persistedEvents = _eventStorage.GetSavedEvents();
            _pendingEvents = new List<EventPayload>();

            InitAppsFlyer();
            SendAdvertisingIdentifier();
        }

        /// <summary>
        /// Sends an event with the given type and text value.
        /// This method will automatically include the ab test variations available if any.
        /// </summary>
        /// <param name="eventType">The event name.</param>
        /// <param name="value">The value info about the event.</param>
        public void SendEvent(EventType eventType, string value = "")
        {
            // Variation storage is optional. Without it, or when its variation is local, the
            // variation field is null.
            var variationStorageContainer = _variationStorage?.GetVariation();

            var variationRawJsonString =
                variationStorageContainer != null && !variationStorageContainer.IsLocal ?
                    variationStorageContainer.GetVariationAsJsonString() : null;

            // StringValue throws for an unmapped type before anything is queued.
            SendEvent(eventType.StringValue(), value, variationRawJsonString);
        }
        
        /// <summary>
        /// Sends an event with the given type and text value.
        /// </summary>
        /// <param name="eventType">The event name.</param>
        /// <param name="value">The value info about the event.</param>
        /// <param name="variation">The variation of the event.</param>
        private void SendEvent(string eventType, string value = "", string variation = "")
        {
            EventPayload eventPayload = CreateEventPayload(eventType, value, variation);
            // Reachability is checked when the event is created; offline events skip the queue and
            // go straight to disk.
            if (IsNetworkReachable() == false)
            {
                PersistEvent(eventPayload);
                return;
            }
            _pendingEvents.Add(eventPayload);
            ScheduleSendJob();
        }
        
        /// <summary>
        /// Debounce: each call cancels the waiting job and starts a new one. Events arriving 0.5 s
        /// apart keep postponing the send until 1.5 s after the last one.
        /// </summary>
        private void ScheduleSendJob() {
            if (_sendJob != null)
            {
                StopCoroutine(_sendJob);
            }
            _sendJob = StartCoroutine(SendJob());
        }

        private IEnumerator SendJob() {
            yield return WaitDebounceTime;
            
            // Pending events come first, then persisted ones, and both lists are emptied before
            // the POST starts.
            List<EventPayload> eventsToSend = new List<EventPayload>();
            if (_pendingEvents.Count > 0) {
                eventsToSend.AddRange(_pendingEvents);
                _pendingEvents.Clear();
            }
            if (_persistedEvents.Count > 0) {
                eventsToSend.AddRange(_persistedEvents);
                _persistedEvents.Clear();
                // Writes the now empty list so the file no longer holds events that are in this
                // batch.
                _eventStorage.SaveEvents(_persistedEvents);
            }
            
            if (eventsToSend.Count > 0)
            {
                EventsPayload eventsPayload = new EventsPayload(eventsToSend.ToArray());
                string jsonPayload = JsonUtility.ToJson(eventsPayload);
                // The POST runs as its own coroutine, so cancelling a later send job does not
                // cancel a request already in flight.
                StartCoroutine(Query.POST(InternalGameEventSettings.EndPoint, jsonPayload));
                _sendJob = null;
            }
        }

        private void SendAdvertisingIdentifier()
        {
            // The identifier arrives through a callback and is sent as an ordinary event with the
            // id as its value.
            AdvertisingIdUtils.GetAsyncAdvertisingId(identifier => {
                SendEvent(EventType.AdvertisingId, identifier);
            });
        }
        
        private EventPayload CreateEventPayload(string eventType, string value, string abTestVariation = "")
        {
            string vendorId = "android-vendor-id";          
            string configs = string.Empty;

            // Both the config storage and the container it returns may be null; configs then stays
            // an empty string.
            if (_configStorage != null)
            {
                var storageConfigContainer = _configStorage.GetConfig();

                if (storageConfigContainer != null)
                {
                    configs = storageConfigContainer.GetConfigAsJsonString();
                }
            }
            
            // The timestamp is whole milliseconds since the epoch, with the fraction truncated by
            // the cast. The online flag records reachability at this moment.
            return new EventPayload(
                InstallationId,
                eventType, 
                (long) (DateTime.UtcNow.Subtract(_epochDateTime).TotalMilliseconds),
                IsNetworkReachable(),
                vendorId,
                AppsFlyer.getAppsFlyerId(),
                abTestVariation,
                configs,
                value);
        }
        
        private void FlushAndSendPersistedEvents()
        {
            EventsPayload eventsPayload = new EventsPayload(_persistedEvents.ToArray());
            string payloadFormatted = JsonUtility.ToJson(eventsPayload);
            _persistedEvents.Clear();
            _eventStorage.SaveEvents(_persistedEvents);
            
            StartCoroutine(Query.POST(InternalGameEventSettings.EndPoint, payloadFormatted));
        }

        private void PersistEvent(EventPayload eventPayload)
        {
            // With 50 stored, index 0, the oldest, is removed and the new event is appended, so
            // the count stays at 50.
            if (_persistedEvents.Count >= MaximumNumberOfEventsPersisted)
            {
                _persistedEvents.RemoveAt(0);
            }
            _persistedEvents.Add(eventPayload);
            // The whole list is rewritten on every persisted event.
            _eventStorage.SaveEvents(_persistedEvents);
        }

        private static bool IsNetworkReachable()
        {
            // Any reachability other than NotReachable counts as online, whether or not a request
            // would then succeed.
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
        
        /*
        * Initializes AppsFlyer in order to create the key AppsFlyerId.
        * */
        private void InitAppsFlyer()
        {
            AppsFlyer.setIsDebug(false);
            InitAppsFlyerForAndroid();
        }

        [UsedImplicitly]
        void InitAppsFlyerForAndroid()
        {
            // The settings pick the prototype or the other AppsFlyer config according to the
            // current build target.
            AppsFlyerVariables appsFlyerVariables = InternalGameEventSettings.AppsFlyerConfig;
            
            // Only a null key is rejected here.
            if (appsFlyerVariables.AppsFlyerDevKeyForAndroid == null) 
                throw new Exception("AppsFlyer Dev Key For Android is missing, check value " +
                                    "into AppsFlyerSettings (ScripatableObject)");
            
            AppsFlyer.setAppsFlyerKey(appsFlyerVariables.AppsFlyerDevKeyForAndroid);
            // The installation id doubles as the AppsFlyer customer user id, which is why the id
            // provider is created before this runs.
            AppsFlyer.setCustomerUserID(InstallationId);
            AppsFlyer.setAppID(Application.identifier);
            AppsFlyer.init(appsFlyerVariables.AppsFlyerDevKeyForAndroid, "AppsFlyerTrackerCallbacks");
        }


        /// <summary>
        /// Until this is set, payloads carry no variation.
        /// </summary>
        public void SetVariationStorage(OnBoardingVariationStorage variationStorage)
        {
            _variationStorage = variationStorage;
        }
        
        /// <summary>
        /// Until this is set, payloads carry empty configs.
        /// </summary>
        public void SetConfigStorage(ConfigStorageContainer.ConfigStorage configStorage)
        {
            _configStorage = configStorage;
        }
    }
}
