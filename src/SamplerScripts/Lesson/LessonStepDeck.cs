/*
 * A lesson step that has no samples and instead carries the deck to switch to at the step's time.
 */
using System.Collections.Generic;
using SamplerScripts.Deck;
using SamplerScripts.Sample;

namespace SamplerScripts.Lesson
{
    public class LessonStepDeck : LessonStep
    {
        private readonly Deck.Deck _deck;

        public LessonStepDeck(float time, Deck.Deck deck) : base(time, new List<Sample.Sample>())
        {
            _deck = deck;
        }

        public Deck.Deck GetDeck()
        {
            return _deck;
        }
    }
}
