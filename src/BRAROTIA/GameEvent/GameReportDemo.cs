/*
 * Report that adds one string field, demoValue, serialized alongside the base fields.
 */
using System;

namespace BRAROTIA.GameEvent
{
    [Serializable]
    public class GameReportDemo : GameReport
    {
        public string demoValue;
    }
}
