/*
 * Delegate signature for handlers that receive the sender and an InsertTextArgs.
 */
namespace SelleLio.Custom
{
    public delegate void InsertingTextEventHandler(object sender, InsertTextArgs e);
}
