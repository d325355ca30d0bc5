/*
 * Keeps the active deck and a status value in memory and raises an event when either is set. The
 * static helper maps a sample's position to its deck, with twelve positions per deck.
 */
using System;
using SamplerScripts.Sample;

namespace SamplerScripts.Deck
{
    public class DeckManagerImpl : DeckManager
    {
        public const int NumberSamplesPerDeck = 12;

        private Deck _deck = Deck.DeckA;

        /// <summary>
        /// Starts at the enum's default value, since it has no initializer.
        /// </summary>
        private Status _status;

        public event Action<Deck> DeckChanged;
        public event Action<Status> StatusChanged;

        public Deck GetDeck()
        {
            return _deck;
        }

        public void SetDeck(Deck deck)
        {
            // Unlike SetStatus, this raises DeckChanged even when the deck is unchanged.
            _deck = deck;
            DeckChanged?.Invoke(deck);
        }

        public Status GetStatus()
        {
            return _status;
        }

        public void SetStatus(Status status)
        {
            // Setting the status it already has is ignored, so StatusChanged fires only on an
            // actual change.
            if (_status == status)
            {
                return;
            }

            _status = status;
            StatusChanged?.Invoke(_status);
        }

        public static Deck GetSampleDeck(Sample.Sample sample)
        {
            // Positions 0–11 belong to DeckA and 12 or higher to DeckB, so position 12 is in
            // DeckB.
            return sample.Position >= NumberSamplesPerDeck ? Deck.DeckB : Deck.DeckA;
        }
    }
}
