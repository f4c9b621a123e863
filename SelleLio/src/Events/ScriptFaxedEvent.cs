using Prism.Events;

namespace SelleLio.Events
{
    /// <summary>
    /// A script was faxed to its pharmacy.
    /// </summary>
    public class ScriptFaxedEvent : PubSubEvent
    {
    }
}
