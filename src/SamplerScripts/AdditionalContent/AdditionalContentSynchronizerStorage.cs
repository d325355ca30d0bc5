/*
 * Persists sync bookkeeping as read/write pairs: the current config version, the UTC time of the
 * last successful sync, and the app version at that sync.
 */
using System;

namespace SamplerScripts.AdditionalContent {
    public interface AdditionalContentSynchronizerStorage {
        string ReadCurrentConfigVersion();

        void WriteCurrentConfigVersion(string version);

        void WriteLastSuccessfulSyncUtcTime(DateTime lastSuccessfulSyncTime);

        DateTime ReadLastSuccessfulSyncUtcTime();

        void WriteLastSuccessfulSyncAppVersion(string appVersion);

        string ReadLastSuccessfulSyncAppVersion();
    }
}
