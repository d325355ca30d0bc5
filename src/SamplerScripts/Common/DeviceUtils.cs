namespace SamplerScripts.Common
{
    /// <summary>
    /// Device checks for layout choices.
    /// </summary>
    public static class DeviceUtils
    {
        // Ipad is not supported for now.
        public static bool IsIpad()
        {
            return false;
        }
    }
}
