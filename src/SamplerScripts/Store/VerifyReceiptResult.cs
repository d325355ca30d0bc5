using Newtonsoft.Json.Linq;

namespace SamplerScripts.Store
{
    /// <summary>
    /// Outcome of an App Store receipt check: the status code and the receipt info the check
    /// returned (the whole verifyReceipt response, with "receipt"."in_app" holding the purchases),
    /// or null when there was none.
    /// </summary>
    public class VerifyReceiptResult
    {
        public readonly JToken ReceiptInfo;

        private readonly ReceiptStatus _status;

        public VerifyReceiptResult(ReceiptStatus status, JToken receiptInfo)
        {
            _status = status;
            ReceiptInfo = receiptInfo;
        }

        public bool IsValide()
        {
            return _status == ReceiptStatus.Valid;
        }

        /// <summary>
        /// True when the check answered that the receipt itself is bad. Unknown and None (no
        /// answer, no receipt), an unavailable receipt server and a wrong environment (test
        /// receipt or production receipt sent to the other server) say nothing about the receipt.
        /// </summary>
        public bool IsExplicitWrong()
        {
            switch (_status)
            {
                case ReceiptStatus.JsonNotReadable:
                case ReceiptStatus.MalformedOrMissingData:
                case ReceiptStatus.ReceiptCouldNotBeAuthenticated:
                case ReceiptStatus.SecretNotMatching:
                case ReceiptStatus.SubscriptionExpired:
                    return true;
                default:
                    return false;
            }
        }
    }
}
