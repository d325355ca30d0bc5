/*
 * Minimal builder for the base report type. It resets the duration to zero and the tutorial flag
 * to false, and it keeps the default event type.
 */
using UnityEngine;

namespace BRAROTIA.GameEvent
{
    public class GameReportBuilderTest : GameReportBuilder<GameReport>
    {
        public GameReportBuilderTest(IGameEventSender eventSender) : base(eventSender)
        {
        }

        public override void Reset()
        {
            _gameReport = new GameReport
            {
                duration = 0,
                is_tuto = false
            };
        }
    }
}
