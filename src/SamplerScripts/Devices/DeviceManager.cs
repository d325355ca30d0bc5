/*
 * Reports the device type, country and platform as strings.
 */
namespace SamplerScripts.Devices {
    public interface DeviceManager {
        string GetDeviceType();

        string GetDeviceCountry();

        string GetDevicePlatform();
    }
}
