namespace SelleLio.APIClient
{
    /// <summary>
    /// Stands for "no body": a class, so default(VoidType) is null and no request content is built.
    /// </summary>
    public sealed class VoidType
    {
        private VoidType()
        {
        }
    }
}
