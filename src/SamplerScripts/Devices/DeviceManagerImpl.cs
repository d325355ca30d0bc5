/*
 * Holds the device model and country passed in at construction and returns them unchanged.
 */
namespace SamplerScripts.Devices
{
    public class DeviceManagerImpl : DeviceManager
    {
        private readonly string _deviceType;
        private readonly string _deviceCountry;

        public DeviceManagerImpl(string deviceType, string deviceCountry)
        {
            _deviceType = deviceType;
            _deviceCountry = deviceCountry;
        }

        public string GetDeviceType()
        {
            return _deviceType;
        }

        public string GetDeviceCountry()
        {
            return _deviceCountry;
        }

        public string GetDevicePlatform()
        {
            // Ignores the stored values and always returns the fixed platform string "android".
            return "android";
        }
    }
}
