/*
 * Kinds of QuickMed, numbered implicitly from Standard at 0.
 */
namespace SelleLio.Models
{
    public enum QuickMedType
    {
        Standard,
        Generic,
        Custom,
        CommentBased
    }
}
