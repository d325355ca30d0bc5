/*
 * Delivers the weekly featured track asynchronously through a callback.
 */
using System;

namespace Config
{
    public interface WeeklyFeaturedTrackManager
    {
        void RequestWeeklyFeaturedTrack(Action<WeeklyFeaturedTrack> callback);
    }
}
