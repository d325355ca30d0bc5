/*
 * Serializable record of one analytics event. Its public field names become the JSON keys sent to
 * the server and are also what the binary event file stores, so renaming a field changes both
 * formats.
 */
using System;

namespace BRAROTIA.GameEvent
{
    [Serializable]
    public class EventPayload
    {
        public string installation_id;
        public string event_type;
        public string value;
        public long local_ts_millis;
        public bool online;
        public string vendor_id;
        public string apps_flyer_id;
        public string abtests;
        public string configs;

        /// <summary>
        /// The event value comes last and defaults to empty, so callers without a value can omit
        /// it.
        /// </summary>
        public EventPayload(string installationId, string type, long localTsMillis, bool isOnline, 
                            string vendorId,
                            string appsFlyerId, string ab_tests, string configs, string optional_value = "")
        {
            installation_id = installationId;
            event_type = type;
            value = optional_value;
            local_ts_millis = localTsMillis;
            online = isOnline;
            vendor_id = vendorId;
            apps_flyer_id = appsFlyerId;
            abtests = ab_tests;
            this.configs = configs;
        }
    }
}
