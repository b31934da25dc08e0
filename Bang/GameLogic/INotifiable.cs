/*
 * Receiver of game notifications, given the event kind, the object that raised it and any extra
 * data.
 */
namespace Bang.GameLogic
{
    public interface INotifiable
    {
        void Notify(Notification notification, object notifiedBy, params object[] data);
    }
}
