/*
 * Base report whose duration and is_tuto fields are serialized to JSON as the report event's
 * value.
 */
using System;

namespace BRAROTIA.GameEvent
{
    [Serializable]
    public class GameReport
    {
        public float duration;
        public bool is_tuto;
    }
}
