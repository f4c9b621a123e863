/*
 * Runs the patient notes tab. It loads the notes list from the note service on the first tab
 * selection or when asked to reload, shows fixed placeholder rows for the loading, empty and
 * failed states, and opens or creates notes. The _isLoaded flag is reset when Patient changes and
 * set only after a successful load, and it decides whether tab selection and navigation trigger a
 * load. IsBusy covers loads and navigation, IsRefreshing covers refresh, and a change to either
 * re-queries every command.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using SelleLio.DependencyServices;
using SelleLio.Helpers;
using SelleLio.Infrastructure.Enums;
using SelleLio.Models;
using SelleLio.Services;

namespace SelleLio.ViewModels
{
    public class PatientNotesPageViewModel : BaseTabViewModel
    {
        public const string ModelParamName = "model";

        /// <summary>
        /// These shared rows are matched by reference. CanShowNote refuses NoNotes and
        /// ErrorLoadingNotes, and LoadingNotes is listed only while IsBusy or IsRefreshing already
        /// disables opening a note.
        /// </summary>
        public static NoteModel LoadingNotes = new NoteModel() { Overview = "Loading the patient's notes", Details = "Please wait..." };
        public static NoteModel NoNotes = new NoteModel { Overview = "The patient has no notes", Details = "You can add a note by tapping the New Note button" };
        public static NoteModel ErrorLoadingNotes = new NoteModel { Overview = "Error loading notes.", Details = "Please try again." };

        private PatientModel _patientModel;

        private ObservableCollection<NoteModel> _notes = new ObservableCollection<NoteModel>();

        private bool _isLoaded;
        /// <summary>
        /// When true, GetNotes is asked for all notes. LoadAll sets it and Refresh clears it, and
        /// it stays set for any loads in between.
        /// </summary>
        private bool _includeAll;

        private bool _isRefreshing;

        private UserModel _user;

        private readonly INoteService _noteService;
        private readonly IDocumentHelper _documentHelper;
        private readonly IUserService _userService;

        public ObservableCollection<NoteModel> Notes => _notes;

        public PatientModel Patient
        {
            get => _patientModel;
            set => SetProperty(ref _patientModel, value, OnPatientChanged);
        }

        private void OnPatientChanged()
        {
            // Changing the patient invalidates the list, so the next tab selection or navigation
            // loads that patient's notes.
            _isLoaded = false;
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value, OnIsRefreshingChanged);
        }

        public UserModel User
        {
            get => _user;
            set => SetProperty(ref _user, value);
        }

        public DelegateCommand<NoteModel> ShowNoteCommand { get; private set; }
        public DelegateCommand AddNoteCommand { get; private set; }
        public DelegateCommand RefreshCommand { get; private set; }
        public DelegateCommand LoadAllNotesCommand { get; private set; }

        public PatientNotesPageViewModel(
            INavigationService navigationService,
            IPageDialogService dialogService,
            IActivityLogger activityLogger,
            INoteService noteService,
            IDocumentHelper documentHelper,
            IUserService userService) : base(navigationService, dialogService, activityLogger)
        {
            _noteService = noteService;
            _documentHelper = documentHelper;
            _userService = userService;
            ShowNoteCommand = new DelegateCommand<NoteModel>(ShowNote, CanShowNote);
            AddNoteCommand = new DelegateCommand(AddNote, CanAddNote);
            RefreshCommand = new DelegateCommand(Refresh, CanRefresh);
            LoadAllNotesCommand = new DelegateCommand(LoadAll, CanLoadAll);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            User = await _userService.GetLoggedInUser();

            var model = parameters.GetValue<PatientModel>(ModelParamName);

            // A null patient value leaves Patient unchanged.
            if (model != null)
            {
                Patient = model;
                // Set explicitly because assigning the same patient again does not run
                // OnPatientChanged.
                _isLoaded = false;
            }
        }

        protected override async void OnTabSelected()
        {
            // Loads lazily on the first selection; later selections reuse the list until something
            // clears _isLoaded.
            if (!_isLoaded && !IsBusy)
            {
                await LoadNotes();
            }
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("reload"))
            {
                _isLoaded = !parameters.GetValue<bool>("reload");
            }

            if (!_isLoaded && !IsBusy)
            {
                await LoadNotes();
            }
        }

        private async Task LoadNotes()
        {
            try
            {
                IsBusy = true;

                await DoLoadNotes();

                // Only a successful load marks the list loaded, so after an error the next tab
                // selection or navigation tries again.
                _isLoaded = true;
            }
            catch (Exception)
            {
                Notes.Clear();

                Notes.Add(ErrorLoadingNotes);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task DoLoadNotes()
        {
            Notes.Clear();

            // LoadingNotes stands in while GetNotes runs; if GetNotes throws, it is left for the
            // caller to replace with ErrorLoadingNotes.
            Notes.Add(LoadingNotes);

            var notes = await _noteService.GetNotes(Patient, _includeAll);

            Notes.Clear();

            if (notes.Any())
            {
                Notes.AddRange(notes);
            }
            else
            {
                Notes.Add(NoNotes);
            }
        }

        private void ShowNote(NoteModel model)
        {
            OpenNote(model);
        }

        private bool CanShowNote(NoteModel model)
        {
            return model != NoNotes && model != ErrorLoadingNotes && !IsBusy && !IsRefreshing;
        }

        private async void AddNote()
        {
            IsBusy = true;

            var model = new NoteModel();

            model.Type = DrataLorObjectName.Note;

            var navigationParams = new NavigationParameters
            {
                { ModelParamName, model },
                { "patient", Patient }
            };

            await _navigationService.NavigateAsync("Navigation/CreateTextNote", navigationParams, true);

            // IsBusy stays true for half a second after navigation, keeping every command disabled
            // for that time.
            await Task.Delay(500);
            IsBusy = false;
        }

        private bool CanAddNote()
        {
            return !IsBusy && !IsRefreshing && Patient != null && Patient.IsActive;
        }

        private async void OpenNote(NoteModel model)
        {
            IsBusy = true;

            var navigationParams = new NavigationParameters
            {
                { ModelParamName, model },
                { "patient", Patient }
            };

            string detailsPageName = null;

            // The key must hold an integer from its third character on; for example, a key of
            // "NT42" gives 42, and that number is the id logged for the view. Any other form makes
            // int.Parse throw.
            var patientEngageId = int.Parse(model.Key.Substring(2));

            await _activityLogger.LogActivity(DrataLorObjectName.Note, DrataLorObjectAction.View, patientEngageId, Patient.Id, "");

            // Note and Survey open the HTML view page; Document is saved and opened locally with
            // no page; any other type is only logged.
            switch (model.Type)
            {
                case DrataLorObjectName.Note:
                case DrataLorObjectName.Survey:
                    detailsPageName = "Navigation/ViewHTMLNote";
                    break;
                case DrataLorObjectName.Document:
                    var documentBytes = await _noteService.GetNoteBytes(Patient, model);
                    // Spaces are removed from the name, so "Lab Result.pdf" becomes
                    // "LabResult.pdf", and the same name is used to save and to open the file.
                    var fileName = model.Name.Replace(" ", "");
                    _documentHelper.SaveData(fileName, documentBytes);
                    _documentHelper.OpenDocument(fileName);
                    break;
            }

            if (detailsPageName != null)
            {
                await _navigationService.NavigateAsync(detailsPageName, navigationParams, true);
            }

            await Task.Delay(500);

            IsBusy = false;
        }

        private async void Refresh()
        {
            // Refresh uses IsRefreshing instead of IsBusy and does not set _isLoaded. It also
            // resets _includeAll, so a refresh after LoadAll returns to the default list.
            try
            {
                IsRefreshing = true;
                _includeAll = false;
                await DoLoadNotes();
            }
            catch (Exception)
            {
                // As in LoadNotes, the list then holds just the error row.
                Notes.Clear();

                Notes.Add(ErrorLoadingNotes);
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        private bool CanRefresh()
        {
            return !IsBusy && !IsRefreshing;
        }

        private bool CanLoadAll()
        {
            return !IsBusy && !IsRefreshing;
        }

        private async void LoadAll()
        {
            _includeAll = true;
            // Goes through LoadNotes, so a successful full load also marks the list loaded.
            await LoadNotes();
        }

        protected override void OnIsBusyChanged()
        {
            base.OnIsBusyChanged();
            UpdateCommands();
        }

        private void OnIsRefreshingChanged()
        {
            UpdateCommands();
        }

        /// <summary>
        /// Each command's CanExecute reads IsBusy and IsRefreshing, so every change to either one
        /// re-queries all four commands.
        /// </summary>
        private void UpdateCommands()
        {
            ShowNoteCommand.RaiseCanExecuteChanged();
            AddNoteCommand.RaiseCanExecuteChanged();
            LoadAllNotesCommand.RaiseCanExecuteChanged();
            RefreshCommand.RaiseCanExecuteChanged();
        }
    }
}
