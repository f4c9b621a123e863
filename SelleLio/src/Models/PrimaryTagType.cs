/*
 * Tag value kinds are numbered from 1, leaving 0 without a named member.
 */
namespace SelleLio.Models
{
    public enum PrimaryTagType
    {
        Bool = 1,      
        Date = 2
    }
}
