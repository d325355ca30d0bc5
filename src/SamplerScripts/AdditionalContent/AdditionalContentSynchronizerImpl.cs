/*
 * Synchronizes additional content in a coroutine. It first fetches a raw config when the
 * controller says one is due, and applies it if the app or config version changed. It then loads
 * the patch-data asset bundle, through a cache tied to the current config version, and hands its
 * PatchDataList to the content provider. Success is recorded only when the config fetch, bundle
 * load and provider update all succeed, and the continuation runs in every case. The nested
 * controller holds the timing and version rules, with clock and app version injected as functions.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using JetBrains.Annotations;
using SamplerScripts.ApplicationPackage;
using SamplerScripts.Common;
using SamplerScripts.Patch;
using UnityEngine;
using UnityEngine.Networking;

namespace SamplerScripts.AdditionalContent
{
    public class AdditionalContentSynchronizerImpl : MonoBehaviour, AdditionalContentSynchronizer
    {
        /// <summary>
        /// Fixed name of the config file requested from the endpoint.
        /// </summary>
        private const string PatchDataConfigContentName = "patch-data-config-android.json";
        private const string AssetBundleContentName = "asset-bundle-{0}-{1}";

        /// <summary>
        /// Timeouts are counted in 0.25-second polling steps, so 5 seconds means at most 20 polls
        /// before giving up.
        /// </summary>
        private const int WaitConfigTimeout = 5; // 5 seconds for the raw config
        private const float WaitAssetBundleTimeout = 6; // 6 seconds for the asset bundle

        private AdditionalContentSynchronizerController _controller;

        private void Awake()
        {
            var storage = new AdditionalContentSynchronizerStorageImpl();

            AdditionalContentProvider additionalContentProvider
                = ApplicationGraph.GetAdditionalContentProvider();

            // The clock and app version are passed as functions so the controller can be driven
            // with other values, and its sync rules do not read Unity directly.
            _controller = new AdditionalContentSynchronizerController(
                storage, additionalContentProvider, () => DateTime.UtcNow, () => Application.version);
        }

        public void Synchronize(Action continuation)
        {
            // The check is made before the coroutine starts, against the storage state at that
            // moment.
            var skipRawConfig = !_controller.ShouldUpdateRawConfig();
            StartCoroutine(SynchronizeCoroutine(skipRawConfig, continuation));
        }

        private IEnumerator SynchronizeCoroutine(bool skipRawConfig, Action continuation)
        {
            var currentConfigVersion = _controller.GetCurrentConfigVersion();
            bool rawConfigSuccess;

            if (skipRawConfig)
            {
                // A skipped config counts as not successful, so a sync that skips the config never
                // calls MarkSuccessfulSync and never refreshes the stored sync time.
                rawConfigSuccess = false;
            }
            else
            {
                var rawConfigWebRequest = GenerateRawConfigWebRequest();
                rawConfigWebRequest.SendWebRequest();

                var waitConfigInstruction = new WaitForSeconds(0.25f);
                float waitConfigTime = 0;
                while (!rawConfigWebRequest.isDone && waitConfigTime < WaitConfigTimeout)
                {
                    yield return waitConfigInstruction;
                    waitConfigTime += 0.25f;
                }

                // Reached either when the request finished or when the timeout ran out.
                // ExtractRawConfig tells the two apart.
                var rawConfig = ExtractRawConfig(rawConfigWebRequest);
                rawConfigSuccess = rawConfig != null;

                if (rawConfigSuccess)
                {
                    String oldAppVersion = _controller.GetLastSyncAppVersion();
                    String currentAppVersion = Application.version;
                    bool appVersionChanged = currentAppVersion != oldAppVersion;

                    bool configVersionChanged = currentConfigVersion != rawConfig.GetConfigVersion();

                    // A config that is fetched but has unchanged versions is not applied, yet it
                    // still counts as a successful fetch.
                    bool shouldUpdateConfig = appVersionChanged || configVersionChanged;
                    if (shouldUpdateConfig)
                    {
                        _controller.SetCurrentRawConfig(rawConfig);
                        // The bundle below is requested with this new version, not the one read
                        // from storage at the start.
                        currentConfigVersion = rawConfig.GetConfigVersion(); // Update
                    }
                }
            }


            var additionalAssetBundleWww = GenerateAdditionalAssetBundleWww(currentConfigVersion);

            var waitAssetBundleInstruction = new WaitForSeconds(0.25f);
            float waitAssetBundleTime = 0;
            // The bundle is loaded even when the config step was skipped or failed, using the
            // stored config version.
            while (!additionalAssetBundleWww.isDone && waitAssetBundleTime < WaitAssetBundleTimeout)
            {
                yield return waitAssetBundleInstruction;
                waitAssetBundleTime += 0.25f;
            }

            PatchDataList patchDataList = ExtractPatchDataList(additionalAssetBundleWww);

            bool patchDataListSuccess = patchDataList != null;
            bool additionalPatchDataSuccess = false;

            if (patchDataListSuccess)
            {
                var waitContentProvider = true;
                // The lambda captures both locals, so the callback's writes are visible to the
                // loop below. A provider that calls back synchronously clears the flag before the
                // loop is reached.
                _controller.SetAdditionalPatchData(patchDataList, success =>
                {
                    waitContentProvider = false;
                    additionalPatchDataSuccess = success;
                });

                // The loop has no timeout, so the continuation runs only after the provider has
                // called back.
                while (waitContentProvider)
                {
                    yield return new WaitForSeconds(0.25f);
                }
            }

            // Example: config fetched, bundle loaded, but the provider reports false, so the sync
            // time and app version are not updated and the next Synchronize fetches the config
            // again.
            var fullSyncSuccessful = rawConfigSuccess && patchDataListSuccess && additionalPatchDataSuccess;
            if (fullSyncSuccessful)
            {
                _controller.MarkSuccessfulSync();
            }

            continuation();
        }

        private static UnityWebRequest GenerateRawConfigWebRequest()
        {
            //Generate url and file name with raw sample pack config required
            var appVersion = Application.version;
            var url = AdditionalContentEndPoint.GenerateUrl(
                AdditionalContentEndPoint.ContentGroup.Config, appVersion, PatchDataConfigContentName);

            return UnityWebRequest.Get(url);
        }

        [CanBeNull]
        private static RawConfig ExtractRawConfig(UnityWebRequest rawConfigWebRequest)
        {
            // The request is disposed on every return path of this method, after its text has been
            // read on success.
            if (!rawConfigWebRequest.isDone)
            {
                LogError("Config file downloading is not done. Probably timedout");
                rawConfigWebRequest.Dispose();
                return null;
            }

            if (rawConfigWebRequest.isNetworkError || rawConfigWebRequest.isHttpError)
            {
                LogError("Config file downloading has failed: " + rawConfigWebRequest.error);
                rawConfigWebRequest.Dispose();
                return null;
            }

            var patchDataConfigJsonString = rawConfigWebRequest.downloadHandler.text;
            rawConfigWebRequest.Dispose();
            return RawConfig.MapDataToRawConfig(patchDataConfigJsonString);
        }

        private static WWW GenerateAdditionalAssetBundleWww(String configVersion)
        {
            //Generate url and file name with raw sample pack config required
            var appVersion = Application.version;
            var url = AdditionalContentEndPoint.GenerateUrl(
                AdditionalContentEndPoint.ContentGroup.AssetBundle, appVersion, GetAssetBundleContentName());

            //Generate content version
            UTF8Encoding ue = new UTF8Encoding();
            SHA256Managed sha256 = new SHA256Managed();

            // The cache version is derived from the config version string, so the cached bundle is
            // checked against a value that follows the config version.
            String configVersionHash = Convert.ToBase64String(sha256.ComputeHash(ue.GetBytes(configVersion)));
            Hash128 assetVersion = Hash128.Parse(configVersionHash);

            //Create cache
            var cache = new CachedAssetBundle("additional-asset-bundle", assetVersion);

            //Get file to download asset bundle
            return WWW.LoadFromCacheOrDownload(url, cache, 0);
        }

        [CanBeNull]
        private static PatchDataList ExtractPatchDataList(WWW additionalAssetBundleWww)
        {
            if (!additionalAssetBundleWww.isDone)
            {
                LogError("Asset bundle file is not done. Probably timedout.");
                return null;
            }

            // Checked before assetBundle is read, so a failed download returns null with its error
            // logged.
            if (!string.IsNullOrEmpty(additionalAssetBundleWww.error))
            {
                LogError("Asset bundle file downloading has failed: " + additionalAssetBundleWww.error);
                return null;
            }

            if (additionalAssetBundleWww.assetBundle == null)
            {
                LogError("Asset bundle file downloading has failed: no asset bundle found.");
                return null;
            }

            // Null is also possible here if the bundle has no asset with this name and type.
            return additionalAssetBundleWww.assetBundle.LoadAsset<PatchDataList>("patch-data-list");
        }

        private static string GetAssetBundleContentName()
        {
            var platformName = GetPlatformName();
            var currentAppVersion = Application.version;
            // Example: app version 1.2.0 gives "asset-bundle-android-1.2.0".
            return string.Format(AssetBundleContentName, platformName, currentAppVersion);
        }
        
        private static void LogError(string message)
        {
            Debug.LogError(message);
            // Each error is sent to the event manager as well as the Unity log.
            ApplicationGraph.GetEventManager().SendAdditionalContentSynchronizationError(message);
        }

        private static string GetPlatformName()
        {
            return "android";
        }

        public class AdditionalContentSynchronizerController
        {
            /// <summary>
            /// Compared with a strict greater-than in ShouldUpdateRawConfig.
            /// </summary>
            public const int MinNumberOfHoursBetweenTwoSync = 36;

            private readonly AdditionalContentSynchronizerStorage _storage;
            private readonly AdditionalContentProvider _additionalContentProvider;
            private readonly Func<DateTime> _getUtcNow;
            private readonly Func<String> _getAppVersion;

            public AdditionalContentSynchronizerController(
                AdditionalContentSynchronizerStorage storage,
                AdditionalContentProvider additionalContentProvider,
                Func<DateTime> getUtcNow,
                Func<String> getAppVersion)
            {
                Precondition.CheckNotNull(storage);
                Precondition.CheckNotNull(additionalContentProvider);
                Precondition.CheckNotNull(getUtcNow);
                Precondition.CheckNotNull(getAppVersion);

                _storage = storage;
                _additionalContentProvider = additionalContentProvider;
                _getUtcNow = getUtcNow;
                _getAppVersion = getAppVersion;
            }

            public String GetCurrentConfigVersion()
            {
                return _storage.ReadCurrentConfigVersion();
            }

            public String GetLastSyncAppVersion()
            {
                return _storage.ReadLastSuccessfulSyncAppVersion();
            }

            /// <summary>
            /// Writes the config version first, then passes the order and new pack ids to the
            /// provider, which stores them itself.
            /// </summary>
            public void SetCurrentRawConfig(RawConfig newRawConfig)
            {
                _storage.WriteCurrentConfigVersion(newRawConfig.GetConfigVersion());
                _additionalContentProvider.SetSamplePacksOrder(newRawConfig.GetSamplePackOrder());
                _additionalContentProvider.SetNewSamplePacks(newRawConfig.GetNewSamplePacks());
            }

            public void SetAdditionalPatchData(PatchDataList patchDataList, Action<bool> callback)
            {
                _additionalContentProvider.SetAdditionalPatchData(patchDataList, callback);
            }

            public bool ShouldUpdateRawConfig()
            {
                String lastAppVersionUsed = _storage.ReadLastSuccessfulSyncAppVersion();
                String currentAppVersion = _getAppVersion();

                // A different app version forces a fetch regardless of the time elapsed.
                if (!lastAppVersionUsed.Equals(currentAppVersion))
                {
                    return true;
                }

                var lastSuccessfulSyncUtcTime = _storage.ReadLastSuccessfulSyncUtcTime();
                var currentUtcTime = _getUtcNow();
                var numberOfHoursSinceLastSuccessfulSync =
                    (currentUtcTime - lastSuccessfulSyncUtcTime).TotalHours;

                // A clock moved backwards gives a negative span, which is clamped to zero and so
                // never triggers a fetch on its own.
                numberOfHoursSinceLastSuccessfulSync =
                    Math.Max(0D, numberOfHoursSinceLastSuccessfulSync); // invalid times may yield a negative duration

                // Example: last success at 10:00 and now 22:00 the next day is exactly 36 hours,
                // which gives false; one minute later gives true.
                if (numberOfHoursSinceLastSuccessfulSync > MinNumberOfHoursBetweenTwoSync)
                {
                    return true;
                }

                return false;
            }

            public void MarkSuccessfulSync()
            {
                // Time and version come from the injected functions, matching what
                // ShouldUpdateRawConfig compares against.
                var currentUtcTime = _getUtcNow();
                _storage.WriteLastSuccessfulSyncUtcTime(currentUtcTime);

                String currentAppVersion = _getAppVersion();
                _storage.WriteLastSuccessfulSyncAppVersion(currentAppVersion);
            }
        }
    }
}
