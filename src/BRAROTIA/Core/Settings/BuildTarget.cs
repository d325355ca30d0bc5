namespace BRAROTIA.Core.Settings
{
    /// <summary>
    /// Brarotia is value 0, the default when no target is set.
    /// </summary>
    public enum BuildTarget
    {
        Brarotia,
        Prototype
    }
}
