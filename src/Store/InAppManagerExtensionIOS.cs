/*
 * iOS side of the platform extension: it restores purchases through the Apple extension, supplies
 * the receipt validator and reports the whole App Store receipt as an InAppReceipt event.
 * SetExtensions and SetPendingIndirectPayments must be called first. Restore uses the shared
 * pending list to decide whether to answer at once or wait for RestoreCompleted.
 */
using System;
using System.Collections.Generic;
using BRAROTIA.GameEvent;
using SamplerScripts;
using SamplerScripts.Devices;
using SamplerScripts.Store;
using UnityEngine;
using UnityEngine.Purchasing;
using GameEvent = BRAROTIA.GameEvent;

namespace Store
{
    public class InAppManagerExtensionIOS : InAppManagerExtension
    {
        private Payment _pendingInitialisationPayment;
        private List<Payment> _pendingIndirectPayments;
        private Action<bool> _onRestoreCompletedCallback;
        private IExtensionProvider _extensions;

        public void Restore(Action<bool> callback)
        {
            // While a restore is already waiting for completion, a new request fails at once with
            // false.
            if (_onRestoreCompletedCallback != null)
            {
                callback(false);
            }
            else
            {
                // _extensions must already be set through SetExtensions, or this dereference
                // throws.
                _extensions.GetExtension<IAppleExtensions>().RestoreTransactions(success =>
                {
                    if (!success)
                    {
                        callback(false);
                        return;
                    }

                    // With no pending indirect payments there is nothing left to confirm, so
                    // success is reported at once; otherwise the callback waits for
                    // RestoreCompleted.
                    if (_pendingIndirectPayments.Count == 0)
                    {
                        callback(true);
                        return;
                    }

                    _onRestoreCompletedCallback = callback;
                });
            }
        }
        
        /// <summary>
        /// Passes true to the waiting callback and clears it so a new Restore is accepted; with
        /// none waiting it does nothing.
        /// </summary>
        public void RestoreCompleted(bool isSuccess)
        {
            if (_onRestoreCompletedCallback != null)
            {
                _onRestoreCompletedCallback(true);
                _onRestoreCompletedCallback = null;
            }
        }

        public IReceiptValidator Validator(MonoBehaviour monoBehaviour, DeviceManager deviceManager, string endAppId, string endAppKey)
        {
            var eventInstallationId = GameEventSender.Instance().InstallationId;
            
            // A new validator on each call, built with the current installation ID, an empty end
            // installation ID and the URL type below.
            return new BRAROTIAReceiptValidator(monoBehaviour, deviceManager, endAppId, endAppKey, eventInstallationId, string.Empty, GetVerifyReceiptURLType());
        }

        /// <summary>
        /// Production is returned for every build type.
        /// </summary>
        private BRAROTIAReceiptValidator.VerifyReceiptURLType GetVerifyReceiptURLType()
        {
            return BRAROTIAReceiptValidator.VerifyReceiptURLType.production;
        }

        public void OnPromotionalPurchase(Product item)
        {
            _extensions.GetExtension<IAppleExtensions>().ContinuePromotionalPurchases();
        }

        public void SendTransactionEvents(string productId, string transactionId)
        {
            // productId and transactionId are not used; the event carries the full App Store
            // receipt instead.
            var receiptEvent = new ReceiptEvent {receipt = InAppReceiptVerificator.AppStoreReceipt};

            GameEventSender.Instance().SendEvent(GameEvent.EventType.InAppReceipt, receiptEvent.ToJSONString());
        }

        public string GetTransactionId(PurchaseEventArgs e)
        {
            // Unity's own transactionID, unlike the Android side, which takes the purchase token.
            return e.purchasedProduct.transactionID;
        }

        public void SetPendingIndirectPayments(List<Payment> pendingIndirectPayments)
        {
            // Keeps the caller's list by reference, so later additions are visible to Restore.
            _pendingIndirectPayments = pendingIndirectPayments;
        }

        public void SetExtensions(IExtensionProvider extensions)
        {
            _extensions = extensions;
        }
    }
}
