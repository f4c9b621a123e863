/*
 * Loads quick meds from the script service when the modal page opens. It keeps only the
 * comment-based entries, sorted by their Comments text, and shows a single placeholder row when
 * none remain. Selecting a row sends it back to the opener under the "quickmed" key, and Cancel
 * goes back with nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SelleLio.Helpers;
using SelleLio.Models;
using SelleLio.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace SelleLio.ViewModels
{
    public class QuickMedsPageViewModel : BaseViewModel
    {
        protected readonly IScriptService _scriptService;

        public QuickMedsPageViewModel(INavigationService navigationService, IPageDialogService dialogService, IActivityLogger activityLogger, IScriptService scriptService) : base(navigationService, dialogService, activityLogger)
        {
            _scriptService = scriptService;

            CancelCommand = new DelegateCommand(Cancel, CanCancel);
            SelectQuickMedCommand = new DelegateCommand<QuickMedModel>(SelectQuickMed, CanSelectQuickMed);
        }

        private ObservableCollection<QuickMedModel> _quickMeds = new ObservableCollection<QuickMedModel>();

        public ObservableCollection<QuickMedModel> QuickMeds
        {
            get { return _quickMeds; }
            set { SetProperty(ref _quickMeds, value); }
        }

        public DelegateCommand<QuickMedModel> SelectQuickMedCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            IsBusy = true;
            await LoadQuickMeds();
            IsBusy = false;
        }

        /// <summary>
        /// This shared placeholder row is recognised by reference in CanSelectQuickMed, so it can
        /// never be chosen.
        /// </summary>
        public static readonly QuickMedModel NoQuickMeds = new QuickMedModel { Comments = "No quick meds available.", QuickMedType = QuickMedType.CommentBased };

        private async Task LoadQuickMeds()
        {
            // Entries of any other QuickMedType are dropped before sorting, so a service list made
            // only of those types ends with just the placeholder row.
            List<QuickMedModel> commentBasedQuickMeds = (await _scriptService.GetQuickMeds())
                .Where(o => o.QuickMedType == QuickMedType.CommentBased)
                .OrderBy(o => o.Comments)
                .ToList();

            // The existing collection is cleared and refilled in place rather than replaced.
            QuickMeds.Clear();
            if (commentBasedQuickMeds.Any())
            {
                QuickMeds.AddRange(commentBasedQuickMeds);
            }
            else
            {
                QuickMeds.Add(NoQuickMeds);
            }
        }

        public async void SelectQuickMed(QuickMedModel model)
        {
            IsBusy = true;
            NavigationParameters navigationParameters = new NavigationParameters
            {
                {"quickmed", model }
            };
            await _navigationService.GoBackAsync(navigationParameters, useModalNavigation: true);
            // IsBusy stays set for half a second after the page has gone back.
            await Task.Delay(500);
            IsBusy = false;
        }

        private bool CanSelectQuickMed(QuickMedModel model)
        {
            // Besides the busy check, the placeholder is compared by reference, so only real
            // entries can be sent back.
            return !IsBusy && model != NoQuickMeds;
        }

        public async void Cancel()
        {
            await _navigationService.GoBackAsync(useModalNavigation: true);
        }

        private bool CanCancel()
        {
            return !IsBusy;
        }
    }
}
