/*
 * Carries a patient and an unsigned script together as one message.
 */
namespace SelleLio.Models
{    
    internal class DetailPageViewNavigationMessage
    {
        public PatientModel Patient { get; set; }
        public UnsignedScriptModel Script { get; set; }
        
    }
}
