/*
 * Two-state pad preview flag with explicit values starting at one, so the default zero names no
 * member.
 */
namespace SamplerScripts.Pad
{
    public enum PadPreviewState
    {
        Enable = 1,
        Disable = 2,
    }
}
