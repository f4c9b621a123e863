/*
 * Exposes a persistence key, a dirty flag and a string state.
 */
namespace SelleLio.ViewModels
{
    public interface IPersistentViewModel
    {
        string PersistenceKey { get; }

        bool IsDirty { get; }

        string State { get; }
    }
}
