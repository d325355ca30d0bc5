/*
 * Posts a batch of Google Play subscription SKUs and purchase tokens to a validation backend and
 * reports, for each SKU, whether the backend validated it. VerifySubscription builds a JSON body
 * with the installation ID, the app bundle identifier and an in_apps list. It sends this as a POST
 * with app ID and key headers through a coroutine on the given MonoBehaviour, then parses the
 * reply's validation array. Debug builds use a separate development endpoint.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text;
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;

namespace Store.Android
{
	public class BRAROTIAGooglePlaySubscriptionVerificator
	{
		public BRAROTIAGooglePlaySubscriptionVerificator(MonoBehaviour monoBehaviour, string endAppId, string endAppKey, string eventInstallationId, string endInstallationId = null)
		{
			MonoBehaviour = monoBehaviour;
			EndAppId = endAppId;
			EndAppKey = endAppKey;
			EventInstallationId = eventInstallationId;
			EndInstallationId = endInstallationId;
		}

		public string EndAppId { get; private set; }
		public string EndAppKey { get; private set; }
		public string EventInstallationId { get; private set; }
		public string EndInstallationId { get; private set; }
		public MonoBehaviour MonoBehaviour { get; private set; }


		/// <summary>
		/// Returns at once; completion runs later when the coroutine resumes, and it is not called
		/// when the request has a network or HTTP error.
		/// </summary>
		public void VerifySubscription(List<GooglePlaySubInfos> subsInfos, Action<Dictionary<string, bool>> completion)
		{
			// Body example:
			// {"install_id":"...","bundle":"...","in_apps":[{"sku":"...","token":"..."}]}, with
			// one in_apps entry per GooglePlaySubInfos.
			var verifyInfos = new Dictionary<string, object>
			{
				{"install_id", EventInstallationId},
				{"bundle", Application.identifier}
			};

			var inApps = new List<Dictionary<string, string>>();
			foreach (var subInfos in subsInfos)
			{
				inApps.Add(new Dictionary<string, string>
				{
					{"sku", subInfos.Sku},
					{"token", subInfos.PurchaseToken}
				});
			}
			verifyInfos.Add("in_apps", inApps);

			var verifyInfosString = JsonConvert.SerializeObject(verifyInfos);

			var encoding = new UTF8Encoding();
			// Uploaded as raw UTF-8 bytes, and AddCustomHeaders labels them as JSON.
			byte[] formDataRaw = encoding.GetBytes(verifyInfosString);

			var request = new UnityWebRequest(GetVerifyUrl(Debug.isDebugBuild))
			{
				uploadHandler = new UploadHandlerRaw(formDataRaw),
				downloadHandler = new DownloadHandlerBuffer(),
				method = UnityWebRequest.kHttpVerbPOST
			};
			AddCustomHeaders(request);
			MonoBehaviour.StartCoroutine(POST(request, result =>
			{
				if (request.isNetworkError || request.isHttpError)
				{
					return;
				}
				var verifDict = new Dictionary<string, bool>();

				var containerText = request.downloadHandler.text;

				// Expected reply: {"validation":[{"sku":...,"validated":true|false}, ...]}; a
				// missing field or a repeated SKU throws inside this callback, so completion is
				// not called.
				JObject obj = JObject.Parse(containerText);
				JArray validationArray = obj["validation"].ToObject<JArray>();
				for (int i = 0; i < validationArray.Count; i++)
				{
					var validationItem = validationArray[i];

					verifDict.Add(validationItem["sku"].ToObject<string>(), validationItem["validated"].ToObject<bool>());
				}

				completion(verifDict);
			}
			));
			
		}
	    
		/// <summary>
		/// Disposes the request once completion returns, so completion must read the response
		/// before then, as the callback above does.
		/// </summary>
		IEnumerator POST(UnityWebRequest request, Action<UnityWebRequest> completion)
		{
			using (request)
			{
			    yield return request.SendWebRequest();
			    completion(request);
			}
		}

		/// <summary>
		/// Content type plus the app ID and key that the backend receives as headers.
		/// </summary>
		void AddCustomHeaders(UnityWebRequest request)
		{
			request.SetRequestHeader("Content-Type", "application/json");
			request.SetRequestHeader ("X-End-App-Id", EndAppId);
			request.SetRequestHeader ("X-End-Key", EndAppKey);
		}

		/// <summary>
		/// Chooses the development endpoint when Debug.isDebugBuild is true and the production one
		/// otherwise.
		/// </summary>
		private static string GetVerifyUrl(bool isDevelopementBuild)
		{
			return isDevelopementBuild ? "https://dev.validation-backend.example/0.4/in_app/validation/android" : "https://validation-backend.example/0.4/in_app/validation/android";
		}
	}
}
