namespace Rating
{
    /// <summary>
    /// Usage counters the rating rules read: launches, games, loaded packs and the rating prompts
    /// shown and accepted in the current app version.
    /// </summary>
    public interface Statistics
    {
        void IncrementNumAppLaunches();

        int GetNumberAppLaunches();

        void IncrementTotalNumberOfGames();

        int GetTotalNumberOfGames();

        void IncrementNbSamplePackLoaded();

        int GetNbSamplePackLoaded();

        void IncrementNumRatingRequestDisplay();

        int GetNumRatingRequestDisplayForCurrentAppVersion();

        bool GetDidDisplayRatingRequestThisSession();

        void SetDidDisplayRatingRequestThisSession(bool didDisplay);

        void IncrementNumRatingRequestAccepted();

        int GetNumRatingRequestAcceptedForCurrentAppVersion();
    }
}
