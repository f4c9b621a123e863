using Prism.Events;

namespace SelleLio.Events
{
    /// <summary>
    /// A script was signed, automatically or by hand.
    /// </summary>
    public class ScriptSignedEvent : PubSubEvent
    {
    }
}
