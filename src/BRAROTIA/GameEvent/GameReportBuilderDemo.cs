using UnityEngine;

namespace BRAROTIA.GameEvent
{
    public class GameReportBuilderDemo : GameReportBuilder<GameReportDemo>
    {
        public GameReportBuilderDemo(IGameEventSender eventSender) : base(eventSender)
        {
        }

        // There is no need to override this method, it's just a demo of how it can be overridden
        public override EventType GameReportEventType => EventType.GameReport;

        public void SetDemoValue(string value) {
            _gameReport.demoValue = value;
        }
        
        /// <summary>
        /// Called from the base constructor, so it must not depend on fields set in this class's
        /// constructor.
        /// </summary>
        public override void Reset()
        {
            _gameReport = new GameReportDemo
            {
                duration = 0,
                is_tuto = false,
                demoValue = string.Empty
            };
        }
    }
}
