/*
 * On iOS, forwards the review request to NativeRequestReview, a native function statically linked
 * through the "__Internal" import.
 */
using System.Runtime.InteropServices;

namespace Rating
{
    public class RatingRequestiOs : RatingRequest
    {
        [DllImport("__Internal")]
        private static extern void NativeRequestReview();

        public void RequestReview()
        {
            NativeRequestReview();
        }
    }
}
