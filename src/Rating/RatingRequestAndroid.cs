/*
 * Answers a review request on Android by opening the app's store listing page through
 * Application.OpenURL, not an in-app prompt.
 */
using UnityEngine;

namespace Rating
{
    public class RatingRequestAndroid : RatingRequest
    {
        public void RequestReview()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.brarotia.sampler");
        }
    }
}
