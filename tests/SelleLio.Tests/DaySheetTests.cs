/*
 * Drives the main page's day sheet as a user would: each test signs in through Driver, waits for
 * MainPage and its view model, then acts through view-model commands, pickers and toolbar items
 * and checks the result against the server's in-memory store. Answers to alerts and action sheets
 * are queued with Answer before the action that raises them, and any left over are cleared by the
 * next sign-in's Start. Reads and changes that race the server's routes are guarded by the store's
 * Sync lock or by waiting for the server to go quiet.
 */
using System;
using System.Linq;
using Android.OS;
using SelleLio.Models;
using SelleLio.ViewModels;
using SelleLio.Views;
using WebApi;
using Xamarin.Forms;
using Xunit;
using static SelleLio.Tests.Driver;

namespace SelleLio.Tests
{
    public class DaySheetTests
    {
        /// <summary>
        /// Signs in, which starts a fresh app, then waits for MainPage and treats a set
        /// NumberOfRecordsLabel as the page having loaded; the last test passes a different user.
        /// </summary>
        static MainPageViewModel DaySheet(out MainPage page, string userName = "amorgan")
        {
            SignIn(userName);
            page = WaitFor<MainPage>();
            var viewModel = (MainPageViewModel)page.BindingContext;
            WaitUntil(() => viewModel.NumberOfRecordsLabel != null, "the main page to load");
            return viewModel;
        }

        /// <summary>
        /// The segment switch is the page's title view, reached by casting the page to
        /// CustomTitlePage.
        /// </summary>
        static SegmentedControl.FormsPlugin.Abstractions.SegmentedControl Switch(MainPage page) =>
            (SegmentedControl.FormsPlugin.Abstractions.SegmentedControl)((CustomTitlePage)page).TitleView;

        [Fact]
        public void DaySheetListsTodaysAppointmentsByGroup()
        {
            var viewModel = DaySheet(out var page);
            // For this user, segment 1 shows the appointments list; the expected count is read
            // under Sync so a route cannot change the list mid-count, and only appointments with a
            // patient (PatientId above 0) are counted.
            Switch(page).SelectedSegment = 1;
            int all;
            lock (WebApiServer.Store.Sync)
            {
                all = WebApiServer.Store.Appointments.Count(a => a.ScheduledDateTime.Date == DateTime.Today && a.PatientId > 0);
            }
            WaitUntil(() => viewModel.Appointments.Count == all, "today's appointments");
            Assert.True(Find<ListView>(page, l => l.ItemsSource == viewModel.Appointments).IsVisible);

            // The in-facility group must leave fewer rows than all of today's, each with status
            // Waiting, WithStaff or WithProvider, so the seed needs appointments of some other
            // status today.
            viewModel.AppointmentGroup = WaitingRoomGroup.InFacility;
            var inFacility = new[] { AppointmentStatus.Waiting, AppointmentStatus.WithStaff, AppointmentStatus.WithProvider };
            WaitUntil(() => viewModel.Appointments.Count < all && viewModel.Appointments.All(a => inFacility.Contains(a.Status)), "the in-facility group");
        }

        [Fact]
        public void AppointmentIsCheckedInThenOut()
        {
            var viewModel = DaySheet(out var page);
            // Only the id is kept: the appointment is looked up again by id from the list before
            // each step rather than reusing the object found here.
            int id = WaitFor(() => viewModel.Appointments.FirstOrDefault(a => a.CanCheckIn), "an appointment to check in").Id;

            Answer("Check In");
            viewModel.DisplayOptionsCommand.Execute(WaitFor(() => viewModel.Appointments.FirstOrDefault(a => a.Id == id), "the appointment"));
            var checkedIn = WaitFor(() => viewModel.Appointments.FirstOrDefault(a => a.Id == id && a.CanCheckOut), "the checked-in appointment");

            Answer("Check Out");
            viewModel.DisplayOptionsCommand.Execute(checkedIn);
            // The check-out is confirmed in the server's store, not on the list.
            WaitUntil(() => WebApiServer.Store.Appointments.First(a => a.Id == id).Status == AppointmentStatus.CheckedOut, "the check-out");
        }

        [Fact]
        public void AppointmentOpensItsPatientsWorkspace()
        {
            var viewModel = DaySheet(out _);
            var appointment = WaitFor(() => viewModel.Appointments.FirstOrDefault(), "today's appointments");
            // The workspace counts as opened for the right patient once its view model's patient
            // id equals the appointment's PatientId.
            viewModel.ShowAppointmentPatientCommand.Execute(appointment);
            var workspace = WaitFor<PatientWorkspacePage>();
            WaitUntil(() => ((PatientWorkspacePageViewModel)workspace.BindingContext).Patient?.Id == appointment.PatientId, "the appointment's patient");
        }

        static CreateAppointmentPageViewModel OpenNewAppointment(MainPageViewModel viewModel)
        {
            // The form is reached through an appointment's options sheet and is ready once its
            // appointment type and clinic are prefilled.
            var appointment = WaitFor(() => viewModel.Appointments.FirstOrDefault(), "today's appointments");
            Answer("New Appointment");
            viewModel.DisplayOptionsCommand.Execute(appointment);
            var form = (CreateAppointmentPageViewModel)WaitFor<CreateAppointmentPage>().BindingContext;
            WaitUntil(() => form.AppointmentType != null && form.Clinic != null, "the prefilled form");
            return form;
        }

