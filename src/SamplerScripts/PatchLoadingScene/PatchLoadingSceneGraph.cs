/*
 * Per-scene locator for the patch loading scene. The first instance to wake claims a static slot,
 * later copies remove themselves, and the slot clears when that instance is destroyed. Init
 * requires the inspector-assigned content synchronizer and activates its GameObject. It then
 * builds a web onboarding variation manager from the A/B test key's request parameters, the
 * default variation, the application's variation storage and the timeout. The public getters go
 * through Get, which throws until Awake has run.
 */
using System;
using SamplerScripts.AdditionalContent;
using SamplerScripts.IntroCarousel;
using UnityEngine;

namespace SamplerScripts.PatchLoadingScene
{
    public class PatchLoadingSceneGraph : MonoBehaviour
    {
        /// <summary>
        /// Passed to the web variation manager as its request timeout, in seconds.
        /// </summary>
        private const int VariationRequestTimeout = 3;
        private static PatchLoadingSceneGraph _instance;

        [SerializeField]
        private AdditionalContentSynchronizerImpl _additionalContentSynchronizer;

        private OnBoardingVariationManager _onBoardingVariationManager;

        public static AdditionalContentSynchronizer GetAdditionalContentSynchronizer()
        {
            return Get()._additionalContentSynchronizer;
        }

        public static OnBoardingVariationManager GetOnBoardingVariationManager()
        {
            return Get()._onBoardingVariationManager;
        }

        /// <summary>
        /// Private, so other code reaches this graph only through the two typed getters.
        /// </summary>
        private static PatchLoadingSceneGraph Get()
        {
            if (_instance == null)
            {
                throw new Exception(
                    "PatchLoadingSceneGraph not instanciated. The PatchLoadingSceneGraph behaviour must be attached to the PatchLoadingScene.");
            }

            return _instance;
        }

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
            else if (_instance != this)
            {
                // Only the component is removed, and Init is skipped, so this copy's fields stay
                // null.
                Destroy(this);
                return;
            }

            Init();
        }

        /// <summary>
        /// Only the instance that owns the slot clears it, so a removed duplicate leaves the live
        /// graph reachable.
        /// </summary>
        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        private void Init()
        {
            if (_additionalContentSynchronizer == null)
            {
                throw new ArgumentException("An AdditionalContentSynchronizer must be attached to the PatchLoadingSceneGraph");
            }

            _additionalContentSynchronizer.gameObject.SetActive(true);

            var requestParametersGenerator = new RequestParametersGenerator(VariationConstants.AbTestKey);

            var onBoardingVariationStorage = ApplicationPackage.ApplicationGraph.GetOnBoardingVariationStorage();
            _onBoardingVariationManager = new OnBoardingVariationManagerWeb(requestParametersGenerator, VariationUtils.GetDefaultVariationValue(), this,
                onBoardingVariationStorage,
                VariationRequestTimeout);
        }
    }
}
