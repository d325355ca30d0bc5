/*
 * Highlights the dot for the current carousel page, starting with the first one in Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SamplerScripts.IntroCarousel {
    public class IntroCarouselPager : MonoBehaviour {
        public Image[] Dots;
        public Color NotSelectedColor;
        public Color SelectedColor;

        private void Awake() {
            OnPageIndexChanged(0);
        }

        public void OnPageIndexChanged(int newPageIndex) {
            // Clamps out-of-range indexes to the ends: with four dots, 7 selects index 3 and -1
            // selects index 0.
            var pageIndex = Math.Min(Math.Max(0, newPageIndex), Dots.Length - 1);
            foreach (var dot in Dots) {
                dot.color = NotSelectedColor;
            }
            Dots[pageIndex].color = SelectedColor;
        }
    }
}
