/*
 * Fills the profile tab with a patient's dashboard and photo when it opens with a PatientModel
 * under "model". The dashboard's name, age, sex, record number, clinic and pharmacy are built into
 * three lines of text with b markup. An alert message is kept only when the dashboard marks it
 * active. The photo is fetched next and wrapped as an image source.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services;
using SelleLio.Helpers;
using SelleLio.Models;
using SelleLio.Services;
using Xamarin.Forms;

namespace SelleLio.ViewModels
{
    /// <summary>
    /// Profile tab: the patient's dashboard and photo.
    /// </summary>
    public class PatientProfilePageViewModel : BaseViewModel
    {
        private readonly IPatientService _patientService;
        private PatientDashboardModel _patientDashboard;
        private ImageSource _photo;
        /// <summary>
        /// The three summary lines, filled in by InitializeAsync with bold labels in b markup.
        /// </summary>
        private string _theText1;
        private string _theText2;
        private string _theText3;
        /// <summary>
        /// Null unless the dashboard's alert is active.
        /// </summary>
        private string _alertMessage;

        public PatientDashboardModel PatientDashboard
        {
            get => _patientDashboard;
            set => SetProperty(ref _patientDashboard, value);
        }

        public ImageSource Photo
        {
            get => _photo;
            set => SetProperty(ref _photo, value);
        }

        public string TheText1
        {
            get => _theText1;
            set => SetProperty(ref _theText1, value);
        }

        public string TheText2
        {
            get => _theText2;
            set => SetProperty(ref _theText2, value);
        }

        public string TheText3
        {
            get => _theText3;
            set => SetProperty(ref _theText3, value);
        }

        public string AlertMessage
        {
            get => _alertMessage;
            set => SetProperty(ref _alertMessage, value);
        }

        public PatientProfilePageViewModel(INavigationService navigationService, IPageDialogService dialogService, IActivityLogger activityLogger, IPatientService patientService)
            : base(navigationService, dialogService, activityLogger)
        {
            _patientService = patientService;
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // The base class runs first, before this page's own loading.
            await base.InitializeAsync(parameters);
            var patient = parameters.GetValue<PatientModel>("model");
            if (patient == null)
            {
                // Without a patient, the page loads nothing and shows no error.
                return;
            }
            try
            {
                IsBusy = true;
                var dashboard = await _patientService.GetPatientDashboard(patient);
                var demographics = dashboard.Demographics;
                TheText1 = $"<b>{demographics.FullName}</b>  {demographics.Age} {demographics.Sex}";
                // A missing clinic or pharmacy leaves an empty name, for example "Pharmacy: " with
                // nothing after it.
                TheText2 = $"<b>Record #</b> {dashboard.RecordNumber}  <b>Clinic:</b> {dashboard.Clinic?.Name}";
                TheText3 = $"<b>Pharmacy:</b> {dashboard.Pharmacy?.Name}";
                AlertMessage = dashboard.IsAlertMessageActive ? dashboard.AlertMessage : null;
                // Set after the text lines, so the summary is already in place when the dashboard
                // is published.
                PatientDashboard = dashboard;
                // Fetched after the dashboard, so if the photo fails, the dashboard text stays and
                // an error is shown.
                var photo = await _patientService.GetPatientImage(patient);
                // The factory wraps the same bytes in a new MemoryStream each time it is called.
                Photo = ImageSource.FromStream(() => new MemoryStream(photo));
            }
            catch (Exception ex)
            {
                await _dialogService.DisplayAlertAsync("Error", ex.Message, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
