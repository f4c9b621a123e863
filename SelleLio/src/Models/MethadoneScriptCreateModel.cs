/*
 * Adds no members; every field comes from OpioidScriptCreateModel.
 */
namespace SelleLio.Models
{
    public class MethadoneScriptCreateModel : OpioidScriptCreateModel
    {
    }
}
