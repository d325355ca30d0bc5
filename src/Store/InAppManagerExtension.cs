/*
 * Extension hooks around in-app purchasing: restoring with a callback and a completion report,
 * building a receipt validator from a MonoBehaviour, device manager, app id and key, sending
 * transaction events, extracting a transaction id from a purchase event, and receiving store
 * extensions, pending indirect payments and promotional purchases.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using SamplerScripts.Devices;
using SamplerScripts.Store;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Store
{
    public interface InAppManagerExtension
    {
        void Restore(Action<bool> callback);

        IReceiptValidator Validator(MonoBehaviour monoBehaviour, DeviceManager deviceManager,
            string endAppId, string endAppKey);

        void SendTransactionEvents(string productId, string transactionId);

        string GetTransactionId(PurchaseEventArgs e);

        void RestoreCompleted(bool isSuccess);

        void SetExtensions(IExtensionProvider extensions);

        void SetPendingIndirectPayments(List<SamplerScripts.Store.Payment> pendingIndirectPayments);

        void OnPromotionalPurchase(Product item);
    }
}
