/*
 * In the editor, answers a review request with a simple popup whose only action, OK, does nothing.
 */
namespace Rating
{
    public class RatingRequestEditor : RatingRequest
    {
        public void RequestReview()
        {
            MNPopup popup = new MNPopup("Rating", "Native rating popup should be display on device ;).");

            popup.AddAction("OK", delegate { });

            popup.Show();
        }
    }
}
