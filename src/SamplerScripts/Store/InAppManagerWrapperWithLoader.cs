using System;
using SamplerScripts.Common;
using UnityEngine.Purchasing;

namespace SamplerScripts.Store
{
    /// <summary>
    /// Forwards everything to the inner manager and shows the loader while a purchase waits for
    /// its answer. A restore is not covered: on Android it never answers (the store gives the
    /// purchases back at initialisation), so a loader would stay up.
    /// </summary>
    public class InAppManagerWrapperWithLoader : InAppManager
    {
        private readonly InAppManager _inAppManager;
        private readonly Action<bool> _showLoading;

        public InAppManagerWrapperWithLoader(InAppManager inAppManager, Action<bool> showLoading)
        {
            Precondition.CheckNotNull(inAppManager);
            Precondition.CheckNotNull(showLoading);

            _inAppManager = inAppManager;
            _showLoading = showLoading;
        }

        public event OnInAppsUnlocked OnInAppsUnlockedDelegate
        {
            add { _inAppManager.OnInAppsUnlockedDelegate += value; }
            remove { _inAppManager.OnInAppsUnlockedDelegate -= value; }
        }

        public event OnInAppsLocked OnInAppsLockedDelegate
        {
            add { _inAppManager.OnInAppsLockedDelegate += value; }
            remove { _inAppManager.OnInAppsLockedDelegate -= value; }
        }

        public event OnInAppInitialized OnInAppInitializedDelegate
        {
            add { _inAppManager.OnInAppInitializedDelegate += value; }
            remove { _inAppManager.OnInAppInitializedDelegate -= value; }
        }

        public bool IsSubscribe()
        {
            return _inAppManager.IsSubscribe();
        }

        public Product ProductForId(string id)
        {
            return _inAppManager.ProductForId(id);
        }

        public void VerifySubscription()
        {
            _inAppManager.VerifySubscription();
        }

        /// <summary>
        /// A null InAppData means no purchase was started yet: the inner manager has either
        /// already answered, or kept the payment until the store is ready. Either way the loader
        /// goes down when Buy returns.
        /// </summary>
        public InAppData Buy(string productId, Action<Payment.Result> callback = null)
        {
            var answered = false;

            _showLoading(true);
            var inAppData = _inAppManager.Buy(productId, result =>
            {
                answered = true;
                _showLoading(false);

                if (callback != null)
                {
                    callback(result);
                }
            });

            if (inAppData == null && !answered)
            {
                _showLoading(false);
            }

            return inAppData;
        }

        public void Restore(Action<bool> callback)
        {
            _inAppManager.Restore(callback);
        }
    }
}
