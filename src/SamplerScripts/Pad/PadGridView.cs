/*
 * Lays out a 3-by-4 grid of pad views, gives each pad a sample and reports pad presses. Awake
 * checks that the editor list holds exactly twelve pad views, sizes square cells and subscribes to
 * deck changes. On a deck change, the twelve-sample slice for that deck is taken from the current
 * pack and assigned one sample per pad through SetSamples. A click reaches PadPressed only if the
 * pad has a sample.
 */
using System;
using System.Collections.Generic;
using SamplerScripts.Audio;
using SamplerScripts.Deck;
using SamplerScripts.PadScene;
using SamplerScripts.Sample;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SamplerScripts.Pad
{
    /// <summary>
    /// PadGridView is responsible for:
    ///     - Ensuring the PadViews have the correct size
    ///     - Gathering the list of Samples of the current deck
    ///     - Calling the PadViews to update themselves
    ///     - Notifying anyone interested when a PadView was clicked
    /// </summary>
    [RequireComponent(typeof(RectTransform), typeof(GridLayoutGroup))]
    public class PadGridView : UIBehaviour
    {
        private const int NbCols = 3;
        private const int NbRows = 4;
        /// <summary>
        /// One deck fills every pad, so a deck is NbPad samples.
        /// </summary>
        private const int NbPad = NbCols * NbRows;

        public List<PadView> InternalPadViewControllers;

        public event Action<Sample.Sample> PadPressed;

        private RectTransform _rectTransform;
        private GridLayoutGroup _gridLayoutGroup;

        private DeckManager _deckManager;
        private SampleManager _sampleManager;

        #region Lifecycle
        protected override void Awake()
        {
            // Fetched before ResizeCells is called, because it does nothing while either component
            // is null.
            _rectTransform = GetComponent<RectTransform>();
            _gridLayoutGroup = GetComponent<GridLayoutGroup>();

            base.Awake();

            EnsurePadViewControllerCount(InternalPadViewControllers);

            ResizeCells();

            _sampleManager = PadSceneGraph.GetSampleManager();
            _deckManager = PadSceneGraph.GetDeckManager();
            _deckManager.DeckChanged += DeckChanged;
        }
        #endregion
        /// <summary>
        /// Accepts 12 or 24 samples and assigns only the first 12, one per pad in list order; any
        /// other count throws.
        /// </summary>
        public void SetSamples(List<Sample.Sample> samplesDeck)
        {
            EnsureSampleCount(samplesDeck);
            
            for (var i = 0; i < InternalPadViewControllers.Count; i++)
            {
                var sample = samplesDeck[i];
                InternalPadViewControllers[i].SetModel(sample);
            }
        }
        
        /// <summary>
        /// A pad without a sample is ignored; otherwise subscribers receive that pad's sample.
        /// </summary>
        public void OnPadClicked(PadView padView)
        {
            var sample = padView.GetModel();
            if (sample == null)
            {
                return;
            }
            
            if (PadPressed != null)
            {
                PadPressed(sample);
            }
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            
            ResizeCells();
        }

        /// <summary>
        /// Keeps cells square by using the smaller of the per-column width and the per-row height,
        /// each reduced by twice the spacing. A 600x800 rect with spacing 10 gives min(200-20,
        /// 200-20) = 180.
        /// </summary>
        private void ResizeCells()
        {
            if (_rectTransform == null || _gridLayoutGroup == null)
            {
                return;
            }
            
            var spacing = _gridLayoutGroup.spacing;
            var rect = _rectTransform.rect;
            
            var resizedWidthCell = rect.width / NbCols - 2 * spacing.x;
            var resizedHeightCell = rect.height / NbRows - 2 * spacing.y;
            var minSize = Mathf.Min(resizedHeightCell, resizedWidthCell);
            
            _gridLayoutGroup.cellSize = new Vector2(minSize, minSize);
        }

        /// <summary>
        /// The deck's integer value selects a page: value n takes samples n*12 to n*12+11. Packs
        /// with 12 or fewer samples are left unchanged.
        /// </summary>
        private void DeckChanged(Deck.Deck deck)
        {
            var samplePack = _sampleManager.GetSamplePack(_sampleManager.GetCurrentSamplePackId());

            if (samplePack.Samples.Count > NbPad)
            {
                var samples = samplePack.Samples.GetRange(NbPad * (int) deck, NbPad);
                SetSamples(samples);
            }
        }
        
        private static void EnsureSampleCount(List<Sample.Sample> samplesDeck)
        {
            // 24, the size of two full decks, is accepted as well as 12.
            if (samplesDeck.Count != NbPad && samplesDeck.Count != 24)
            {
                throw new ArgumentException("Expected " + NbPad + " samples. Got: " + samplesDeck.Count);
            }
        }

        private static void EnsurePadViewControllerCount(List<PadView> padViewControllers)
        {
            if (padViewControllers.Count != NbPad)
            {
                throw new ArgumentException("Expected " + NbPad + " PadViewController. Got: " + padViewControllers.Count);
            }
        }
    }
}
