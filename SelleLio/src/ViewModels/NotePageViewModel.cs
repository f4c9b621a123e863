/*
 * Serves as the base for note pages. It receives the patient and the note through navigation
 * parameters, reads an existing note's content from the note service, and lets a subclass turn the
 * raw text into what NoteContent holds through ProcessNoteContent. Subclasses can react to edits
 * through OnNoteContentChanged and leave the page with GoBack, whose reload flag tells the
 * previous page whether to reload.
 */
using System;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using SelleLio.Helpers;
using SelleLio.Models;
using SelleLio.Services;

namespace SelleLio.ViewModels
{
    public abstract class NotePageViewModel : BaseViewModel
    {
        public const string ModelParamName = "model";
        public const string PatientModelParamName = "patient";

        private string _noteContent = string.Empty;

        private PatientModel _patient;
        private NoteModel _noteModel;

        protected UserModel _userModel;

        protected readonly INoteService _noteService;
        protected readonly IUserService _userService;

        protected abstract string ProcessNoteContent(string noteContent);

        public PatientModel Patient
        {
            get => _patient;
            set => SetProperty(ref _patient, value);
        }

        public NoteModel NoteModel
        {
            get => _noteModel;
            set => SetProperty(ref _noteModel, value);
        }

        public string NoteContent
        {
            get => _noteContent;
            // SetProperty calls OnNoteContentChanged only when the new value differs from the
            // current one.
            set => SetProperty(ref _noteContent, value, OnNoteContentChanged);
        }

        public DelegateCommand CloseCommand { get; private set; }

        public NotePageViewModel(
            INavigationService navigationService,
            IPageDialogService dialogService,
            IActivityLogger activityLogger,
            INoteService noteService,
            IUserService userService) : base (navigationService, dialogService, activityLogger)
        {
            _noteService = noteService;
            _userService = userService;

            CloseCommand = new DelegateCommand(Close, CanClose);
        }

        protected virtual void OnNoteContentChanged()
        {
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // The logged-in user is fetched only when a patient parameter is present.
            if (parameters.ContainsKey(PatientModelParamName))
            { 
                _userModel = await _userService.GetLoggedInUser();
                Patient = parameters.GetValue<PatientModel>(PatientModelParamName);
            }

            if (parameters.ContainsKey(ModelParamName))
            {
                NoteModel = parameters.GetValue<NoteModel>(ModelParamName);

                // A new note has no stored content, so only an existing note is read;
                // LoadNoteContent also needs Patient, which is set just above.
                if (NoteModel != null && !NoteModel.IsNew)
                {
                    await LoadNoteContent();
                }
            }
        }

        private async Task LoadNoteContent()
        {
            try
            {
                IsBusy = true;
                // If the service call or ProcessNoteContent throws, the alert shows the message
                // and NoteContent keeps its previous value, which is empty on first load.
                NoteContent = ProcessNoteContent(await _noteService.GetNote(Patient, NoteModel));
            }
            catch (Exception ex)
            {
                await _dialogService.DisplayAlertAsync("Unable to read the note content", ex.Message, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void Close()
        {
            // Passing false makes the notes list treat itself as loaded and skip reloading.
            await GoBack(false);
        }

        private bool CanClose()
        {
            // Closing is disallowed while IsBusy is true, for example while content is loading.
            return !IsBusy;
        }

        protected async Task GoBack(bool refresh)
        {
            var parameters = new NavigationParameters
            {
                { "reload", refresh }
            };

            // PatientNotesPageViewModel.OnNavigatedTo reads "reload": true clears its loaded flag
            // and reloads the list, while false marks the list loaded.
            await _navigationService.GoBackAsync(parameters, true);
        }
    }
}
