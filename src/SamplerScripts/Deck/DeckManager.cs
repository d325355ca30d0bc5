/*
 * Tracks the current deck, A or B, and an idle or highlighted status, each with a getter, a setter
 * and a change event.
 */
using System;

namespace SamplerScripts.Deck {
    public enum Deck {
        DeckA,
        DeckB
    }

    public interface DeckManager {
        event Action<Deck> DeckChanged;
        event Action<Status> StatusChanged;

        Deck GetDeck();

        void SetDeck(Deck deck);

        Status GetStatus();

        void SetStatus(Status status);
    }

    public enum Status {
        Idle,
        Highlighted
    }
}
