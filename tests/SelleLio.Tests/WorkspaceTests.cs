/*
 * Tests the patient workspace: tabs chosen by the user's permissions, the profile dashboard with
 * photo, calls and mail, and the notes list with its refresh, full load and error row. It also
 * covers opening HTML and document notes and saving a text note with quick texts. OpenPatient,
 * ShowPatient and NotesTab navigate from sign-in to a patient's tabs, and SessionTests uses them
 * too. Results are checked against WebApiServer.Store. Launcher.Opened and Context.StartedIntents
 * record what the app tried to open.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.OS;
using SelleLio.Custom;
using SelleLio.Infrastructure.Enums;
using SelleLio.Models;
using SelleLio.ViewModels;
using SelleLio.Views;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using WebApi;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static SelleLio.Tests.Driver;

namespace SelleLio.Tests
{
    public class WorkspaceTests
    {
        /// <summary>
        /// Signs in, searches the patient by name and taps them.
        /// </summary>
        public static PatientWorkspacePage OpenPatient(int patientId, string userName = "amorgan")
        {
            SignIn(userName);
            return ShowPatient(patientId);
        }

        /// <summary>
        /// Searches by the patient's last name from the server store. It then runs
        /// ShowPatientCommand on the matching result instead of tapping a row. Waiting for
        /// NumberOfRecordsLabel first lets the initial load finish before the search starts.
        /// </summary>
        public static PatientWorkspacePage ShowPatient(int patientId)
        {
            var main = WaitFor<MainPage>();
            var viewModel = (MainPageViewModel)main.BindingContext;
            WaitUntil(() => viewModel.NumberOfRecordsLabel != null, "the first patients");
            Type(Find<Entry>(main), WebApiServer.Store.Patient(patientId).LastName);
            Tap(Button(main, "Search"));
            var patient = WaitFor(() => viewModel.Patients.FirstOrDefault(p => p.Id == patientId), "the patient");
            viewModel.ShowPatientCommand.Execute(patient);
            return WaitFor<PatientWorkspacePage>();
        }

        public static PatientNotesPageViewModel NotesTab(PatientWorkspacePage workspace)
        {
            // Single also checks that the workspace has exactly one notes tab. Selecting it and
            // then waiting lets the notes finish loading.
            var tab = workspace.Children.OfType<PatientNotesPage>().Single();
            workspace.CurrentPage = tab;
            var notes = (PatientNotesPageViewModel)tab.BindingContext;
            // The first row may be the LoadingNotes placeholder while the request runs, so a
            // non-empty list alone is not enough.
            WaitUntil(() => !notes.IsBusy && notes.Notes.Count > 0 && notes.Notes[0] != PatientNotesPageViewModel.LoadingNotes, "the notes");
            return notes;
        }

        [Fact]
        public void WorkspaceShowsThePatientsTabsByPermission()
        {
            var workspace = OpenPatient(101);
            WaitUntil(() => workspace.Title == WebApiServer.Store.Patient(101).FullName, "the patient's name as the title");
            Assert.Equal(new[] { "Profile", "Notes", "OAT Scripts", "Gen Scripts" }, workspace.Children.Select(c => c.Title));
            // The bar, selected and unselected tab colours must all differ from one another.
            Assert.Equal(3, new[] { workspace.BarBackgroundColor, workspace.SelectedTabColor, workspace.UnselectedTabColor }.Distinct().Count());

            // The user dclerk lacks the notes permission and gets three tabs with no
            // PatientNotesPage.
            workspace = OpenPatient(101, "dclerk");
            WaitUntil(() => workspace.Children.Count == 3, "the tabs of a user without notes");
            Assert.DoesNotContain(workspace.Children, c => c is PatientNotesPage);
        }

        [Fact]
        public void ProfileShowsTheDashboardAndCallsAndMails()
        {
            var profile = (PatientProfilePage)OpenPatient(101).Children[0];
            var viewModel = (PatientProfilePageViewModel)profile.BindingContext;
            WaitUntil(() => viewModel.Photo != null, "the dashboard and photo");
            Assert.Contains(WebApiServer.Store.Patient(101).LastName, viewModel.TheText1);
            Assert.Equal(WebApiServer.Store.Patient(101).Photo, Bytes(viewModel.Photo));

            // Cleared so that the two launches below land at indexes 0 and 1.
            Launcher.Opened.Clear();
            foreach (var label in new[] { "homePhoneLabel", "emailLabel" })
            {
                ((TapGestureRecognizer)profile.FindByName<Label>(label).GestureRecognizers[0]).Command.Execute(null);
            }
            WaitUntil(() => Launcher.Opened.Count == 2, "the call and the mail");
            // The dialled number is the home phone with its spaces removed.
            Assert.Equal("tel:" + viewModel.PatientDashboard.Demographics.HomePhone.Replace(" ", ""), Launcher.Opened[0]);
            Assert.Equal("mailto:" + viewModel.PatientDashboard.Demographics.EmailAddress, Launcher.Opened[1]);
            Assert.Equal(SKColors.Blue, SampleScheduleColour(profile));

            profile = (PatientProfilePage)OpenPatient(108).Children[0];
            WaitUntil(() => ((PatientProfilePageViewModel)profile.BindingContext).Photo != null, "the dashboard of a patient without a sample schedule");
            // Patient 108 has no sample schedule, so the centre of the canvas stays fully
            // transparent.
            Assert.Equal(0, SampleScheduleColour(profile).Alpha);
        }

        /// <summary>
        /// The colour painted in the middle of the profile's sample schedule canvas.
        /// </summary>
        static SKColor SampleScheduleColour(PatientProfilePage profile)
        {
            // The renderer and its image appear only after the canvas has been laid out and drawn,
            // so the ?. lets the wait keep polling while the renderer is still null.
            var image = WaitFor(() => ((SKCanvasViewRenderer)Platform.GetRenderer(Find<SKCanvasView>(profile)))?.Image, "the drawn canvas");
            // Samples the centre pixel. For example, a 200 by 100 image is read at (100, 50).
            return SKBitmap.FromImage(image).GetPixel(image.Width / 2, image.Height / 2);
        }

        [Fact]
        public void PatientWithoutPhotoShowsTheDefaultImage()
        {
            var viewModel = (PatientProfilePageViewModel)OpenPatient(102).Children[0].BindingContext;
            WaitUntil(() => viewModel.Photo != null, "the photo");
            // Patient 102 has no photo, so the profile must show the app's embedded default image
            // byte for byte.
            using var resource = typeof(App).Assembly.GetManifestResourceStream("SelleLio.Services.DefaultImage.PNG");
            var expected = new MemoryStream();
            resource.CopyTo(expected);
            Assert.Equal(expected.ToArray(), Bytes(viewModel.Photo));
        }

        static byte[] Bytes(ImageSource source)
        {
            var copy = new MemoryStream();
            ((StreamImageSource)source).Stream(CancellationToken.None).Result.CopyTo(copy);
            return copy.ToArray();
        }

        [Fact]
        public void NotesListRefreshAndLoadAll()
        {
            var notes = NotesTab(OpenPatient(101));
            int recent = notes.Notes.Count;
            // The first load shows only recent notes, so it must hold fewer than the server has
            // for the patient.
            Assert.True(recent < WebApiServer.Store.Notes.Count(n => n.PatientId == 101));

            notes.RefreshCommand.Execute();
            // A refresh reloads the same recent set, so the count comes back unchanged.
            WaitUntil(() => !notes.IsRefreshing && notes.Notes.Count == recent, "the refreshed notes");

            notes.LoadAllNotesCommand.Execute();
            WaitUntil(() => notes.Notes.Count == WebApiServer.Store.Notes.Count(n => n.PatientId == 101), "every note");

            ServerEndsSessions();
            notes.RefreshCommand.Execute();
            // After a failed refresh, the list holds just the ErrorLoadingNotes row.
            WaitUntil(() => !notes.IsRefreshing && notes.Notes.SingleOrDefault() == PatientNotesPageViewModel.ErrorLoadingNotes, "the error row");
        }

        [Fact]
        public void NoteOpensAsHtmlAndAMissingNoteShowsItsAlert()
        {
            var notes = NotesTab(OpenPatient(101));
            var survey = WaitFor(() => notes.Notes.FirstOrDefault(n => n.Type == DrataLorObjectName.Survey), "a survey");
            notes.ShowNoteCommand.Execute(survey);
            var html = (HTMLNotePageViewModel)WaitFor<HTMLNotePage>().BindingContext;
            WaitUntil(() => html.NoteContent.Contains("<html"), "the survey's HTML");
            html.CloseCommand.Execute();

            WaitFor<PatientWorkspacePage>();
            var note = notes.Notes.First(n => n.Type == DrataLorObjectName.Note);
            // The store's notes are changed under Store.Sync, because the server reads them on its
            // own threads.
            lock (WebApiServer.Store.Sync)
            {
                WebApiServer.Store.Notes.RemoveAll(n => n.Key == note.Key);
            }
            // Waits until the command can run again after the HTML page has closed, so the missing
            // note's request actually goes out.
            WaitUntil(() => notes.ShowNoteCommand.CanExecute(note), "the list to be idle");
            notes.ShowNoteCommand.Execute(note);
            WaitForAlert("Unable to read the note content");
        }

        [Fact]
        public void DocumentNoteIsSavedAndOpenedThroughTheChooser()
        {
            var notes = NotesTab(OpenPatient(101));
            Context.StartedIntents.Clear();
            notes.ShowNoteCommand.Execute(notes.Notes.First(n => n.Type == DrataLorObjectName.Document));
            // A document note is handed to the system as an intent rather than shown in the app.
            // The recorded intent must carry the PDF type.
            WaitUntil(() => Context.StartedIntents.Count == 1, "the chooser");
            Assert.Contains("application/pdf", Context.StartedIntents[0].ToString());
        }

        [Fact]
        public void TextNoteWithQuickTextIsSaved()
        {
            var notes = NotesTab(OpenPatient(101));
            notes.AddNoteCommand.Execute();
            var page = WaitFor<CreateTextNotePage>();
            var note = (CreateTextNotePageViewModel)page.BindingContext;
            WaitUntil(() => note.IsEditable, "the note form");
            // Save stays disabled until the note has text.
            Assert.False(note.SaveCommand.CanExecute());

            var editor = Find<SmartEditor>(page);
            Type(editor, "Seen at the Kingsway drop-in. ");
            // Each quick text is added after the typed text, in the order picked.
            var expected = "Seen at the Kingsway drop-in. " + PickQuickText(page, 0) + PickQuickText(page, 1);
            WaitUntil(() => editor.Text == expected, "the quick texts in the editor");
            // The notes tab must be idle before Save is tapped.
            WaitUntil(() => notes.IsNotBusy, "the notes tab to settle");
            WaitUntil(() => note.SaveCommand.CanExecute(), "Save to be enabled");
            Tap(page, "Save");
            WaitFor<PatientWorkspacePage>();
            // The server must hold the exact combined text, and the note's key must then show up
            // in the tab's list.
            var stored = WaitFor(() => WebApiServer.Store.Notes.FirstOrDefault(n => n.PatientId == 101 && n.Text == expected), "the stored note");
            WaitUntil(() => notes.Notes.Any(n => n.Key == stored.Key), "the new note in the list");

            WaitUntil(() => notes.AddNoteCommand.CanExecute(), "the notes tab to settle");
            notes.AddNoteCommand.Execute();
            page = WaitFor<CreateTextNotePage>();
            note = (CreateTextNotePageViewModel)page.BindingContext;
            WaitUntil(() => note.IsEditable, "the note form");
            Type(Find<SmartEditor>(page), "Missed the visit.");
            WaitUntil(() => note.SaveCommand.CanExecute(), "Save to be enabled");
            // Ending the session after Save is enabled makes the create call fail. The alert names
            // the error, and the form stays open with its text.
            ServerEndsSessions();
            Tap(page, "Save");
            WaitForAlert("Note create error | AuthenticationLost");
            Assert.Same(page, Top);
        }

        /// <summary>
        /// Taps Quick Text, then the row of the Quick Text page; returns the text of that row.
        /// </summary>
        static string PickQuickText(CreateTextNotePage page, int row)
        {
            var button = Button(page, "Quick Text");
            WaitUntil(() => button.IsEnabled, "Quick Text to be enabled");
            Tap(button);
            var quickTextPage = WaitFor<QuickTextPage>();
            var quickText = (QuickTextPageViewModel)quickTextPage.BindingContext;
            // Waits until the row exists, because the quick texts load after the page opens. The
            // plain text is kept as the value the editor should receive.
            var text = WaitFor(() => quickText.QuickText.ElementAtOrDefault(row), "the quick texts").PlainText;
            // The row tap goes through Looper.MainLooper.Send rather than the Driver's Tap helper.
            Looper.MainLooper.Send(_ => Find<ListView>(quickTextPage).NotifyRowTapped(row, null), null);
            // Picking a row returns to the note form, and the helper waits for that before
            // returning.
            WaitFor<CreateTextNotePage>();
            return text;
        }
    }
}
