using System;
using UnityEngine;

namespace Assets.BRAROTIA.Core.Utils
{
    /// <summary>
    /// Reads the device advertising identifier, which the platform answers asynchronously.
    /// </summary>
    public static class AdvertisingIdUtils
    {
        /// <summary>
        /// The callback receives the identifier, or an empty string when the platform has none.
        /// </summary>
        public static void GetAsyncAdvertisingId(Action<string> callback)
        {
            bool requested = Application.RequestAdvertisingIdentifierAsync(
                (advertisingId, trackingEnabled, error) => callback(advertisingId ?? string.Empty));
            if (!requested)
            {
                callback(string.Empty);
            }
        }
    }
}
