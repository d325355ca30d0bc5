/*
 * Connects the rating dialog's screen events to the usage statistics, the platform review request
 * and analytics events. Showing the dialog records it for both the session and the version, and
 * later RatingRules checks read those records. The rate button also records acceptance before
 * asking for the review. Dismissing only hides the view and reports the choice.
 */
using BRAROTIA.GameEvent;
using Rating;
using SamplerScripts.Common;

namespace SamplerScripts.Rating.Dialog
{
    public class RatingDialogPresenter
    {
        private readonly Statistics _statistics;
        private readonly RatingDialogView _ratingDialogView;
        private RatingRequest _ratingRequest;
        private IGameEventSender _gameEventSender;

        // callbacks
        private System.Action _closeCompletion;

        /// <summary>
        /// All four dependencies must be non-null; each is passed to Precondition.CheckNotNull
        /// before any field is assigned.
        /// </summary>
        public RatingDialogPresenter(Statistics statistics, RatingDialogView ratingDialogView, RatingRequest ratingRequest,
            IGameEventSender gameEventSender)
        {
            Precondition.CheckNotNull(statistics);
            Precondition.CheckNotNull(ratingDialogView);
            Precondition.CheckNotNull(ratingRequest);
            Precondition.CheckNotNull(gameEventSender);

            _statistics = statistics;
            _ratingDialogView = ratingDialogView;
            _ratingRequest = ratingRequest;
            _gameEventSender = gameEventSender;
        }

        public void OnScreenShown()
        {
            _ratingDialogView.StartSparkleParticle();

            // Set when the dialog is shown, not on rate or dismiss, so that merely seeing the
            // dialog blocks another prompt this session and uses up one of the per-version
            // displays.
            _statistics.SetDidDisplayRatingRequestThisSession(true);
            _statistics.IncrementNumRatingRequestDisplay();

            _gameEventSender.SendEvent(EventType.CustomRatingPopupDisplayed, string.Empty);
        }

        public void OnScreenHidden()
        {
            _ratingDialogView.StopSparkleParticle();
        }

        public void OnRateClicked()
        {
            _ratingDialogView.HideView();

            _statistics.IncrementNumRatingRequestAccepted();
            _ratingRequest.RequestReview();

            _gameEventSender.SendEvent(EventType.CustomRatingPopupClickOk, string.Empty);
        }

        public void OnDismissClicked()
        {
            _ratingDialogView.HideView();

            _gameEventSender.SendEvent(EventType.CustomRatingPopupClickNoThanks, string.Empty);
        }
    }
}
