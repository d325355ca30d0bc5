using System;

namespace SamplerScripts.Store
{
    /// <summary>
    /// One purchase request for a product. The callback, when given, hears the outcome through
    /// OnSuccess or OnFailure.
    /// </summary>
    public class Payment
    {
        private readonly Action<Result> _callback;

        public Payment(string productId, Action<Result> callback)
        {
            ProductId = productId;
            _callback = callback;
        }

        public string ProductId { get; private set; }

        /// <summary>
        /// Set once the store has processed the purchase; null before.
        /// </summary>
        public string TransactionId { get; set; }

        public void OnSuccess()
        {
            Complete(true);
        }

        public void OnFailure()
        {
            Complete(false);
        }

        private void Complete(bool isSuccess)
        {
            if (_callback != null)
            {
                _callback(new Result(isSuccess));
            }
        }

        /// <summary>
        /// Outcome of a payment as handed to the buyer's callback.
        /// </summary>
        public class Result
        {
            public readonly bool IsSuccess;

            public Result(bool isSuccess)
            {
                IsSuccess = isSuccess;
            }
        }
    }
}
