/*
 * Builds the body for a variation request from this install's identifier, the app's identifier and
 * version, a fixed device type and the A/B test key given at construction.
 */
using BRAROTIA.GameEvent;
using SamplerScripts.Common;
using UnityEngine;

namespace SamplerScripts.IntroCarousel
{
    public class RequestParametersGenerator
    {
        private readonly string _abTestKey;

        public RequestParametersGenerator(string abTestKey)
        {
            Precondition.CheckNotNull(abTestKey);
            _abTestKey = abTestKey;
        }

        public OnBoardingVariationManagerWeb.RequestParameters GenerateParameters()
        {
            return new OnBoardingVariationManagerWeb.RequestParameters(
                GameEventSender.Instance().InstallationId,
                Application.identifier,
                Application.version,
                GetDeviceType(),
                _abTestKey
            );
        }

        private static string GetDeviceType()
        {
            // Fixed to match the Android string tables that VariationUtils uses.
            return "android";
        }
    }
}
