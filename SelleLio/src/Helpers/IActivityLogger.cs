/*
 * Records an activity as an object kind, an action, the object and patient ids, and optional
 * content text that defaults to empty.
 */
using SelleLio.Infrastructure.Enums;
using System.Threading.Tasks;

namespace SelleLio.Helpers
{
    public interface IActivityLogger
    {
        Task LogActivity(DrataLorObjectName objectName, DrataLorObjectAction objectAction, int objectId, int patientId, string content = "");
    }
}
