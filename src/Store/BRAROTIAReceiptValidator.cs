using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SamplerScripts.Devices;
using SamplerScripts.Store;
using UnityEngine;
using UnityEngine.Networking;

namespace Store
{
    /// <summary>
    /// Checks an App Store receipt with the validation backend, the iOS counterpart of
    /// BRAROTIAGooglePlaySubscriptionVerificator: same headers, same install id and bundle in the
    /// body. The backend answers with the verifyReceipt response ("status" and "receipt"), which
    /// becomes the receipt info of the result.
    /// </summary>
    public class BRAROTIAReceiptValidator : IReceiptValidator
    {
        /// <summary>
        /// Which validation server the receipt goes to.
        /// </summary>
        public enum VerifyReceiptURLType
        {
            production
        }

        private readonly MonoBehaviour _monoBehaviour;
        private readonly DeviceManager _deviceManager;
        private readonly string _endAppId;
        private readonly string _endAppKey;
        private readonly string _eventInstallationId;
        private readonly VerifyReceiptURLType _verifyReceiptURLType;

        /// <summary>
        /// The end installation id is taken as by the Google Play verificator, which does not
        /// send it either.
        /// </summary>
        public BRAROTIAReceiptValidator(MonoBehaviour monoBehaviour, DeviceManager deviceManager, string endAppId, string endAppKey,
            string eventInstallationId, string endInstallationId, VerifyReceiptURLType verifyReceiptURLType)
        {
            _monoBehaviour = monoBehaviour;
            _deviceManager = deviceManager;
            _endAppId = endAppId;
            _endAppKey = endAppKey;
            _eventInstallationId = eventInstallationId;
            _verifyReceiptURLType = verifyReceiptURLType;
        }

        /// <summary>
        /// The completion always runs once the request ends: a failed request or an unreadable
        /// answer gives an Unknown status with no receipt info.
        /// </summary>
        public void Validate(string appReceipt, Action<VerifyReceiptResult> completion)
        {
            var verifyInfos = new Dictionary<string, object>
            {
                {"install_id", _eventInstallationId},
                {"bundle", Application.identifier},
                {"receipt", appReceipt}
            };

            var verifyInfosString = JsonConvert.SerializeObject(verifyInfos);

            var encoding = new UTF8Encoding();
            byte[] formDataRaw = encoding.GetBytes(verifyInfosString);

            var request = new UnityWebRequest(GetVerifyUrl())
            {
                uploadHandler = new UploadHandlerRaw(formDataRaw),
                downloadHandler = new DownloadHandlerBuffer(),
                method = UnityWebRequest.kHttpVerbPOST
            };
            AddCustomHeaders(request);
            _monoBehaviour.StartCoroutine(POST(request, result => completion(ParseResult(result))));
        }

        private static IEnumerator POST(UnityWebRequest request, Action<UnityWebRequest> completion)
        {
            using (request)
            {
                yield return request.SendWebRequest();
                completion(request);
            }
        }

        private void AddCustomHeaders(UnityWebRequest request)
        {
            request.SetRequestHeader("Content-Type", "application/json");
            request.SetRequestHeader("X-End-App-Id", _endAppId);
            request.SetRequestHeader("X-End-Key", _endAppKey);
        }

        /// <summary>
        /// The path ends with the device platform, as the Android one ends with "android".
        /// </summary>
        private string GetVerifyUrl()
        {
            switch (_verifyReceiptURLType)
            {
                case VerifyReceiptURLType.production:
                    return "https://validation-backend.example/0.4/in_app/validation/" + _deviceManager.GetDevicePlatform();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static VerifyReceiptResult ParseResult(UnityWebRequest request)
        {
            if (request.isNetworkError || request.isHttpError)
            {
                return new VerifyReceiptResult(ReceiptStatus.Unknown, null);
            }

            JObject receiptInfo;
            try
            {
                receiptInfo = JObject.Parse(request.downloadHandler.text);
            }
            catch (JsonReaderException)
            {
                return new VerifyReceiptResult(ReceiptStatus.Unknown, null);
            }

            var statusObject = receiptInfo["status"];
            var status = statusObject != null && statusObject.Type == JTokenType.Integer
                ? (ReceiptStatus) statusObject.ToObject<int>()
                : ReceiptStatus.Unknown;

            return new VerifyReceiptResult(status, receiptInfo);
        }
    }
}
