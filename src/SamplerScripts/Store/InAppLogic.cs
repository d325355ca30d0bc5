/*
 * In-app purchase contract on Unity Purchasing types: subscription check and verification, product
 * lookup by id, buying, restoring, plus events for unlocks, locks and initialization.
 */
using System;
using SamplerScripts.Devices;
using UnityEngine;
using UnityEngine.Purchasing;

namespace SamplerScripts.Store
{
    public delegate void OnInAppsUnlocked(string inappId);

    public delegate void OnInAppsLocked(string inappId);

    public delegate void OnInAppInitialized();

    public interface InAppManager
    {
        event OnInAppsUnlocked OnInAppsUnlockedDelegate;

        event OnInAppsLocked OnInAppsLockedDelegate;

        event OnInAppInitialized OnInAppInitializedDelegate;

        bool IsSubscribe();

        Product ProductForId(string id);

        void VerifySubscription();

        /// <summary>
        /// Returns InAppData at once; the optional callback, when given, receives a Payment.Result.
        /// </summary>
        InAppData Buy(string productId, Action<Payment.Result> callback = null);

        void Restore(Action<bool> callback);
    }
}
