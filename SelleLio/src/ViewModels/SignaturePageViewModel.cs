/*
 * Captures a signature and returns it to the previous page. SignatureFromStream and HasSignature
 * are delegates supplied from outside this class, and SaveCommand is enabled by HasSignature. Save
 * reads the bytes and goes back with them under the "signature" key. Subclasses such as
 * SignAndSavePageViewModel override Save.
 */
using System;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using SelleLio.Helpers;
using SelleLio.Services;

namespace SelleLio.ViewModels
{
    public class SignaturePageViewModel : BaseViewModel
    {
        public Func<Task<byte[]>> SignatureFromStream { get; set; }

        public byte[] Signature { get; set; }

        public Func<bool> HasSignature { get; set; }

        public DelegateCommand SaveCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public SignaturePageViewModel(
            INavigationService navigationService,
            IPageDialogService dialogService,
            IActivityLogger activityLogger,
            IScriptService scriptService) 
            : base(navigationService, dialogService, activityLogger)
        {
            SaveCommand = new DelegateCommand(Save, CanSave);
            CancelCommand = new DelegateCommand(Cancel, CanCancel);
        }

        public async override Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // CanSave is asked again once initialization is done, so the Save button reflects
            // HasSignature.
            SaveCommand.RaiseCanExecuteChanged();
        }

        private bool CanCancel() => true;

        private async void Cancel() => await _navigationService.GoBackAsync(null, true, true);

        /// <summary>
        /// HasSignature is invoked directly, so it must be assigned before the command's CanExecute
        /// is queried.
        /// </summary>
        private bool CanSave() => HasSignature();

        public async virtual void Save()
        {
            Signature = await SignatureFromStream();

            var navigationParams = new NavigationParameters { { "signature", Signature } };

            await _navigationService.GoBackAsync(navigationParams, true, true);
        }
    }
}
