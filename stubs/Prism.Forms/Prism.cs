// Stand-in for Prism's core interfaces (Prism.Core / Prism.Forms, namespace Prism): the platform
// initializer the Android start implements and the tab-activity interface the tab view models implement.
using Prism.Ioc;

namespace Prism
{
    /// <summary>Registers the platform's own types; called by the application before its RegisterTypes.</summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    /// <summary>Implemented by a tab's view model; IsActive follows the TabbedPage's selected child.</summary>
    public interface IActiveAware
    {
        bool IsActive { get; set; }
    }
}
