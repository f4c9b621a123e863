using Prism.Events;

namespace SelleLio.Events
{
    /// <summary>
    /// An opioid or general script was cancelled.
    /// </summary>
    public class ScriptCancelledEvent : PubSubEvent
    {
    }
}
