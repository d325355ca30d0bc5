/*
 * Defines the callback shapes and banner size options that the ad bridges share. There are four
 * public parameterless callbacks for ad events, a validation callback that carries a success flag,
 * and four error callbacks that carry a message string. The internal variants each add an int
 * uniqueId. This lets one handler route a native event back to the ad instance with that id.
 */
using UnityEngine;

namespace AudienceNetwork
{
    public delegate void FBAdViewBridgeCallback();
    public delegate void FBInterstitialAdBridgeCallback();
    public delegate void FBNativeAdBridgeCallback();
    public delegate void FBRewardedVideoAdBridgeCallback();

    public delegate void FBNativeAdHandlerValidationCallback(bool success);

    public delegate void FBAdViewBridgeErrorCallback(string error);
    public delegate void FBInterstitialAdBridgeErrorCallback(string error);
    public delegate void FBNativeAdBridgeErrorCallback(string error);
    public delegate void FBRewardedVideoAdBridgeErrorCallback(string error);

    internal delegate void FBAdViewBridgeExternalCallback(int uniqueId);
    internal delegate void FBInterstitialAdBridgeExternalCallback(int uniqueId);
    internal delegate void FBNativeAdBridgeExternalCallback(int uniqueId);
    internal delegate void FBRewardedVideoAdBridgeExternalCallback(int uniqueId);

    internal delegate void FBAdViewBridgeErrorExternalCallback(int uniqueId, string error);
    internal delegate void FBInterstitialAdBridgeErrorExternalCallback(int uniqueId, string error);
    internal delegate void FBNativeAdBridgeErrorExternalCallback(int uniqueId, string error);
    internal delegate void FBRewardedVideoAdBridgeErrorExternalCallback(int uniqueId, string error);

    /// <summary>
    /// The explicit values pin each size to its int, so reordering the members does not change what
    /// an int such as 1 means.
    /// </summary>
    public enum AdSize
    {
        BANNER_HEIGHT_50 = 0,
        BANNER_HEIGHT_90 = 1,
        RECTANGLE_HEIGHT_250 = 2
    }
}
