/*
 * Sets up one carousel slide as either a looping video or a static image, depending on the
 * onboarding variation saved in storage. Awake picks the mode once; OnSlideWillAppear and
 * OnSlideWillDisappear then play and pause the video, and do nothing in image mode because the
 * player is disabled there. OnDestroy detaches the loop handler and releases the render texture.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using SamplerScripts.ApplicationPackage;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace SamplerScripts.IntroCarousel
{
    public class IntroCarouselVideoSlide : MonoBehaviour
    {
        [SerializeField] private VideoPlayer _videoPlayer;
        [SerializeField] private RenderTexture _videoRenderTexture;
        [SerializeField] private string _clipResourceName;
        [SerializeField] private RawImage _rawImage;
        [SerializeField] private Sprite _spriteCarouselImage1;
        [SerializeField] private Sprite _spriteCarouselImage2;
        [SerializeField] private Sprite _spriteCarouselImage3;

        private void Awake()
        {
            VariationStorageContainer container = ApplicationGraph.GetOnBoardingVariationStorage().GetVariation();
            // No saved container or no selected string falls back to the default variation; a
            // saved string this platform can't map makes the lookup throw.
            string variationAsString = container != null ? container.SelectedVariation : null;
            VariationsValue variation = (variationAsString != null)
                ? VariationUtils.GetVariationValueForString(variationAsString)
                : VariationUtils.GetDefaultVariationValue();

            switch (variation)
            {
                case VariationsValue.VariationVideoIos:
                    _videoPlayer.loopPointReached += VideoPlayerDidReachEnd;
                    _videoPlayer.clip = Resources.Load<VideoClip>(_clipResourceName);

                    // Prepare gets the player ready ahead of time, so Play in OnSlideWillAppear
                    // can start sooner.
                    _videoPlayer.Prepare();
                    break;
                case VariationsValue.VariationImageIos:
                case VariationsValue.VariationImageAndroid:
                case VariationsValue.VariationImage001Android:
                case VariationsValue.VariationImage002Android:
                    SetupStaticImage(variation);
                    break;
                default:
                    throw new Exception("This varriation isn't managed on IntroCarouselVideoSlide : " + variation);
            }
        }

        private void OnDestroy()
        {
            // Removing a handler that was never added, as in image mode, has no effect.
            _videoPlayer.loopPointReached -= VideoPlayerDidReachEnd;

            if (_videoRenderTexture != null)
            {
                _videoRenderTexture.Release();
                _videoRenderTexture = null;
            }
        }

        public void OnSlideWillAppear()
        {
            if (_videoPlayer.enabled)
            {
                _videoPlayer.Play();
            }
        }

        public void OnSlideWillDisappear()
        {
            if (_videoPlayer.enabled)
            {
                _videoPlayer.Pause();
            }
        }

        /// <summary>
        /// Stop then Play rewinds to the start, so the clip loops for as long as the slide plays.
        /// </summary>
        private void VideoPlayerDidReachEnd(VideoPlayer videoPlayer)
        {
            videoPlayer.Stop();
            videoPlayer.Play();
        }

        private void SetupStaticImage(VariationsValue variation)
        {
            _videoPlayer.enabled = false;

            // DestroyImmediate removes the RawImage at once, not at frame end, before an Image is
            // added to this GameObject to show the sprite.
            DestroyImmediate(_rawImage);
            _rawImage = null;

            Image image = gameObject.AddComponent<Image>();

            Sprite imageSprite;
            // Sprite 1 serves both the iOS and Android image variations; 001 and 002 each get
            // their own sprite.
            switch (variation)
            {
                case VariationsValue.VariationVideoIos:
                    throw new Exception("This variation isn't supported image -> variation : " + variation);
                case VariationsValue.VariationImageIos:
                case VariationsValue.VariationImageAndroid:
                    imageSprite = _spriteCarouselImage1;
                    break;
                case VariationsValue.VariationImage001Android:
                    imageSprite = _spriteCarouselImage2;
                    break;
                case VariationsValue.VariationImage002Android:
                    imageSprite = _spriteCarouselImage3;
                    break;
                default:
                    throw new ArgumentException("Unknown variation " + variation);
            }

            image.sprite = imageSprite;
        }
    }
}
