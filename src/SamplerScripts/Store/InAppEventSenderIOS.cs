/*
 * Receives payment-queue updates as one JSON string and forwards each transaction to the event
 * manager as its own JSON. The serializable classes mirror the message shape JsonUtility expects:
 * an allTransactionParam array of transactions, each of which can carry an original transaction.
 */
using System;
using JetBrains.Annotations;
using SamplerScripts.ApplicationPackage;
using SamplerScripts.Event;
using UnityEngine;

namespace SamplerScripts.Store
{
	[Serializable]
	public class AllTransactionParam
	{
		public SKPaymentTransactionParam[] allTransactionParam;
    }

	[Serializable]
	public class SKPaymentTransactionParam
	{
		/// <summary>
		/// Field names are the JSON keys; JsonUtility matches them exactly, so renaming a field
		/// breaks parsing and output.
		/// </summary>
		public string transaction_identifier;

		public string product_identifier;

		public double transaction_date;

		public string transaction_state;

		public OriginalSKPaymentTransactionParam original_transaction;

		public string ToJSONString()
		{
			return JsonUtility.ToJson(this);
		}
	}

	[Serializable]
	public class OriginalSKPaymentTransactionParam
	{
		public string transaction_identifier;
				
		public string product_identifier;

		public double transaction_date;

		public string transaction_state;
    }

	public class InAppEventSenderIOS : MonoBehaviour
	{
		private void Start()
		{
		}

		/// <summary>
		/// Marked as used implicitly because no C# code calls it; keep its name and its single
		/// string parameter.
		/// </summary>
		[UsedImplicitly]
		public void OnPaymentQueueUpdateTransaction(string message)
		{
			EventManager eventManager = ApplicationGraph.GetEventManager();

			var allTransactionParam = JsonUtility.FromJson<AllTransactionParam>(message);

			foreach (var transactionParam in allTransactionParam.allTransactionParam)
			{
				// Each transaction is serialized again on its own, so every entry in the message
				// produces one event.
				eventManager.SendInappTransaction(transactionParam.ToJSONString());
			}
		}

	}
}
