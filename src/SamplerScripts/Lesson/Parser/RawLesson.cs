/*
 * Serializable shapes for lesson JSON read with Unity's JsonUtility: a lesson holds a list of
 * events, and each event has a time and the note strings played at it.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using SamplerScripts.Sample;
using UnityEngine;

namespace SamplerScripts.Lesson.Parser
{
    [Serializable]
    public class RawLesson
    {
        [UsedImplicitly] [SerializeField] private List<RawEvent> events;

        public List<RawEvent> GetEvents()
        {
            // Returns a copy, so callers cannot change the parsed list.
            return new List<RawEvent>(events);
        }
    }

    [Serializable]
    [UsedImplicitly]
    public class RawEvent
    {
        [UsedImplicitly] [SerializeField] private List<string> notes;

        [UsedImplicitly] [SerializeField] private float time;

        public List<string> GetNotes()
        {
            return new List<string>(notes);
        }

        public float GetTime()
        {
            return time;
        }
    }
}
