/*
 * Contract for ad settings: register a test device id and set a URL prefix.
 */
using UnityEngine;


namespace AudienceNetwork
{
    internal interface IAdSettingsBridge
    {
        void addTestDevice(string deviceID);
        void setUrlPrefix(string urlPrefix);
    }
}
