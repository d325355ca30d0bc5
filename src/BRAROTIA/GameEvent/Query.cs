/*
 * Coroutine helpers for GET and JSON POST requests built on UnityWebRequest; the caller must run
 * them with StartCoroutine. Each request gets a JSON content type plus app id, device type and app
 * version headers. An optional callback can then add or override headers before the request is
 * sent. The outcome is delivered as a Result: success with the response body, or failure with the
 * error text.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace BRAROTIA.GameEvent
{
    public class Query
    {
        public static IEnumerator GET(string uri, Action<Result> callback, Action<UnityWebRequest> customHeadersCallback = null)
        {
            // The using block disposes the request once the coroutine finishes.
            using (var request = UnityWebRequest.Get(uri))
            {
                AddCustomHeaders(request);
                // Runs after the default headers, so it can replace any of them.
                if (customHeadersCallback != null)
                {
                    customHeadersCallback(request);
                }
                yield return request.SendWebRequest();
                
                // Both connection failures and HTTP error status codes count as failures.
                if (request.isNetworkError || request.isHttpError)
                {
                    // The callback is invoked without a null check, so GET needs a non-null
                    // callback.
                    callback.Invoke(new Result(false, request.error));
                }
                else
                {
                    callback.Invoke(new Result(true, request.downloadHandler.text));
                }
            }
        }
        
        public static IEnumerator POST(string uri, string parameters, Action<Result> callback = null, Action<UnityWebRequest> customHeadersCallback = null)
        {
            using (UnityWebRequest request = new UnityWebRequest(uri))
            {
                // The body string is sent as UTF-8 bytes.
                request.uploadHandler =
                    new UploadHandlerRaw(new UTF8Encoding().GetBytes(parameters));
                // A download handler is needed for the response body to reach the callback's
                // Result.
                request.downloadHandler = new DownloadHandlerBuffer();
                
                // The request is built with the bare constructor, so the method must be set
                // explicitly.
                request.method = "POST";
                AddCustomHeaders(request);
                if (customHeadersCallback != null)
                {
                    customHeadersCallback(request);
                }
                yield return request.SendWebRequest();

                
                // The callback is optional here; without one the outcome is discarded.
                if (request.isNetworkError || request.isHttpError)
                {
                    if (callback != null)
                    {
                        callback.Invoke(new Result(false, request.error));
                    }
                }
                else
                {
                    if (callback != null)
                    {
                        callback.Invoke(new Result(true, request.downloadHandler.text));
                    }
                }
            }
        }

        private static void AddCustomHeaders(UnityWebRequest request)
        {
            request.SetRequestHeader("Content-Type", "application/json");

            request.SetRequestHeader("X-APP-ID", Application.identifier);
            request.SetRequestHeader("X-Device-Type", GetDeviceType());
            request.SetRequestHeader("X-App-Version", Application.version);
        }
        
        private static string GetDeviceType()
        {
            return "android";
        }
    }
}
