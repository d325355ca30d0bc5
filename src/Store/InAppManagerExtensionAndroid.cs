/*
 * Android side of the platform extension. It reports transactions as InAppTransaction events
 * carrying the product and transaction IDs, and it takes the purchase token from the receipt as
 * the transaction ID. Restore, RestoreCompleted, promotional purchases, SetExtensions and
 * SetPendingIndirectPayments do nothing, and Validator throws.
 */
using System;
using BRAROTIA.GameEvent;
using SamplerScripts;
using SamplerScripts.Devices;
using SamplerScripts.Store;
using Store.Android;
using UnityEngine;
using UnityEngine.Purchasing;
using Debug = UnityEngine.Debug;
using GameEvent = BRAROTIA.GameEvent;

namespace Store
{
    public class InAppManagerExtensionAndroid : InAppManagerExtension
    {
        public IReceiptValidator Validator(MonoBehaviour monoBehaviour, DeviceManager deviceManager, string endAppId, string endAppKey)
        {
            throw new Exception("This function should not be call for Android platform.");
        }
        
        public void SendTransactionEvents(string productId, string transactionId)
        {
            // Built by string interpolation, where a null argument becomes an empty string;
            // ("weekly", null) gives "transaction_identifier": "".
            var productInfoJson = $"{{\"transaction_identifier\": \"{transactionId}\", \"product_identifier\": \"{productId}\"}}";

            GameEventSender.Instance().SendEvent(GameEvent.EventType.InAppTransaction, productInfoJson);
        }

        public string GetTransactionId(PurchaseEventArgs e)
        {
            var googlePlaySubInfos = GooglePlaySubInfos.GetGooglePlaySubInfosFromJsonString(e.purchasedProduct.receipt);
            // The purchase token is used as the transaction ID, and
            // ProcessUserInitiatedPurchaseAndroid sends it back as the token to verify.
            return googlePlaySubInfos.PurchaseToken;
        }

        public void OnPromotionalPurchase(Product item)
        {}
        
        public void Restore(Action<bool> callback)
        {}
        
        public void RestoreCompleted(bool isSuccess)
        {}
		
        public void SetExtensions(IExtensionProvider extensions)
        {}
        public void SetPendingIndirectPayments(System.Collections.Generic.List<Payment> pendingIndirectPayments)
        {}
    }
}
