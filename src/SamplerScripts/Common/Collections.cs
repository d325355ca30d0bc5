/*
 * Treats a null list and a list with no items alike as empty.
 */
using System.Collections.Generic;

namespace SamplerScripts.Common
{
    public static class Collections
    {
        public static bool IsNullOrEmpty<T>(List<T> list)
        {
            return list == null || list.Count == 0;
        }
    }
}