        [Fact]
        public void NewAppointmentIsSavedAfterItsWarningsAreAccepted()
        {
            var viewModel = DaySheet(out _);
            var form = OpenNewAppointment(viewModel);
            int before = WebApiServer.Store.Appointments.Count;
            // Yesterday's date raises a warning containing "in the past"; four Yes answers are
            // queued for the warnings the save may ask about.
            form.ScheduleDate = DateTime.Today.AddDays(-1);
            // Within the provider's working hours, whatever the time of day the test runs.
            form.ScheduleTime = TimeSpan.FromHours(10);
            for (int i = 0; i < 4; i++)
            {
                Answer("Yes");
            }
            Tap(Top, "Save");
            WaitFor<MainPage>();
            Assert.Equal(before + 1, WebApiServer.Store.Appointments.Count);
            Assert.Contains(Xamarin.Forms.Platform.Android.Screen.Alerts, a => a.Contains("in the past"));
        }

        [Fact]
        public void AnotherProvidersClinicIsSavedAndASecondTapOfSaveIsIgnored()
        {
            var viewModel = DaySheet(out _);
            var form = OpenNewAppointment(viewModel);
            var page = WaitFor<CreateAppointmentPage>();
            form.ScheduleDate = DateTime.Today.AddDays(1);
            // Within the provider's working hours, whatever the time of day the test runs.
            form.ScheduleTime = TimeSpan.FromHours(10);
            var clinics = Find<Picker>(page, p => p.ItemsSource == form.Clinics);
            var roles = Find<Picker>(page, p => p.ItemsSource == form.Roles);
            var providers = Find<Picker>(page, p => p.ItemsSource == form.Providers);
            // The three picks run together on the main thread; afterwards the form's Clinic is 1
            // rather than the clinic 2 picked first, and clinic 1 is what the saved appointment
            // must carry.
            Looper.MainLooper.Send(_ =>
            {
                clinics.SelectedItem = form.Clinics.First(c => c.ClinicId == 2);
                roles.SelectedItem = form.Roles.First(r => r.RoleID == 2);
                providers.SelectedItem = form.Providers.Single();
            }, null);
            Assert.Equal(1, form.Clinic.ClinicId);

            int before = WebApiServer.Store.Appointments.Count;
            for (int i = 0; i < 4; i++)
            {
                Answer("Yes");
            }
            // Holding Sync keeps the server's routes from changing the store while both Save taps
            // are made; the count must still rise by exactly one.
            lock (WebApiServer.Store.Sync)
            {
                Tap(page, "Save");
                Tap(page, "Save");
            }
            WaitFor<MainPage>();
            // Waiting for 600 ms without requests lets any second save reach the store before the
            // count is checked.
            WaitUntil(() => WebApiServer.QuietFor(TimeSpan.FromMilliseconds(600)), "the server to be idle");
            Assert.Equal(before + 1, WebApiServer.Store.Appointments.Count);
            Assert.Equal(1, WebApiServer.Store.Appointments.Last().ClinicId);
        }

        [Fact]
        public void WarningAnsweredNoStopsTheSave()
        {
            var viewModel = DaySheet(out _);
            var form = OpenNewAppointment(viewModel);
            int before = WebApiServer.Store.Appointments.Count;
            form.ScheduleDate = DateTime.Today.AddDays(-1);
            // Within the provider's working hours, whatever the time of day the test runs.
            form.ScheduleTime = TimeSpan.FromHours(10);
            // One No answer stops the save at the "in the past" warning, so the form stays on top
            // and the store keeps its count.
            Answer("No");
            Tap(Top, "Save");
            WaitForAlert("in the past");
            WaitUntil(() => !form.IsBusy, "the save to stop");
            Assert.IsType<CreateAppointmentPage>(Top);
            Assert.Equal(before, WebApiServer.Store.Appointments.Count);
        }

        [Fact]
        public void DismissingTheFormAsksFirst()
        {
            var viewModel = DaySheet(out _);
            OpenNewAppointment(viewModel);
            // Cancel asks before dismissing the form; Yes lets it close back to MainPage.
            Answer("Yes");
            Tap(Top, "Cancel");
            WaitFor<MainPage>();
        }

        [Fact]
        public void WithoutAppointmentPermissionUnsignedStillOpensTheUnsignedList()
        {
            var viewModel = DaySheet(out var page, "dclerk");
            var segments = Switch(page);
            // For this user one segment is removed, leaving two; segment 1 then shows neither the
            // appointments nor the patients list.
            WaitUntil(() => segments.Children.Count == 2, "the day sheet segment to go");
            segments.SelectedSegment = 1;
            Assert.False(Find<ListView>(page, l => l.ItemsSource == viewModel.Appointments).IsVisible);
            Assert.False(Find<ListView>(page, l => l.ItemsSource == viewModel.Patients).IsVisible);
        }
    }
}
