/*
 * Asks a remote config endpoint whether this app version on the given platform is in dev or
 * deployed state, and keeps the answer for IsDeployed. GetAppStatus builds the query from
 * Application.version and the platform and runs the request as a coroutine on this component. The
 * callback maps the JSON "status" field to the internal state. Until that reply arrives, and after
 * any network or HTTP error, the state is NoDeployed.
 */
using System.Collections;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace SamplerScripts.ApplicationPackage
{
    public class ApplicationStatusHolderBehaviour : MonoBehaviour, ApplicationStatusHolder
    {
        private const string EndPoint = "https://remote-config.example/remote-config-learning-sampler";

        private const string VersionParamKey = "version";
        private const string PlatformParamKey = "platform";

        private const string ResponseStatusKey = "status";

        private const string DevAppStatusValue = "dev";
        private const string DeployedAppStatusValue = "deployed";

        /// <summary>
        /// Starts as NoDeployed, so IsDeployed returns false until a reply says otherwise.
        /// </summary>
        private AppStatus _internalAppStatus = AppStatus.NoDeployed;

        private enum AppStatus
        {
            Dev,
            NoDeployed,
            Deployed
        }

        public bool IsDeployed()
        {
            // Dev also counts as deployed here; only NoDeployed returns false.
            return _internalAppStatus != AppStatus.NoDeployed;
        }

        public void GetAppStatus(string devicePlatform)
        {
            var versionParamValue = Application.version;
            var uri = EndPoint + "?" + VersionParamKey + "=" + versionParamValue + "&" +
                      PlatformParamKey + "=" + devicePlatform;

            var request = UnityWebRequest.Get(uri);
            StartCoroutine(Get(request, result =>
            {
                var hasAnError = result.isNetworkError || result.isHttpError;
                if (hasAnError)
                {
                    _internalAppStatus = AppStatus.NoDeployed;
                    return;
                }

                var jsonStr = result.downloadHandler.text;
                var root = JObject.Parse(jsonStr);

                var statusValue = root[ResponseStatusKey].ToObject<string>();

                switch (statusValue)
                {
                    case DevAppStatusValue:
                        _internalAppStatus = AppStatus.Dev;
                        break;
                    case DeployedAppStatusValue:
                        _internalAppStatus = AppStatus.Deployed;
                        break;
                    // Any status string other than the two known values falls back to NoDeployed.
                    default:
                        _internalAppStatus = AppStatus.NoDeployed;
                        break;
                }
            }));
        }

        private static IEnumerator Get(UnityWebRequest request, System.Action<UnityWebRequest> completion)
        {
            // The using block disposes the request after completion returns, so completion must
            // read everything it needs from the response synchronously.
            using (request)
            {
                yield return request.SendWebRequest();
                completion(request);
            }
        }
    }
}
