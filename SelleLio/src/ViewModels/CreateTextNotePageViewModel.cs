/*
 * Page model for writing a free-text note about a patient, built on NotePageViewModel. A stored
 * draft is identified by a key made from the logged-in provider's Id and the patient's Id. On
 * initialization, an existing draft under that key can be restored or discarded. Returning from
 * the quick-text page inserts the chosen text through the InsertQuickText delegate, which is set
 * from outside this class. Saving creates the note through the note service, removes the stored
 * draft and goes back with a reload request.
 */
using System;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using SelleLio.Helpers;
using SelleLio.Models;
using SelleLio.Services;
using Xamarin.Forms;

namespace SelleLio.ViewModels
{
    public class CreateTextNotePageViewModel : NotePageViewModel, IPersistentViewModel
    {
        public const string QuickTextParamName = "quickText";

        private bool _isEditable;

	    public bool IsEditable
	    {
	        get { return _isEditable; }
	        set { SetProperty(ref _isEditable, value); }
	    }

	    /// <summary>
	    /// Example: provider Id 3 and patient Id 12 give "TextNote:Provider:3:Patient:12". Both
	    /// _userModel and Patient must be non-null when this is read.
	    /// </summary>
	    public string PersistenceKey => $"TextNote:Provider:{_userModel.Id}:Patient:{Patient.Id}";

	    /// <summary>
	    /// Any content other than the empty string counts as dirty, including whitespace only.
	    /// </summary>
	    public bool IsDirty => NoteContent != string.Empty;

        /// <summary>
        /// The raw note text is the value stored under PersistenceKey. InitializeAsync reads it
        /// back as a string from the application properties.
        /// </summary>
        public string State => NoteContent;

        public Func<string, bool> InsertQuickText { get; set; }

        public DelegateCommand SaveCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        public DelegateCommand GoQuickTextCommand { get; private set; }

        public CreateTextNotePageViewModel(
            INavigationService navigationService, IPageDialogService dialogService, IActivityLogger activityLogger,
            INoteService noteService, IUserService userService
        ) : base(navigationService, dialogService, activityLogger, noteService, userService)
        {
            SaveCommand = new DelegateCommand(Save, CanSave);
            CancelCommand = new DelegateCommand(Cancel, CanCancel);
            GoQuickTextCommand = new DelegateCommand(GoQuickText, CanGoQuickText);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // The base initialization is awaited before PersistenceKey is read below.
            await base.InitializeAsync(parameters);

            // Restore the previous unsaved note, if any, with the user's approval
            var properties = App.Instance.Properties;
            if (properties.ContainsKey(PersistenceKey))
            {
                bool wantsRestore = await _dialogService.DisplayAlertAsync(
                    "DrataLor",
                    "You have an unfinished note for this patient",
                    "Restore",
                    "Discard");
                if (wantsRestore)
                {
                    // Restoring keeps the stored draft in place; only a successful save or an
                    // explicit discard removes it.
                    NoteContent = properties[PersistenceKey] as string;
                }
                else
                {
                    // Discarding removes the draft and saves the properties immediately, so the
                    // prompt does not come back on the next visit.
                    properties.Remove(PersistenceKey);
                    await App.Instance.SavePropertiesAsync();
                }
            }

            // Editing is enabled only after the restore-or-discard choice has been made.
            IsEditable = true;
        }

        public  override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);

		    // Only back navigation carries a quick-text result. The chosen model's plain text goes
		    // to InsertQuickText, and its bool result is ignored.
		    if (parameters.GetNavigationMode() == NavigationMode.Back)
		    {
		        if (parameters.ContainsKey(QuickTextParamName))
		        {
		            string text = parameters.GetValue<QuickTextModel>(QuickTextParamName).PlainText;
		            InsertQuickText(text);
		        }
		    }

		    // Set on every arrival, so the editor is enabled again after returning from the
		    // quick-text page.
		    IsEditable = true;
		}

        private async void Save()
        {
			try
			{
                IsBusy = true;

                // The draft is removed only after CreateNote succeeds. A failed save keeps the
                // draft and shows the error message instead.
                await _noteService.CreateNote(Patient, NoteContent);

                // We're about to go back with refresh, so no point keeping this around
                var properties = App.Instance.Properties;
                properties.Remove(PersistenceKey);

                await GoBack(true);

                // IsBusy stays true for 500 ms after going back, which keeps this page's commands
                // disabled during the transition.
                await Task.Delay(500);
            }
            catch (Exception e)
            {
                await _dialogService.DisplayAlertAsync("Note create error", e.Message, "OK");
            }
            finally
			{
                IsBusy = false;
			}
        }

        private bool CanSave()
        {
            // Requires a dirty note as well as not being busy. OnNoteContentChanged re-evaluates
            // this as the text changes.
            return !IsBusy && IsDirty;
        }

        private async void Cancel()
        {
            // Confirming goes back without a reload and does not remove the stored draft.
            var shouldCancel = await _dialogService.DisplayAlertAsync(
                "Dismiss note",
                "Are you sure you want to discard your changes?",
                "Yes",
                "No");

            if (shouldCancel)
            {
                await GoBack(false);
            }
        }

        private bool CanCancel()
        {
            return !IsBusy;
        }

        private async void GoQuickText()
        {
            IsBusy = true;

            // Passes Patient under the base key; the chosen text comes back through OnNavigatedTo
            // on back navigation.
            var parameters = new NavigationParameters
            {
                {PatientModelParamName, Patient}
            };
            await _navigationService.NavigateAsync($"Navigation/QuickText", parameters);
            await Task.Delay(500);
            IsBusy = false;
        }

        private bool CanGoQuickText()
        {
            return !IsBusy;
        }

        protected override void OnIsBusyChanged()
        {
            base.OnIsBusyChanged();

            SaveCommand.RaiseCanExecuteChanged();
            CancelCommand.RaiseCanExecuteChanged();
            GoQuickTextCommand.RaiseCanExecuteChanged();
        }

        protected override void OnNoteContentChanged()
        {
            // Only Save depends on the content, through IsDirty.
            SaveCommand.RaiseCanExecuteChanged();
        }

        protected override string ProcessNoteContent(string noteContent)
        {
            // Returns the text unchanged, so the note is saved exactly as typed.
            return noteContent;
        }
    }
}
