// Stand-in for Prism's page dialog service (Prism.Services): alerts and action sheets shown on the
// top-most page, sent the way Xamarin.Forms' Page.DisplayAlert / DisplayActionSheet send them.
using System;
using System.Threading.Tasks;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);

        Task DisplayAlertAsync(string title, string message, string cancelButton);

        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons);
    }

    /// <summary>
    /// Sends Page.AlertSignalName / Page.ActionSheetSignalName through MessagingCenter with the top page
    /// (top modal, else MainPage) as sender, as Page.DisplayAlert does once a renderer has enabled the page;
    /// sending directly means no renderer is needed. The platform answers through the arguments' Result.
    /// </summary>
    internal sealed class PageDialogService : IPageDialogService
    {
        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
        {
            var arguments = new AlertArguments(title, message, acceptButton, cancelButton);
            Send(Page.AlertSignalName, arguments, () => arguments.SetResult(false));
            return arguments.Result.Task;
        }

        public Task DisplayAlertAsync(string title, string message, string cancelButton)
        {
            return DisplayAlertAsync(title, message, null, cancelButton);
        }

        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons)
        {
            var arguments = new ActionSheetArguments(title, cancelButton, destroyButton, otherButtons);
            Send(Page.ActionSheetSignalName, arguments, () => arguments.SetResult(cancelButton));
            return arguments.Result.Task;
        }

        /// <summary>
        /// With no page shown (the app is being replaced), the dialog is answered as its cancel button.
        /// </summary>
        private static void Send<TArguments>(string signal, TArguments arguments, Action cancel) where TArguments : class
        {
            var page = PageNavigationService.TopPage();
            if (page == null)
            {
                cancel();
                return;
            }
            MessagingCenter.Send(page, signal, arguments);
        }
    }
}
