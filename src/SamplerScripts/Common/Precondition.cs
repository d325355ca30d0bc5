/*
 * Throws a plain Exception with a fixed message when the given argument is null.
 */
using System;

namespace SamplerScripts.Common
{
    public static class Precondition
    {
        public static void CheckNotNull(object o)
        {
            if (o == null)
            {
                throw new Exception("Object is null");
            }
        }
    }
}
