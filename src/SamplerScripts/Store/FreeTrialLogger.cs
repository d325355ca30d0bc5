/*
 * Reports each weekly-premium-pass purchase that a verified receipt marks as a trial period as a
 * zero-priced Facebook purchase event, once per transaction ID. HandleReceipt walks the receipt
 * JSON down to its in_app array and passes each qualifying transaction ID to
 * HandleFreeTrialWeeklySubscription. That method skips IDs already seen, logs the event, then
 * records the ID. Seen IDs are loaded in the constructor from a file under
 * Application.persistentDataPath and the whole list is rewritten after each new ID, so reports are
 * not repeated across launches.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Facebook.Unity;

namespace SamplerScripts.Store
{
    public class FreeTrialLogger
    {
        /// <summary>
        /// Sent as the content ID of the logged event instead of the product ID found in the
        /// receipt.
        /// </summary>
        private static readonly string FakeFreeTrialWeeklyProductId = "sampler_app_weekly_premium_pass_free_trial_3_days";
        /// <summary>
        /// Transaction IDs already reported, kept equal to the file after each write; lookups scan
        /// the list linearly.
        /// </summary>
        private readonly List<string> _handledTransactionIds;
        /// <summary>
        /// One transaction ID per line; the field is static, so every instance reads and writes the
        /// same file.
        /// </summary>
        private static readonly string HandledTransactionIdsFilePath = Application.persistentDataPath + "/handled_transaction_ids";

        public FreeTrialLogger()
        {
            // Read once here; after this, HandleFreeTrialWeeklySubscription keeps this list and
            // the file in step.
            _handledTransactionIds = ReadHandledTransactionIds();
        }

        public void HandleReceipt(VerifyReceiptResult verifyReceiptResult)
        {
            // An invalid or explicitly wrong result, or a missing receipt or in_app field, ends
            // processing with nothing logged.
            if (!verifyReceiptResult.IsValide())
            {
                return;
            }
            
            if (verifyReceiptResult.IsExplicitWrong())
            {
                return;
            }

            var receiptInfo = verifyReceiptResult.ReceiptInfo;

            if (receiptInfo == null)
            {
                return;
            }
            
            // Expected shape: { receipt: { in_app: [ { product_id, is_trial_period, transaction_id
            // }, ... ] } }; on a JObject a missing key yields null, which the checks catch.
            var receiptObject = receiptInfo["receipt"];

            if (receiptObject == null)
            {
                return;
            }

            var purchasesArray = receiptObject["in_app"];

            if (purchasesArray == null)
            {
                return;
            }

            // An entry missing any of the three fields is skipped rather than treated as an error,
            // and the loop goes on.
            foreach (var purchaseObject in purchasesArray)
            {
                var productIdObject = purchaseObject["product_id"];
                if (productIdObject == null)
                {
                    continue;
                }

                var isTrialPeriodObject = purchaseObject["is_trial_period"];
                if (isTrialPeriodObject == null)
                {
                    continue;
                }

                var transactionIdObject = purchaseObject["transaction_id"];
                if (transactionIdObject == null)
                {
                    continue;
                }

                var productId = productIdObject.ToObject<string>();
                // Only the weekly pass ID is matched, so trial entries for the annual pass are not
                // reported.
                var isWeeklySubscription = productId == InAppConst.WeeklyPremiumPassId;

                var isTrialPeriod = isTrialPeriodObject.ToObject<bool>();
                
                // Example: product_id equal to WeeklyPremiumPassId with is_trial_period true goes
                // on to the logger; the same product with false, or any other product, is skipped.
                if (!(isWeeklySubscription && isTrialPeriod))
                {
                    continue;
                }

                var transactionId = transactionIdObject.ToObject<string>();

                HandleFreeTrialWeeklySubscription(transactionId);
            }
        }

		/// <summary>
		/// The ID is recorded only after FB.LogPurchase has been called, so if the SDK is not yet
		/// initialized the same transaction is tried again on a later receipt.
		/// </summary>
		private void HandleFreeTrialWeeklySubscription(string transactionId)
		{
			if (_handledTransactionIds.Contains(transactionId))
			{
				return;
			}

			if (!FB.IsInitialized)
			{
				return;
			}

			// One in-app item priced 0.0 USD, so the event counts a purchase without adding
			// revenue.
			var eventParameters = new Dictionary<string, object>
			{
				{AppEventParameterName.ContentID, FakeFreeTrialWeeklyProductId},
				{AppEventParameterName.ContentType, "in-app"},
				{AppEventParameterName.NumItems, 1}
			};
			FB.LogPurchase(0.0f, "USD", eventParameters);

			// Add first, then rewrite, so the saved file includes the new ID.
			_handledTransactionIds.Add(transactionId);
			WriteHandledTransactionIds(_handledTransactionIds);
		}

        /// <summary>
        /// A missing file means no IDs have been handled yet, as on first launch; a read error
        /// propagates to the constructor.
        /// </summary>
        private static List<string> ReadHandledTransactionIds()
        {
            if (!File.Exists(HandledTransactionIdsFilePath))
            {
                return new List<string>();
            }

            return new List<string>(File.ReadAllLines(HandledTransactionIdsFilePath));
        }

        private static void WriteHandledTransactionIds(List<string> transactionIds)
        {
            // Replaces the whole file with one ID per line, the format ReadAllLines expects.
            File.WriteAllLines(HandledTransactionIdsFilePath, transactionIds.ToArray());
        }
    }
}
