using Prism.Events;

namespace SelleLio.Events
{
    /// <summary>
    /// A general script was created.
    /// </summary>
    public class GeneralScriptAddedEvent : PubSubEvent
    {
    }
}
