/*
 * Holds a quick medication entry: free-text comments and its QuickMedType.
 */
namespace SelleLio.Models
{
    public class QuickMedModel
    {
        public string Comments { get; set; }
        public QuickMedType QuickMedType { get; set; }
    }
}
