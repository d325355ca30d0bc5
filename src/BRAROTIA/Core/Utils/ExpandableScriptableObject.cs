using UnityEngine;

namespace BRAROTIA.Core.Utils
{
    /// <summary>
    /// Base of the settings assets whose fields are edited in place where they are referenced.
    /// </summary>
    public class ExpandableScriptableObject : ScriptableObject
    {
    }
}
