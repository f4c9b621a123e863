using Prism.Events;

namespace SelleLio.Events
{
    /// <summary>
    /// An appointment was created.
    /// </summary>
    public class AppointmentCreatedEvent : PubSubEvent
    {
    }
}
