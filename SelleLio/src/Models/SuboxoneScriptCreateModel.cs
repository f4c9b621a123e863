/*
 * The suboxone script form's data; every field comes from OpioidScriptCreateModel.
 */
namespace SelleLio.Models
{
    public class SuboxoneScriptCreateModel : OpioidScriptCreateModel
    {
    }
}
