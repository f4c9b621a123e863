using Prism.Events;

namespace SelleLio.Events
{
    /// <summary>
    /// A script was remote-printed.
    /// </summary>
    public class ScriptPrintedEvent : PubSubEvent
    {
    }
}
