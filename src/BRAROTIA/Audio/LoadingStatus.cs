/*
 * Outcomes of loading audio: success, or one of four failure reasons.
 */
namespace BRAROTIA.Audio
{
    public enum LoadingStatus
    {
        Ok,
        NotEnoughSpace,
        AudioFormatNotSupported,
        AlreadyLoading,
        Failed
    }
}
