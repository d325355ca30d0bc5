/*
 * On an iPad, sets the sibling CanvasScaler's reference resolution to 1536 by 2048.
 * DeviceUtils.IsIpad returns false, so Awake removes this component instead.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SamplerScripts.Common
{
    [RequireComponent(typeof(CanvasScaler))]
    public class IpadScreenAdapter : MonoBehaviour
    {
        private static readonly Vector2 IpadReferenceResolution = new Vector2(1536, 2048);

        private void Awake()
        {
            if (!DeviceUtils.IsIpad())
            {
                Destroy(this);
                return;
            }

            CanvasScaler canvasScaler = GetComponent<CanvasScaler>();
            canvasScaler.referenceResolution = IpadReferenceResolution;
        }
    }
}
