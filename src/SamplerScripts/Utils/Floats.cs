using System;

namespace SamplerScripts.Utils
{
    /// <summary>
    /// Float comparison with a tolerance, for values built by arithmetic or read from data.
    /// </summary>
    public static class Floats
    {
        /// <summary>
        /// True when the two values differ by less than epsilon.
        /// </summary>
        public static bool AreEquals(float a, float b, float epsilon)
        {
            return Math.Abs(a - b) < epsilon;
        }
    }
}
