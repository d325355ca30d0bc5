/*
 * Holds the app's usage and rating statistics, loading both persisted records once when the
 * instance is built and writing the matching file after every increment. Instance creates a single
 * shared object on first access. The this-session flag lives only in memory, so it starts false in
 * each new instance. Per-version rating counters are reset only from IncrementNumAppLaunches, so
 * that method must run at launch for version tracking to work.
 */
using UnityEngine;

namespace Rating
{
    public class StatisticsImpl : Statistics
    {
        private static Statistics _instance;
        private bool _didDisplayRatingRequestThisSession;

        private readonly StatisticPersistence _stats;
        private readonly RatingStatisticPersistence _ratingStats;

        public StatisticsImpl()
        {
            _didDisplayRatingRequestThisSession = false;
            _stats = StatisticPersistence.LoadFromFile();
            _ratingStats = RatingStatisticPersistence.loadFromFile();
        }

        public static Statistics Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new StatisticsImpl();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Example: with stored version "1.0" and running version "1.1", the launch count goes up,
        /// both rating counters are zeroed and saved, then "1.1" is stored. On the very first
        /// launch the version is only recorded, with no reset.
        /// </summary>
        public void IncrementNumAppLaunches()
        {
            _stats.AppLaunches++;
            string currentVersion = Application.version;
            if (_stats.LastLaunchAppVersion == null)
            {
                _stats.LastLaunchAppVersion = currentVersion;
            }
            else if (!currentVersion.Equals(_stats.LastLaunchAppVersion))
            {
                OnNewAppVersionDetected();
                _stats.LastLaunchAppVersion = currentVersion;
            }

            _stats.SaveToFile();
        }

        public int GetNumberAppLaunches()
        {
            return _stats.AppLaunches;
        }

        public void IncrementTotalNumberOfGames()
        {
            _stats.TotalNumberOfGames++;
            _stats.SaveToFile();
        }

        public int GetTotalNumberOfGames()
        {
            return _stats.TotalNumberOfGames;
        }

        public void IncrementNbSamplePackLoaded()
        {
            _stats.NbSamplePackLoaded++;
            _stats.SaveToFile();
        }

        public int GetNbSamplePackLoaded()
        {
            return _stats.NbSamplePackLoaded;
        }

        /// <summary>
        /// Counts displays for the current version; RatingRules stops prompting once this reaches
        /// its cap.
        /// </summary>
        public void IncrementNumRatingRequestDisplay()
        {
            _ratingStats.NumRatingRequestForThisVersion++;
            _ratingStats.saveToFile();
        }

        public int GetNumRatingRequestDisplayForCurrentAppVersion()
        {
            return _ratingStats.NumRatingRequestForThisVersion;
        }

        public bool GetDidDisplayRatingRequestThisSession()
        {
            return _didDisplayRatingRequestThisSession;
        }

        public void SetDidDisplayRatingRequestThisSession(bool didDisplay)
        {
            _didDisplayRatingRequestThisSession = didDisplay;
        }

        public void IncrementNumRatingRequestAccepted()
        {
            _ratingStats.NumRatingAcceptedForThisVersion++;
            _ratingStats.saveToFile();
        }

        public int GetNumRatingRequestAcceptedForCurrentAppVersion()
        {
            return _ratingStats.NumRatingAcceptedForThisVersion;
        }

        /// <summary>
        /// Zeroing the accepted count lifts the CommonStrategy block, so a user who rated an
        /// earlier version can be asked again, up to the display cap.
        /// </summary>
        private void OnNewAppVersionDetected()
        {
            _ratingStats.NumRatingRequestForThisVersion = 0;
            _ratingStats.NumRatingAcceptedForThisVersion = 0;
            _ratingStats.saveToFile();
        }
    }
}
