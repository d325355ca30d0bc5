/*
 * Contract for sending a typed game event with an optional string value, which is empty by
 * default.
 */
namespace BRAROTIA.GameEvent
{
    public interface IGameEventSender
    {
        void SendEvent(EventType eventType, string value = "");
    }
}
