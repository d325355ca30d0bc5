using UnityEngine;

namespace BRAROTIA.Core.Settings
{
    /// <summary>
    /// Settings asset shared by the BRAROTIA libraries; the build target selects per-build values.
    /// </summary>
    [CreateAssetMenu(menuName = "BRAROTIA/Core/CoreSettings", fileName = "CoreSettings.asset")]
    public class CoreSettings : ScriptableObject
    {
        public BuildTarget CurrentBuildTarget;
    }
}
