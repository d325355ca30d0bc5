/*
 * Asset listing patch data assets, created from the editor's asset menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SamplerScripts.Patch
{
    [CreateAssetMenu(fileName = "patch-data-list", menuName = "BRAROTIASampler/PatchDataList")]
    public class PatchDataList : ScriptableObject
    {
        public List<PatchData> Patches;
    }
}
