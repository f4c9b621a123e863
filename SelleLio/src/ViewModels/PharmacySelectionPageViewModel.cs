/*
 * Backs a modal pharmacy picker: the opener passes a pharmacy collection under PharmacyParamName,
 * InitializeAsync stores it and copies it into MatchingPharmacies, and Search rebuilds that
 * visible list from the search text. Choosing a pharmacy sends it back to the opener under the
 * "pharmacy" key through a modal back navigation, while Close goes back with no parameters. IsBusy
 * guards Close, and every change to it re-queries CloseCommand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SelleLio.Helpers;
using SelleLio.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace SelleLio.ViewModels
{
    public class PharmacySelectionPageViewModel : BaseViewModel
    {
        public const string PharmacyParamName = "Pharmacies";

        private ObservableCollection<ScriptPharmacyModel> _pharmacies = new ObservableCollection<ScriptPharmacyModel>();

        public ObservableCollection<ScriptPharmacyModel> Pharmacies
        {
            get { return _pharmacies; }
            // The notification name is the constant, whose value matches this property's name, so
            // bindings to Pharmacies still update.
            set { SetProperty(ref _pharmacies, value, PharmacyParamName); }
        }

        private ObservableCollection<ScriptPharmacyModel> _matchingPharmacies = new ObservableCollection<ScriptPharmacyModel>();

        public ObservableCollection<ScriptPharmacyModel> MatchingPharmacies
        {
            get { return _matchingPharmacies; }
            set { SetProperty(ref _matchingPharmacies, value); }
        }

        public PharmacySelectionPageViewModel(INavigationService navigationService, IPageDialogService dialogService, IActivityLogger activityLogger) : base(navigationService, dialogService, activityLogger)
        {
            SearchPharmacyCommand = new DelegateCommand<string>(Search, CanSearch);
            SelectPharmacyCommand = new DelegateCommand<ScriptPharmacyModel>(SelectPharmacy, CanSelectPharmacy);
            CloseCommand = new DelegateCommand(Close, CanClose);
        }

        public DelegateCommand<string> SearchPharmacyCommand { get; private set; }

        /// <summary>
        /// Text that is empty after trimming restores the full list. Otherwise a pharmacy matches
        /// when its Name, or its City when one is present, contains the text ignoring case, so
        /// "ville" matches a City of "Springville". The untrimmed text is what gets matched. A new
        /// collection is assigned rather than the old one being edited.
        /// </summary>
        public void Search(string searchString)
        {
            List<ScriptPharmacyModel> matching = new List<ScriptPharmacyModel>();
            if (searchString.Trim().Length == 0)
            {
                matching.AddRange(Pharmacies);
            }
            else
            {
                matching.AddRange(Pharmacies.Where(p => p.Name.ToLower().Contains(searchString.ToLower()) || (!string.IsNullOrEmpty(p.City) && p.City.ToLower().Contains(searchString.ToLower()))));
            }

            MatchingPharmacies = new ObservableCollection<ScriptPharmacyModel>(matching);
        }

        private bool CanSearch(string searchString)
        {
            return true;
        }

        public DelegateCommand<ScriptPharmacyModel> SelectPharmacyCommand { get; private set; }

        public async void SelectPharmacy(ScriptPharmacyModel pharmacyModel)
        {
            NavigationParameters navigationParameters = new NavigationParameters
            {
                {"pharmacy", pharmacyModel }
            };

            // The chosen pharmacy travels back in the parameters, and the page below reads it from
            // the "pharmacy" key.
            await _navigationService.GoBackAsync(navigationParameters, useModalNavigation: true);
        }

        private bool CanSelectPharmacy(ScriptPharmacyModel pharmacyModel)
        {
            return true;
        }

        protected override void OnIsBusyChanged()
        {
            base.OnIsBusyChanged();
            // CanClose reads IsBusy, so each busy change must re-query CloseCommand or the button
            // keeps a stale enabled state.
            CloseCommand.RaiseCanExecuteChanged();
        }

        public DelegateCommand CloseCommand { get; private set; }

        public async void Close()
        {
            IsBusy = true;
            await _navigationService.GoBackAsync(useModalNavigation: true);
            // IsBusy stays true for half a second after navigation completes, so further taps on
            // Close in that window are ignored.
            await System.Threading.Tasks.Task.Delay(500);
            IsBusy = false;
        }

        private bool CanClose()
        {
            return !IsBusy;
        }

        public override async System.Threading.Tasks.Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // The opener must supply this parameter. MatchingPharmacies starts with every
            // pharmacy, so the list is full before any search.
            Pharmacies = parameters.GetValue<ObservableCollection<ScriptPharmacyModel>>(PharmacyParamName);
            MatchingPharmacies.AddRange(Pharmacies);
        }
    }
}
