// Stand-in for the app's MoPub ad wrapper (BRAROTIA.Ads.BRAROTIAMoPubWrapper) and the ad network
// behind it: every placement has an ad at once. LoadContent reports Loading at once and Loaded at
// the next frame (Engine.Schedule), as a network answers later, or Failure when the device has no
// network by then (Engine.NetworkReachable false). DisplayContent of a loaded
// placement prints "Ads: show <type> <placement>" at once and, at the next frame, reports
// ShowHideSucceeded and then how the ad closed: Rewarded for a rewarded video (its reward is
// granted when shown), None for an interstitial; a banner stays up and reports no closing. A
// display consumes the loaded ad; displaying a placement that is not loaded prints so and
// reports ShowHideFailed at the next frame. LoadContent with displayWhenReady shows the ad as soon
// as it is loaded, with no callbacks for the display.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRAROTIA.Ads
{
    public class BRAROTIAMoPubWrapper
    {
        private static BRAROTIAMoPubWrapper s_Instance;

        private readonly HashSet<(PlacementType, string)> m_Loaded = new HashSet<(PlacementType, string)>();

        private BRAROTIAMoPubWrapper()
        {
        }

        public static BRAROTIAMoPubWrapper Instance()
        {
            return s_Instance ?? (s_Instance = new BRAROTIAMoPubWrapper());
        }

        public void LoadContent(PlacementType type, string placementId, Action<PlacementLoadingState> loadingResult,
            bool displayWhenReady)
        {
            loadingResult?.Invoke(PlacementLoadingState.Loading);
            Engine.Schedule(() =>
            {
                if (!Engine.NetworkReachable)
                {
                    Debug.Log("Ads: no network, " + type + " " + placementId + " not loaded");
                    loadingResult?.Invoke(PlacementLoadingState.Failure);
                    return;
                }

                m_Loaded.Add((type, placementId));
                loadingResult?.Invoke(PlacementLoadingState.Loaded);
                if (displayWhenReady) DisplayContent(type, placementId, null, null);
            });
        }

        public void DisplayContent(PlacementType type, string placementId, Action<PlacementShowHideResult> displayCompletion,
            Action<PlacementInteractionState> closingCompletion)
        {
            bool loaded = type == PlacementType.Banner ? m_Loaded.Contains((type, placementId)) : m_Loaded.Remove((type, placementId));
            if (!loaded)
            {
                Debug.Log("Ads: " + type + " " + placementId + " is not loaded, nothing shown");
                Engine.Schedule(() => displayCompletion?.Invoke(PlacementShowHideResult.ShowHideFailed));
                return;
            }

            Debug.Log("Ads: show " + type + " " + placementId + (type == PlacementType.RewardVideo ? " (rewarded)" : ""));
            Engine.Schedule(() =>
            {
                displayCompletion?.Invoke(PlacementShowHideResult.ShowHideSucceeded);
                if (type == PlacementType.Banner) return;
                closingCompletion?.Invoke(type == PlacementType.RewardVideo
                    ? PlacementInteractionState.Rewarded
                    : PlacementInteractionState.None);
            });
        }
    }
}
