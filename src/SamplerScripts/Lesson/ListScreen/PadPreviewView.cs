/*
 * Grid of pad images previewing which samples a lesson uses, with square cells sized to fit a 3 by
 * 4 layout inside the component's rectangle. Each time the rectangle changes size, the cell size
 * is computed again. SetPadPreview then sets each pad's sprite from its state and tints every pad
 * by whether the lesson is unlocked.
 */
using System.Collections.Generic;
using SamplerScripts.Common;
using SamplerScripts.Pad;
using SamplerScripts.Sample;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SamplerScripts.Lesson.ListScreen
{
    [RequireComponent(typeof(RectTransform), typeof(GridLayoutGroup))]
    public class PadPreviewView : UIBehaviour
    {
        #region Editor Setup

        [SerializeField] private Sprite _imageEnablePad;
        [SerializeField] private Sprite _imageDisablePad;

        [SerializeField] private Color _colorUnlockedLesson;
        [SerializeField] private Color _colorLockedLesson;

        #endregion

        private const int NbCols = 3;
        private const int NbRows = 4;

        private RectTransform _rectTransform;
        private GridLayoutGroup _gridLayoutGroup;

        /// <summary>
        /// Pad images, in the same order as the entries passed to SetPadPreview.
        /// </summary>
        public List<Image> Pads;

        protected override void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            _gridLayoutGroup = GetComponent<GridLayoutGroup>();
            base.Awake();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            ResizeCells();
        }

        private void ResizeCells()
        {
            // Skips resizing until Awake has cached both components.
            if (_rectTransform == null || _gridLayoutGroup == null)
            {
                return;
            }

            var spacing = _gridLayoutGroup.spacing;
            var rect = _rectTransform.rect;
            // Each cell takes its share of the width or height minus twice the spacing, and the
            // smaller share wins so cells stay square. A 300 by 480 rect with spacing 5 gives
            // 100-10=90 and 120-10=110, so the cells are 90 by 90.
            var widthDecreasedByFixedItemSize = rect.width / NbCols - spacing.x * 2;
            var heightDecreasedByFixedItemSize = rect.height / NbRows - spacing.y * 2;
            var itemSize = System.Math.Min(heightDecreasedByFixedItemSize, widthDecreasedByFixedItemSize);
            _gridLayoutGroup.cellSize = new Vector2(itemSize, itemSize);
        }

        public void SetPadPreview(List<PadPreviewState> padStates, bool isLessonUnlocked)
        {
            // The list must hold exactly one state per pad image.
            if (padStates.Count != Pads.Count)
            {
                throw new System.Exception("Number elements in the list is not the same as UI elements. PadStates : " +
                                           padStates.Count);
            }

            for (var index = 0; index < padStates.Count; index++)
            {
                // Sprites depend only on the pad state; only the tint differs between unlocked and
                // locked lessons.
                if (isLessonUnlocked)
                {
                    Pads[index].sprite = padStates[index] == PadPreviewState.Enable
                        ? _imageEnablePad
                        : _imageDisablePad;
                    Pads[index].color = _colorUnlockedLesson;
                }
                else
                {
                    Pads[index].sprite = padStates[index] == PadPreviewState.Enable
                        ? _imageEnablePad
                        : _imageDisablePad;
                    Pads[index].color = _colorLockedLesson;
                }
            }
        }
    }
}
