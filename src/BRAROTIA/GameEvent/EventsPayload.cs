/*
 * Wraps the event batch in an object because JsonUtility cannot serialize a top-level array; the
 * request body becomes an object with an events array.
 */
using System;

namespace BRAROTIA.GameEvent
{
    [Serializable]
    public class EventsPayload
    {
        public EventPayload[] events;

        public EventsPayload(EventPayload[] events)
        {
            this.events = events;
        }
    }
}
