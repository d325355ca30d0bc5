/*
 * Drives the button that switches between deck A and deck B. On Start it reads the current deck,
 * deck status and sample pack from the scene managers and syncs the label, interactability and
 * highlight. It then subscribes so that later changes resync through the same methods, and
 * OnDestroy unsubscribes. A click only flips the deck on the deck manager; the label updates
 * through the DeckChanged callback.
 */
using JetBrains.Annotations;
using SamplerScripts.Audio;
using SamplerScripts.Deck;
using SamplerScripts.PadScene;
using SamplerScripts.Sample;
using UnityEngine;
using UnityEngine.UI;

namespace SamplerScripts.Pad
{
    public class DeckButtonBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Animator parameter id, hashed once so the string is not looked up on each call.
        /// </summary>
        private static readonly int HighlightHash = Animator.StringToHash("Highlighted");

        [SerializeField] private Button _deckButton;
        [SerializeField] private Text _deckText;
        [SerializeField] private Image _highlightedImage;
        [SerializeField] private Animator _animator;

        private SampleManager _sampleManager;
        private DeckManager _deckManager;

        #region Lifecycle
        private void Start()
        {
            _deckManager = PadSceneGraph.GetDeckManager();
            _sampleManager = PadSceneGraph.GetSampleManager();

            // Each piece of state is synced once before subscribing, so the UI is correct even if
            // no change event ever fires.
            var currentDeck = _deckManager.GetDeck();
            SyncUiForDeck(currentDeck);
            _deckManager.DeckChanged += DeckManagerOnDeckChanged;

            var currentStatus = _deckManager.GetStatus();
            SyncUiForDeckStatus(currentStatus);
            _deckManager.StatusChanged += DeckManagerOnStatusChanged;

            var currentSamplePackId = _sampleManager.GetCurrentSamplePackId();
            SyncUiForSamplePack(currentSamplePackId);
            _sampleManager.CurrentSamplePackIdChangedEvent += SampleManagerOnCurrentSamplePackIdChangedEvent;
        }

        private void OnDestroy()
        {
            _deckManager.DeckChanged -= DeckManagerOnDeckChanged;
            _deckManager.StatusChanged -= DeckManagerOnStatusChanged;
            _sampleManager.CurrentSamplePackIdChangedEvent -= SampleManagerOnCurrentSamplePackIdChangedEvent;
        }
        #endregion

        // UI events
        [UsedImplicitly]
        public void OnDeckButtonClicked()
        {
            // Toggles between the two decks; any value other than DeckA switches to DeckA.
            _deckManager.SetDeck(_deckManager.GetDeck() == Deck.Deck.DeckA ? Deck.Deck.DeckB : Deck.Deck.DeckA);
        }
        
        // UI sync
        private void DeckManagerOnDeckChanged(Deck.Deck newDeck)
        {
            SyncUiForDeck(newDeck);
        }

        private void SampleManagerOnCurrentSamplePackIdChangedEvent(string newsamplepackid)
        {
            SyncUiForSamplePack(newsamplepackid);
        }

        private void SyncUiForDeck(Deck.Deck currentDeck)
        {
            // Any deck other than DeckA shows "B".
            _deckText.text = currentDeck == Deck.Deck.DeckA ? "A" : "B";
        }

        private void SyncUiForSamplePack(string currentSamplePackId)
        {
            var samplePack = _sampleManager.GetSamplePack(currentSamplePackId);

            // The button is enabled only when the pack has more samples than one deck holds; a
            // pack of exactly NumberSamplesPerDeck leaves it disabled.
            _deckButton.interactable = samplePack.Samples.Count > DeckManagerImpl.NumberSamplesPerDeck;
        }

        private void DeckManagerOnStatusChanged(Deck.Status newStatus)
        {
            SyncUiForDeckStatus(newStatus);
        }

        private void SyncUiForDeckStatus(Deck.Status currentStatus)
        {
            // Any status other than Idle counts as highlighted.
            if (currentStatus == Deck.Status.Idle)
            {
                // Idle turns the highlight image and the animator flag off; any other status turns
                // both on.
                _highlightedImage.enabled = false;
                _animator.SetBool(HighlightHash, false);
            }
            else
            {
                _highlightedImage.enabled = true;
                _animator.SetBool(HighlightHash, true);
            }
        }
    }
}
