using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;
using SamplerScripts.Devices;

namespace SamplerScripts.Store
{
    /// <summary>
    /// Checks the App Store receipt of the device and reads the subscriptions it holds.
    /// </summary>
    public class InAppReceiptVerificator
    {
        [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, EntryPoint = "brarotiaGetAppStoreReceipt")]
        private static extern IntPtr brarotiaGetAppStoreReceipt();

        /// <summary>
        /// The device's App Store receipt, base64 encoded, as the native plugin gives it; null
        /// when the device has none yet.
        /// </summary>
        public static string AppStoreReceipt
        {
            get
            {
                IntPtr receipt = brarotiaGetAppStoreReceipt();
                if (receipt == IntPtr.Zero)
                {
                    return null;
                }

                string value = Marshal.PtrToStringAnsi(receipt);
                DeviceModule.brarotiaFreeMem(receipt);
                return value;
            }
        }

        /// <summary>
        /// Without a receipt the validator is not asked and the completion gets a None status
        /// with no receipt info.
        /// </summary>
        public void Verify(IReceiptValidator validator, Action<VerifyReceiptResult> completion)
        {
            var appReceipt = AppStoreReceipt;

            if (string.IsNullOrEmpty(appReceipt))
            {
                completion(new VerifyReceiptResult(ReceiptStatus.None, null));
                return;
            }

            validator.Validate(appReceipt, completion);
        }

        /// <summary>
        /// A subscription is held when the receipt's in_app purchases have an entry for one of
        /// the given product ids whose expires_date_ms is still in the future.
        /// </summary>
        public VerifySubscriptionResult VerifySubscriptions(string[] groupIds, JToken receiptInfo)
        {
            return new VerifySubscriptionResult {HasSubsciription = HasUnexpiredPurchase(groupIds, receiptInfo)};
        }

        private static bool HasUnexpiredPurchase(string[] productIds, JToken receiptInfo)
        {
            if (receiptInfo == null)
            {
                return false;
            }

            var receiptObject = receiptInfo["receipt"];

            if (receiptObject == null)
            {
                return false;
            }

            var purchasesArray = receiptObject["in_app"];

            if (purchasesArray == null)
            {
                return false;
            }

            var nowMilliseconds = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            foreach (var purchaseObject in purchasesArray)
            {
                var productIdObject = purchaseObject["product_id"];
                if (productIdObject == null)
                {
                    continue;
                }

                var expiresDateObject = purchaseObject["expires_date_ms"];
                if (expiresDateObject == null)
                {
                    continue;
                }

                if (!productIds.Contains(productIdObject.ToObject<string>()))
                {
                    continue;
                }

                long expiresDateMilliseconds;
                if (long.TryParse(expiresDateObject.ToObject<string>(), NumberStyles.Integer, CultureInfo.InvariantCulture, out expiresDateMilliseconds)
                    && expiresDateMilliseconds > nowMilliseconds)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
