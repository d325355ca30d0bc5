/*
 * Moves the RectTransform's top edge 90 units down by setting offsetMax.y to -90 in Start, keeping
 * x unchanged; Awake calls Destroy on this component.
 */
using UnityEngine;

namespace SamplerScripts.Common
{
    public class SafeAreaAdapter : MonoBehaviour
    {
        private void Awake()
        {
            Destroy(this);
        }

        private void Start()
        {
            AdaptForSafeArea(90f);
        }

        private void AdaptForSafeArea(float marginTop)
        {
            RectTransform rectTransform = GetComponent<RectTransform>();
            rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, -marginTop);
        }
    }
}
