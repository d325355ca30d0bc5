/*
 * Decides whether the rating prompt should be shown. CommonStrategy first rejects the prompt in
 * three cases: one was already shown this session, one was accepted for this app version, or the
 * per-version display cap has been reached. The stored config's HasWonSubscriptionValue flag then
 * picks FreeStrategy or NotFreeStrategy, each a usage threshold over the Statistics counters.
 */
using Config;

namespace Rating
{
    public static class RatingRules
    {
        public const int MaxRatingRequestDisplayPerVersion = 3;
        public const int MinNbSessionsForNotFreeApp = 2;
        public const int MinNbGameForSubscribed = 1;
        public const int MinNbSamplePackLoadedForSubscribed = 15;
        public const int MinNbGameForNotSubscribed = 10;
        public const int MinNbSamplePackLoadedForNotSubscribed = 15;
        public const int MinNbGameForFreeVersion = 1;
        public const int MinNbSamplePackLoadedForFreeVersion = 4;

        /// <summary>
        /// isSubscribed only matters on the not-free path. Example: with HasWonSubscriptionValue
        /// set, one game played is enough, whatever the subscription state or launch count.
        /// </summary>
        public static bool ShouldDisplayRatingRequest(Statistics statistics, ConfigStorageContainer.ConfigStorage configStorage, bool isSubscribed)
        {
            if (!CommonStrategy(statistics))
            {
                return false;
            }

            return configStorage.GetConfig().HasWonSubscriptionValue ?
                FreeStrategy(statistics) : NotFreeStrategy(statistics, isSubscribed);
        }

        private static bool CommonStrategy(Statistics statistics)
        {
            if (statistics.GetDidDisplayRatingRequestThisSession())
            {
                return false;
            }

            if (statistics.GetNumRatingRequestAcceptedForCurrentAppVersion() > 0)
            {
                return false;
            }

            // With a limit of 3, prompts stop once the stored count reaches 3.
            if (statistics.GetNumRatingRequestDisplayForCurrentAppVersion() >= MaxRatingRequestDisplayPerVersion)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Both branches also need at least 2 launches. Example: a subscriber on a 2nd launch with
        /// 1 game qualifies; a non-subscriber with 9 games and 14 packs does not.
        /// </summary>
        private static bool NotFreeStrategy(Statistics statistics, bool isSubscribed)
        {
            return ((isSubscribed
                && (statistics.GetTotalNumberOfGames() >= MinNbGameForSubscribed
                   || statistics.GetNbSamplePackLoaded() >= MinNbSamplePackLoadedForSubscribed))
                || (!isSubscribed
                && (statistics.GetTotalNumberOfGames() >= MinNbGameForNotSubscribed
                   || statistics.GetNbSamplePackLoaded() >= MinNbSamplePackLoadedForNotSubscribed)))
                && !(statistics.GetNumberAppLaunches() < MinNbSessionsForNotFreeApp);
        }

        /// <summary>
        /// Has no launch minimum; the negated comparison means at least 4 packs loaded.
        /// </summary>
        private static bool FreeStrategy(Statistics statistics)
        {
            return statistics.GetTotalNumberOfGames() >= MinNbGameForFreeVersion || !(statistics.GetNbSamplePackLoaded() < MinNbSamplePackLoadedForFreeVersion);
        }
    }
}
