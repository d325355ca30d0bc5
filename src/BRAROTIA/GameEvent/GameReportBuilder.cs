/*
 * Accumulates a report object through setters and sends it, as one event's JSON value, through the
 * injected sender. Subclasses choose the report type and how Reset creates a fresh one, and they
 * may change the event type.
 */
using UnityEngine;

namespace BRAROTIA.GameEvent
{
    public abstract class GameReportBuilder<ReportType> where ReportType : GameReport
    {
        protected readonly IGameEventSender _eventSender;

        public abstract void Reset();

        public GameReportBuilder(IGameEventSender eventSender)
        {
            _eventSender = eventSender;
            // Reset runs from the base constructor before any subclass constructor body, so an
            // override may only create the report and must not rely on state that body sets.
            Reset();
        }

        public virtual EventType GameReportEventType => EventType.GameReport;

        protected ReportType _gameReport { get; set; }

        public void SetDuration(float duration) {
            _gameReport.duration = duration;
        }
        
        public void IncrementDuration(float deltaTime) {
            _gameReport.duration += deltaTime;
        }

        public void SetIsTutorial(bool isTutorial) {
            _gameReport.is_tuto = isTutorial;
        }

        protected virtual string BuildReportValues()
        {
            // Serializes the concrete report object, so fields added by a subclass report are
            // included.
            return JsonUtility.ToJson(_gameReport);
        }

        public void SendReport()
        {
            // The report is not reset after sending; call Reset before building the next one.
            _eventSender.SendEvent(GameReportEventType, BuildReportValues());
        }
        
    }
}
