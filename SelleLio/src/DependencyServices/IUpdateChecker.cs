/*
 * Asynchronously reports whether an update is available, and can send the user to the store.
 */
using System.Threading.Tasks;

namespace SelleLio.DependencyServices
{
    public interface IUpdateChecker
    {
        Task<bool> IsUpdateAvailable();
        Task GoToStore();
    }
}
