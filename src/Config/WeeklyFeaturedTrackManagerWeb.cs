/*
 * Fetches the weekly featured track over HTTP on a coroutine run by a supplied MonoBehaviour,
 * passing the device platform as a query parameter. Each response also updates the config storage:
 * a failed request saves a container with both flags false, and a successful one saves flags taken
 * from the parsed track. The callback runs after the save and gets null on failure.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using SamplerScripts.Common;
using SamplerScripts.Devices;
using UnityEngine;
using UnityEngine.Networking;

namespace Config
{
    public class WeeklyFeaturedTrackManagerWeb : WeeklyFeaturedTrackManager
    {
        /// <summary>
        /// Request timeout in seconds, which is the unit UnityWebRequest.timeout uses.
        /// </summary>
        public const int DefaultTimeoutDuration = 3;

        private const string WeeklyFeaturedTrackEndPoint =
            "https://featured-tracks.example/weekly-featured-track-learning-sampler?platform=";

        private readonly MonoBehaviour _coroutineExecutor;
        private readonly ConfigStorageContainer.ConfigStorage _configStorage;
        private readonly DeviceManager _deviceManager;
        private readonly int _timeout;

        public WeeklyFeaturedTrackManagerWeb([NotNull] MonoBehaviour coroutineExecutor,
            [NotNull] ConfigStorageContainer.ConfigStorage configStorage, DeviceManager deviceManager,
            int timeout = DefaultTimeoutDuration)
        {
            Precondition.CheckNotNull(coroutineExecutor);
            Precondition.CheckNotNull(configStorage);
            Precondition.CheckNotNull(configStorage);

            _coroutineExecutor = coroutineExecutor;
            _configStorage = configStorage;
            _deviceManager = deviceManager;
            _timeout = timeout;
        }

        public void RequestWeeklyFeaturedTrack(Action<WeeklyFeaturedTrack> callback)
        {
            // Returns at once; the result reaches the callback later, from the coroutine.
            _coroutineExecutor.StartCoroutine(
                CreateRequestWeeklyFeaturedTrackCoroutine(_deviceManager.GetDevicePlatform(), callback));
        }

        private IEnumerator CreateRequestWeeklyFeaturedTrackCoroutine(string deviceType, Action<WeeklyFeaturedTrack> callback)
        {
            // The using block disposes the request after the callback has run, in either branch.
            using (UnityWebRequest request = UnityWebRequest.Get(WeeklyFeaturedTrackEndPoint + deviceType))
            {
                request.SetRequestHeader("x-env", "prod");
                request.timeout = _timeout;
                // Suspends the coroutine until the request finishes or the timeout passes.
                yield return request.SendWebRequest();

                if (request.isNetworkError || request.isHttpError)
                {
                    _configStorage.SaveConfig(new ConfigStorageContainer(false));
                    callback(null);
                }
                else
                {
                    // JsonUtility matches JSON keys to WeeklyFeaturedTrack field names. The
                    // track's muted flag becomes the container's first value and preview becomes
                    // its second, and the callback then gets the parsed track.
                    var weeklyFeaturedTrack = JsonUtility.FromJson<WeeklyFeaturedTrack>(request.downloadHandler.text);
                    _configStorage.SaveConfig(new ConfigStorageContainer(weeklyFeaturedTrack.muted, weeklyFeaturedTrack.preview));
                    callback(weeklyFeaturedTrack);
                }
            }
        }
    }
}
