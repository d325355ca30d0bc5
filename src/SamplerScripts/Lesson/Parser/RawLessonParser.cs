/*
 * Turns lesson assets into Lesson objects for their sample packs. ParseLessons walks the assets in
 * order and numbers the lessons within each pack. For each lesson it parses the JSON into timed
 * events, maps note strings to the pack's samples and inserts a deck step wherever consecutive
 * events fall on different decks. Lessons then removes duplicate samples within each step.
 */
using System;
using System.Collections.Generic;
using SamplerScripts.Common;
using SamplerScripts.Deck;
using SamplerScripts.Sample;
using UnityEngine;

namespace SamplerScripts.Lesson.Parser
{
    public static class RawLessonParser
    {
        public static List<Lesson> ParseLessons(List<RawLessonData> rawLessonDatas, List<SamplePack> samplePacks)
        {
            // Null or empty input yields an empty list before the sample packs are looked at.
            if (rawLessonDatas == null || rawLessonDatas.Count == 0)
            {
                return new List<Lesson>(0);
            }

            var lessons = new List<Lesson>();
            var samplePackDictionary = GenerateSamplePackDictionary(samplePacks);
            // Counts lessons already built per pack, so titles number from 1 within each pack in
            // the order the assets appear.
            var samplePackIdToCurrentNumberLessons = new Dictionary<string, int>();

            foreach (var samplePackId in samplePackDictionary.Keys)
            {
                samplePackIdToCurrentNumberLessons[samplePackId] = 0;
            }

            for (var i = 0; i < rawLessonDatas.Count; i++)
            {
                var rawLessonData = rawLessonDatas[i];
                // This lookup throws for a lesson whose pack id is not among the given packs.
                var samplePack = samplePackDictionary[rawLessonData.SamplePackId];
                var numberLessonForSamplePack = samplePackIdToCurrentNumberLessons[samplePack.Id];
                samplePackIdToCurrentNumberLessons[samplePack.Id]++;

                var lesson = GetLessonForRawLessonData(rawLessonData,
                    samplePack,
                    numberLessonForSamplePack);
                var lessonWithoutDuplicate = Lessons.RemoveSampleDuplicatedPerLessonStep(lesson);
                lessons.Add(lessonWithoutDuplicate);
            }

            return lessons;
        }

        private static Dictionary<string, SamplePack> GenerateSamplePackDictionary(List<SamplePack> samplePacks)
        {
            var samplePackDictionary = new Dictionary<string, SamplePack>();
            for (var index = 0; index < samplePacks.Count; index++)
            {
                var samplePack = samplePacks[index];
                // Add throws if two packs share an id.
                samplePackDictionary.Add(samplePack.Id, samplePack);
            }

            return samplePackDictionary;
        }

        private static Lesson GetLessonForRawLessonData(RawLessonData rawLessonData, SamplePack samplePack, int index)
        {
            // Throws when the lesson id is missing, before the JSON is read.
            rawLessonData.EnsureDataAreValid();
            var rawLesson = MapRawLessonDataToRawLesson(rawLessonData);

            var rawEvents = rawLesson.GetEvents();
            var lessonSteps = new List<LessonStep>();
            var sampleUsedForLesson = new List<Sample.Sample>();
            // Both values are seeded from the first event, so the JSON must contain at least one
            // event, and the first event never produces a deck switch.
            var lastTimeAdded = rawEvents[0].GetTime();
            var currentDeck = GetDeckForRawEvent(samplePack, rawEvents[0]);

            for (var eventIndex = 0; eventIndex < rawEvents.Count; eventIndex++)
            {
                var rawEvent = rawEvents[eventIndex];
                var rawNotes = rawEvent.GetNotes();
                var samplesForEvent = new List<Sample.Sample>();
                for (var rawNoteIndex = 0; rawNoteIndex < rawNotes.Count; rawNoteIndex++)
                {
                    var rawNote = rawNotes[rawNoteIndex];
                    var sample = SamplePack.ExtractSampleForFilePath(samplePack, rawNote);
                    // A note is kept only when the sample found for it has exactly that file path,
                    // and each kept sample is recorded once in the lesson's list of used samples.
                    if (sample.FilePath.Equals(rawNote))
                    {
                        samplesForEvent.Add(sample);
                        if (!sampleUsedForLesson.Contains(sample))
                            sampleUsedForLesson.Add(sample);
                    }
                }

                var deck = GetDeckForRawEvent(samplePack, rawEvent);
                var isDeckSwitch = deck != currentDeck;
                if (isDeckSwitch)
                {
                    currentDeck = deck;
                    // The switch step sits halfway between the previous event and this one: events
                    // at 2.0 and 3.0 on different decks give a deck step at 2.5, placed ahead of
                    // the 3.0 step.
                    var switchTime = (lastTimeAdded + rawEvent.GetTime()) / 2;
                    lessonSteps.Add(new LessonStepDeck(switchTime, currentDeck));
                }

                lastTimeAdded = rawEvent.GetTime();
                lessonSteps.Add(new LessonStep(rawEvent.GetTime(), samplesForEvent));
            }

            var lessonTitle = "Lesson " + (index + 1);
            return new Lesson(rawLessonData.LessonId, lessonTitle, lessonSteps, sampleUsedForLesson, samplePack.Id);
        }

        /// <summary>
        /// Picks the deck from the first note only. A sample position below NumberSamplesPerDeck
        /// means deck A and anything else means deck B, while an event with no notes counts as deck
        /// A.
        /// </summary>
        private static Deck.Deck GetDeckForRawEvent(SamplePack samplePack, RawEvent rawEvent)
        {
            var notes = rawEvent.GetNotes();
            if (notes.Count == 0)
            {
                return Deck.Deck.DeckA;
            }

            var firstNote = notes[0];
            var sample = SamplePack.ExtractSampleForFilePath(samplePack, firstNote);
            if (sample.Position < DeckManagerImpl.NumberSamplesPerDeck)
            {
                return Deck.Deck.DeckA;
            }

            return Deck.Deck.DeckB;
        }

        public static RawLesson MapRawLessonDataToRawLesson(RawLessonData rawLessonData)
        {
            // Reads the text asset's content as JSON into a RawLesson.
            return JsonUtility.FromJson<RawLesson>(rawLessonData.LessonFile.ToString());
        }
    }
}
