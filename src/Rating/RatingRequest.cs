/*
 * Contract with a single call that requests an app review.
 */
namespace Rating {
    public interface RatingRequest {
        void RequestReview();
    }
}
