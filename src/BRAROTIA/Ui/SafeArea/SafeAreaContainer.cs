/*
 * Keeps this rect inset from the screen's safe area. Whenever its dimensions change, it converts
 * the safe-area margins from screen pixels into the canvas scaler's reference units and applies
 * them as offsets.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BRAROTIA.Ui.SafeArea
{
    [RequireComponent(typeof(RectTransform))]
    public class SafeAreaContainer : UIBehaviour
    {
        [SerializeField]
        private CanvasScaler _canvasScaler;
        
        /// <summary>
        /// Guards against re-entry, since assigning offsets can resize this rect and fire the
        /// dimension-change callback again mid-update.
        /// </summary>
        private bool _isUpdatingMargins;
        
        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            UpdateMargins();
        }

        private void UpdateMargins()
        {
            if (_isUpdatingMargins)
            {
                return;
            }

            _isUpdatingMargins = true;
            
            var rectTransform = GetComponent<RectTransform>();
            
            Rect safeArea = Screen.safeArea;
            float left = safeArea.xMin;
            // Margins are in pixels, with right and top measured from the far screen edges. A
            // 2400-high screen whose safe area ends at 2300 has a top margin of 100.
            float right = Screen.width - safeArea.xMax;
            float bottom = safeArea.yMin;
            float top = Screen.height - safeArea.yMax;

            // Converts pixels to reference units per axis. A reference height of 1920 on a
            // 2400-pixel screen gives 0.8, turning that 100-pixel margin into 80.
            var screenWidthInverseRatio = _canvasScaler.referenceResolution.x / Screen.width;
            var screenHeightInverseRatio = _canvasScaler.referenceResolution.y / Screen.height;
            
            float newLeft = left * screenWidthInverseRatio;
            float newRight = right * screenWidthInverseRatio;
            float newTop = top * screenHeightInverseRatio;
            float newBottom = bottom * screenHeightInverseRatio;
            
            // The max offsets are negated so the right and top margins pull the edges inward,
            // giving an offsetMax.y of -80 in the example.
            var newOffsetMax = new Vector2(-newRight, -newTop);
            // Assigned only when the value differs, so an unchanged margin causes no reassignment.
            if (rectTransform.offsetMax != newOffsetMax)
            {
                rectTransform.offsetMax = newOffsetMax;
            }
            var newOffsetMin = new Vector2(newLeft, newBottom);
            if (rectTransform.offsetMin != newOffsetMin)
            {
                rectTransform.offsetMin = newOffsetMin;
            }
            
            _isUpdatingMargins = false;
        }
    }
}
