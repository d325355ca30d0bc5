/*
 * Asks a remote A/B-testing service which onboarding variation this install should see, then saves
 * and reports the answer. RequestVariation builds the request parameters and runs the request as a
 * coroutine on the supplied MonoBehaviour. The coroutine posts the parameters as JSON, maps the
 * reply to a VariationsValue, stores a VariationStorageContainer through the storage and finally
 * passes the value to the callback. Network errors, HTTP errors and unusable replies all store and
 * report the configured failure value, marked as local.
 */
using System;
using System.Collections;
using System.Text;
using Newtonsoft.Json.Linq;
using SamplerScripts.Common;
using UnityEngine;
using UnityEngine.Networking;

namespace SamplerScripts.IntroCarousel
{
    public class OnBoardingVariationManagerWeb : OnBoardingVariationManager
    {
        /// <summary>
        /// Seconds; passed to UnityWebRequest.timeout, where 0 would mean no timeout.
        /// </summary>
        public const int DefaultTimeoutDuration = 3;
        private const string AbTestEndPoint = "https://api.ab-testing.example/v1";
        private readonly RequestParametersGenerator _requestParametersGenerator;
        private readonly MonoBehaviour _coroutineExecutor;
        private readonly VariationsValue _onFailureVariationValue;
        private readonly OnBoardingVariationStorage _variationStorage;
        /// <summary>
        /// Request body; JsonUtility writes its public fields under these exact names.
        /// </summary>
        public class RequestParameters
        {
            public string installation_id;
            public string app_id;
            public string app_version;
            public string device_type;
            public string abtest_key;

            public RequestParameters(string installID, string appID, string appVersion, string deviceType,
                string abTestKey)
            {
                installation_id = installID;
                app_id = appID;
                app_version = appVersion;
                device_type = deviceType;
                abtest_key = abTestKey;
            }
        }
        private int _timeout;

        public OnBoardingVariationManagerWeb(
            RequestParametersGenerator requestParametersGenerator,
            VariationsValue onFailureVariationValue,
            MonoBehaviour coroutineExecutor,
            OnBoardingVariationStorage variationStorage,
            int timeout = DefaultTimeoutDuration
        )
        {
            Precondition.CheckNotNull(requestParametersGenerator);
            Precondition.CheckNotNull(onFailureVariationValue);
            Precondition.CheckNotNull(coroutineExecutor);
            Precondition.CheckNotNull(variationStorage);

            _requestParametersGenerator = requestParametersGenerator;
            _onFailureVariationValue = onFailureVariationValue;
            _coroutineExecutor = coroutineExecutor;
            _variationStorage = variationStorage;
            _timeout = timeout;
        }

        public void RequestVariation(Action<VariationsValue> callback)
        {
            // Parameters are generated at each call, and the coroutine runs on the executor, so it
            // stops if that object is deactivated or destroyed.
            _coroutineExecutor.StartCoroutine(
                CreateRequestVariationCoroutine(_requestParametersGenerator.GenerateParameters(), callback)
            );
        }

        private IEnumerator CreateRequestVariationCoroutine(RequestParameters parameters,
            Action<VariationsValue> callback)
        {
            string jsonParameters = JsonUtility.ToJson(parameters);

            UnityWebRequest request = new UnityWebRequest(AbTestEndPoint)
            {
                uploadHandler = new UploadHandlerRaw(new UTF8Encoding().GetBytes(jsonParameters)),
                downloadHandler = new DownloadHandlerBuffer(),
                method = "POST"
            };

            request.timeout = _timeout;

            // The request is disposed only after the callback has returned, since the callback
            // runs inside this block.
            using (request)
            {
                yield return request.SendWebRequest();

                if (request.isNetworkError || request.isHttpError)
                {
                    // GetStringForVariationValue throws for values this platform can't name, so
                    // the failure value must be VariationImageAndroid, VariationImage001Android or
                    // VariationImage002Android.
                    VariationStorageContainer container = new VariationStorageContainer(
                        VariationConstants.AbTestKey,
                        VariationUtils.GetStringForVariationValue(_onFailureVariationValue),
                        true
                    );

                    // Saving comes before the callback, so code run from the callback already
                    // finds the result in storage.
                    _variationStorage.SaveVariation(container);

                    callback(_onFailureVariationValue);
                }
                else
                {
                    string result = request.downloadHandler.text;
                    string key;
                    VariationsValue variationValue;
                    bool isLocal = false;

                    // The body must be a JSON object with a string "key" that this platform
                    // knows. Otherwise the failure value is saved and called back, as above.
                    try
                    {
                        // {"key":"carousel_image_001"} gives VariationImage001Android;
                        // {"key":"carousel_image"} throws on this platform and lands in the catch.
                        key = JObject.Parse(result)["key"].ToObject<string>();
                        variationValue = VariationUtils.GetVariationValueForString(key);
                    }
                    catch (Exception)
                    {
                        variationValue = _onFailureVariationValue;
                        // A catch-path key is the failure value's own string, such as control for
                        // VariationImageAndroid, so every stored string maps back to a value.
                        key = VariationUtils.GetStringForVariationValue(variationValue);
                        isLocal = true;
                    }

                    // The raw server string is stored. IsLocal false marks it as coming from the
                    // service, unlike a failure value.
                    VariationStorageContainer container = new VariationStorageContainer(
                        VariationConstants.AbTestKey,
                        key,
                        isLocal
                    );

                    _variationStorage.SaveVariation(container);

                    callback(variationValue);
                }
            }
        }
    }
}
