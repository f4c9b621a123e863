/*
 * Fills a modal list of quick texts for a patient and hands the chosen one back to the previous
 * page. InitializeAsync asks the user service for the list only when a patient is passed under
 * PatientModelParamName. DoQuickText then goes back with the selection under QuickTextParamName,
 * and Cancel goes back empty. Both command guards read IsBusy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SelleLio.Helpers;
using SelleLio.Models;
using SelleLio.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace SelleLio.ViewModels
{
    public class QuickTextPageViewModel : BaseViewModel
    {
        /// <summary>
        /// These keys are shared with the pages that open this one and receive from it, so both
        /// sides must use the same strings.
        /// </summary>
        public const string QuickTextParamName = "quickText";
        public const string PatientModelParamName = "patient";

        protected readonly IUserService _userService;

        public QuickTextPageViewModel(INavigationService navigationService, IPageDialogService dialogService, IActivityLogger activityLogger, IUserService userService) : base(navigationService, dialogService, activityLogger)
        {
            _userService = userService;

            CancelCommand = new DelegateCommand(Cancel, CanCancel);
            DoQuickTextCommand = new DelegateCommand<QuickTextModel>(DoQuickText, CanDoQuickText);
        }

        private QuickTextModel _model;

        public QuickTextModel Model
        {
            get { return _model; }
            set { SetProperty(ref _model, value); }
        }

        private ObservableCollection<QuickTextModel> _quickText = new ObservableCollection<QuickTextModel>();

        public ObservableCollection<QuickTextModel> QuickText
        {
            get { return _quickText; }
            set { SetProperty(ref _quickText, value); }
        }

        public DelegateCommand CancelCommand { get; private set; }

        public DelegateCommand<QuickTextModel> DoQuickTextCommand { get; private set; }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            IsBusy = true;
            // Without a patient parameter no request is made, and QuickText keeps its current
            // contents.
            if (parameters.ContainsKey(PatientModelParamName))
            {
                PatientModel patientModel = parameters.GetValue<PatientModel>(PatientModelParamName);
                List<QuickTextModel> quickTextModels =
                    await _userService.GetQuickTexts(patientModel, Model);

                ObservableCollection<QuickTextModel> collection = new ObservableCollection<QuickTextModel>();
                collection.AddRange(quickTextModels);
                // Assigning a new collection raises a single property change instead of one item
                // event per text.
                QuickText = collection;
            }

            IsBusy = false;
        }

        public async void Cancel()
        {
            await _navigationService.GoBackAsync(useModalNavigation: true);
        }

        private bool CanCancel()
        {
            return !IsBusy;
        }

        public async void DoQuickText(QuickTextModel quickTextModel)
        {
            IsBusy = true;
            var navigationParameters = new NavigationParameters()
            {
                { QuickTextParamName, quickTextModel }
            };
            // The receiving page reads the selection from QuickTextParamName.
            await _navigationService.GoBackAsync(navigationParameters, useModalNavigation: true);
            // IsBusy stays set for half a second after the back navigation finishes.
            await Task.Delay(500);
             IsBusy = false;
        }

        private bool CanDoQuickText(QuickTextModel quickTextModel)
        {
            return !IsBusy;
        }
    }
}
