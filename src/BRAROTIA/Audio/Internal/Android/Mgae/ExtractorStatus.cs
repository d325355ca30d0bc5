/*
 * Three job states: still running, failed, or completed successfully.
 */
namespace BRAROTIA.Audio.Internal.Android.Mgae
{
    public enum ExtractorStatus
    {
        InProgress,
        Error,
        Success
    }
}
