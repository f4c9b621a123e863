/*
 * Drives the app through session rules: logging out after inactivity or a long time in the
 * background, keeping an unfinished note across a pause, and matching the theme to the device
 * setting. NewNote opens a blank text note from a patient's Notes tab. The patient and sign-in
 * helpers come from Driver and WorkspaceTests. Pause and Resume on the current MainActivity stand
 * in for the app being sent to the background and brought back.
 */
using System;
using System.Linq;
using System.Threading;
using Plugin.CurrentActivity;
using SelleLio.Droid;
using SelleLio.Helpers;
using SelleLio.ViewModels;
using SelleLio.Views;
using Xamarin.Forms;
using Xunit;
using static SelleLio.Tests.Driver;
using static SelleLio.Tests.WorkspaceTests;

namespace SelleLio.Tests
{
    public class SessionTests
    {
        static MainActivity Activity => (MainActivity)CrossCurrentActivity.Current.Activity;

        /// <summary>
        /// Waits for New Note to be enabled before running the command, then waits for the form to
        /// become editable, so callers can set NoteContent at once.
        /// </summary>
        static CreateTextNotePageViewModel NewNote(PatientNotesPageViewModel notes)
        {
            WaitUntil(() => notes.AddNoteCommand.CanExecute(), "New Note to be enabled");
            notes.AddNoteCommand.Execute();
            var note = (CreateTextNotePageViewModel)WaitFor<CreateTextNotePage>().BindingContext;
            WaitUntil(() => note.IsEditable, "the note form");
            return note;
        }

        [Fact]
        public void InactivityLogsOutUnlessTheUserActsAndTheNoteIsOfferedBack()
        {
            SignIn("amorgan");
            var main = WaitFor<MainPage>();
            Tap(main, null);
            var settings = WaitFor<SettingsPage>();
            ((SettingsPageViewModel)settings.BindingContext).InactivityTime = 1;
            Tap(settings, "Done");
            // The sleeps below are measured from here, so time spent opening the patient does not
            // shift them.
            var timerStarted = DateTime.Now;
            var note = NewNote(NotesTab(ShowPatient(101)));
            note.NoteContent = "Unfinished: dose discussed";

            // The interaction at 30 s restarts the one-minute timer. At 65 s the note must still
            // be on top, because without the restart the logout would have come at 60 s. By 115 s
            // the restarted timer (30 + 60 = 90 s) has run out.
            Thread.Sleep(timerStarted.AddSeconds(30) - DateTime.Now);
            Activity.OnUserInteraction();
            Thread.Sleep(timerStarted.AddSeconds(65) - DateTime.Now);
            Assert.IsType<CreateTextNotePage>(Top);
            Thread.Sleep(timerStarted.AddSeconds(115) - DateTime.Now);
            var login = WaitFor<LoginPage>();
            // The logout must close the modal note page as well as replacing the main page.
            Assert.Empty(Application.Current.MainPage.Navigation.ModalStack);
            Assert.IsType<LoginPage>(Application.Current.MainPage);

            var notes = NotesTab(OpenPatient(101));
            // The answer is set before New Note, and New Note raises the unfinished-note prompt.
            Answer("Restore");
            note = NewNote(notes);
            Assert.Equal("Unfinished: dose discussed", note.NoteContent);
        }

        [Fact]
        public void ResumeLogsOutOnlyAfterALongBackground()
        {
            SignIn("amorgan");
            WaitFor<MainPage>();
            Activity.Pause();
            Activity.Resume();
            Thread.Sleep(500);
            Assert.IsType<MainPage>(Top);

            Activity.Pause();
            // Moves the stored sleep time one minute past the inactivity limit, so this resume
            // counts as a long background.
            App.Instance.Properties["SleepDateTime"] = DateTime.Now.AddMinutes(-Settings.InactivityTime - 1);
            Activity.Resume();
            WaitFor<LoginPage>();
        }

        [Fact]
        public void NoteKeptOnSleepIsGoneOnceDiscarded()
        {
            var notes = NotesTab(OpenPatient(102));
            var note = NewNote(notes);
            note.NoteContent = "Left for later";
            Activity.Pause();
            Activity.Resume();
            Answer("Yes");
            note.CancelCommand.Execute();
            WaitFor<PatientWorkspacePage>();

            // Discarding at the prompt must clear both the form and the note kept under the
            // patient's key in App properties.
            Answer("Discard");
            note = NewNote(notes);
            WaitForAlert("You have an unfinished note for this patient");
            Assert.Equal("", note.NoteContent);
            Assert.DoesNotContain("TextNote:Provider:1:Patient:102", App.Instance.Properties.Keys);
        }

        [Fact]
        public void ThemeFollowsTheDevicesSetting()
        {
            // The finally block puts the light theme back, so later tests do not start in dark
            // mode.
            try
            {
                Forms.RequestedTheme = OSAppTheme.Dark;
                Start();
                var login = WaitFor<LoginPage>();
                // Single also checks that switching themes replaces the merged dictionary rather
                // than adding another.
                Assert.IsType<DarkTheme>(Application.Current.Resources.MergedDictionaries.Single());
                Assert.Equal(Color.FromHex("#161616"), login.BackgroundColor);
                Activity.Pause();
                Forms.RequestedTheme = OSAppTheme.Light;
                Activity.Resume();
                Assert.IsType<LightTheme>(Application.Current.Resources.MergedDictionaries.Single());
                Assert.Equal(Color.FromHex("#efefef"), login.BackgroundColor);
            }
            finally
            {
                Forms.RequestedTheme = OSAppTheme.Light;
            }
        }
    }
}
