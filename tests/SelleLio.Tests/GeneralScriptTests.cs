/*
 * Drives the general scripts tab of a patient workspace through the UI and checks the view models
 * along with the web API server's in-memory store. GenScripts opens the tab and waits for its
 * list, and Open taps a row and waits for the detail view model. NewScript, Save and Confirm must
 * run in that order to create a script, because each one waits for the page the previous one
 * pushed. Stored reads the server record behind a script id, so tests can compare saved values or
 * flip server state to force an error. Those flips are restored in finally blocks so later tests
 * see the seeded data.
 */
using System;
using System.Linq;
using SelleLio.Custom;
using SelleLio.Models;
using SelleLio.ViewModels;
using SelleLio.Views;
using SignaturePad.Forms;
using WebApi;
using Xamarin.Forms;
using Xunit;
using static SelleLio.Tests.Driver;

namespace SelleLio.Tests
{
    public class GeneralScriptTests
    {
        /// <summary>
        /// Selects the workspace's only GeneralScriptsPage (Single throws if there are none or
        /// several) and returns once the list is idle and holds at least one row. userName picks
        /// the signed-in account, which is how the permission test gets a restricted user.
        /// </summary>
        static GeneralScriptsPageViewModel GenScripts(int patientId, out GeneralScriptsPage page, string userName = "amorgan")
        {
            var workspace = WorkspaceTests.OpenPatient(patientId, userName);
            workspace.CurrentPage = page = workspace.Children.OfType<GeneralScriptsPage>().Single();
            var tab = page.ViewModel;
            WaitUntil(() => !tab.IsBusy && tab.Scripts.Any(), "the general scripts");
            return tab;
        }

        static GeneralScriptPageViewModel Open(GeneralScriptsPage page, GeneralScriptsPageViewModel tab, int id)
        {
            // Waiting for the row and then for IsBusy to clear means the index computed for the
            // tap comes from a settled list, not one a reload is about to replace.
            var script = WaitFor(() => tab.Scripts.FirstOrDefault(s => s.Id == id), "script " + id);
            WaitUntil(() => !tab.IsBusy, "the list to settle");
            Find<ListView>(page).NotifyRowTapped(tab.Scripts.IndexOf(script), null);
            // Either detail page may open, depending on the script's kind. Both bind a
            // GeneralScriptPageViewModel, so callers cast to the subtype only when they need it,
            // as the medication-based test does.
            var details = (GeneralScriptPageViewModel)WaitFor(() => Top is CommentBasedScriptPage || Top is MedicationBasedScriptPage ? Top : null, "the script").BindingContext;
            // The view model is returned only after its Script has loaded, so callers can read
            // Script, Signature or the commands right away.
            WaitUntil(() => details.Script != null && !details.IsBusy, "the script to load");
            return details;
        }

        /// <summary>
        /// Returns the creation form once its pharmacy is prefilled. The list view model comes back
        /// through tab so that Confirm can later wait on its reloads.
        /// </summary>
        static CreateGeneralScriptPageViewModel NewScript(int patientId, out GeneralScriptsPageViewModel tab)
        {
            tab = GenScripts(patientId, out var page);
            Tap(Button(page, "New Gen"));
            var form = WaitFor<CreateGeneralScriptPage>().ViewModel;
            WaitUntil(() => form.Pharmacy != null && !form.IsBusy, "the prefilled form");
            return form;
        }

        static ConfirmAutoDetectedMedsPageViewModel Save(string comments)
        {
            // Expects the creation form on top, as NewScript or a return from the confirm page
            // leaves it.
            var form = WaitFor<CreateGeneralScriptPage>();
            // The comments go into the form's editor, found by name. The confirm page detects
            // medications from this text after Save.
            Type(form.FindByName<SmartEditor>("editor"), comments);
            WaitUntil(() => !form.ViewModel.IsBusy, "the form to settle");
            Tap(form, "Save");
            // Returned only after detection finishes, so AutoDetectedMeds and ShowNoMedMessage are
            // final when callers read them.
            var confirm = WaitFor<ConfirmAutoDetectedMedsPage>().ViewModel;
            WaitUntil(() => !confirm.IsBusy, "the detected medications");
            return confirm;
        }

        /// <summary>
        /// Confirms the new script; the list reloads on the way back and again half a second after the created event.
        /// </summary>
        static GeneralScriptModel Confirm(GeneralScriptsPageViewModel tab, string medication)
        {
            // The time is taken before the tap so the wait can demand more than one second after
            // Confirm. With only !tab.IsBusy, the check could pass in the gap between the first
            // reload and the delayed second one.
            var confirmed = DateTime.Now;
            Tap(Top, "Confirm");
            WaitUntil(() => DateTime.Now > confirmed.AddSeconds(1) && !tab.IsBusy, "the reloads");
            // The new script is matched by a medication name in its Overview, because its id is
            // assigned by the server. The cast fails if the matching row is not a
            // GeneralScriptModel.
            return (GeneralScriptModel)WaitFor(() => tab.Scripts.FirstOrDefault(s => s.Overview.Contains(medication)), "the new script");
        }

        /// <summary>
        /// Finds the first T inside a row of the ListView on the top page. index counts the
        /// ListView's templated cells, so 0 is the first row shown.
        /// </summary>
        static T Row<T>(int index) where T : Element =>
            Descendants(((ViewCell)Find<ListView>(Top).TemplatedItems[index]).View).OfType<T>().First();

        /// <summary>
        /// Reads the server-side record for a script id. First throws if the store holds no such
        /// script.
        /// </summary>
        static StoreScript Stored(int id) => WebApiServer.Store.Scripts.First(s => s.Id == id);

        [Fact]
        public void ListShowsCurrentScriptsLoadsAllAndRefreshes()
        {
            // Patient 105's default list holds script 11 but not 13; script 13 appears only after
            // Load all.
            var tab = GenScripts(105, out var page);
            var current = tab.Scripts.First(s => s.Id == 11);
            // The row is located by the model's index in Scripts, relying on the ListView's
            // templated items keeping the same order.
            Assert.Equal(Color.FromHex("#FFFD9E"), ((ViewCell)Find<ListView>(page).TemplatedItems[tab.Scripts.IndexOf(current)]).View.BackgroundColor);
            Assert.DoesNotContain(tab.Scripts, s => s.Id == 13);
            Tap(Button(page, "Load all"));
            WaitFor(() => tab.Scripts.FirstOrDefault(s => s.Id == 13), "the old cancelled script");
            WaitUntil(() => !tab.IsBusy, "the list to settle");
            // Tap with a null text on the list page. The wait that follows expects a refresh to
            // finish and script 13 to drop out, so a refresh returns to the default list.
            Tap(page, null);
            WaitUntil(() => !tab.IsRefreshing && tab.Scripts.Any() && tab.Scripts.All(s => s.Id != 13), "the refreshed list");
        }

        [Fact]
        public void ScriptIsCreatedWithTheConfirmedMedicationAndItsEditedComment()
        {
            // Patient 103 is used for the creation tests. The list view model comes back through
            // tab for Confirm.
            NewScript(103, out var tab);
            var confirm = Save("Gabapentin 300 mg at bedtime");
            // Assert.Single fails if the text yields no detected medication or more than one, so
            // row 0 below is the Gabapentin row.
            var med = Assert.Single(confirm.AutoDetectedMeds);
            Assert.Equal("Gabapentin", med.Name);

            ((IButtonController)Row<ImageButton>(0)).SendClicked();
            // The first row's image button opens the comment editor for that medication. The
            // loaded comment is awaited so that typing happens after it is in place.
            var edit = WaitFor<EditMedicationCommentPage>();
            WaitUntil(() => ((EditMedicationCommentPageViewModel)edit.BindingContext).CurrentMedicationComment != null, "the comment");
            Type(Find<Editor>(edit), "Causes drowsiness");
            Tap(edit, "Save");
            WaitFor<ConfirmAutoDetectedMedsPage>();
            // After Save, the same med object on the confirm page must carry the edited text. The
            // store must also hold a comment for patient 103 and medication 5.
            WaitUntil(() => med.MedicationComment == "Causes drowsiness", "the edited comment");
            Assert.Contains(WebApiServer.Store.MedicationComments, c => c.PatientID == 103 && c.MedicationID == 5);

            // The row's switch is toggled before Confirm. The created script is then expected to
            // be medication-based and to report the patient's medication comment.
            Row<Switch>(0).IsToggled = true;
            var created = Confirm(tab, "Gabapentin");
            Assert.False(created.IsCommentBased);
            Assert.True(created.PatientMedicationCommentExist);
        }

        [Fact]
        public void CommentAndScriptThatFailToSaveShowTheirAlerts()
        {
            // The list view model is discarded, since no script is expected to be created.
            NewScript(103, out _);
            var confirm = Save("Gabapentin 300 mg at bedtime");
            ((IButtonController)Row<ImageButton>(0)).SendClicked();
            var edit = WaitFor<EditMedicationCommentPage>();
            WaitUntil(() => ((EditMedicationCommentPageViewModel)edit.BindingContext).CurrentMedicationComment != null, "the comment");
            Type(Find<Editor>(edit), "Take with food");
            // Sessions end only after the editor is ready, so just the save fails. The edit page
            // must stay on top after the alert.
            ServerEndsSessions();
            Tap(edit, "Save");
            WaitForAlert("Medication comment save error | AuthenticationLost");
            Assert.Same(edit, Top);

            // Cancelling the editor returns to the confirm page. The session is still ended, so
            // Confirm fails too, and the IsBusy wait checks that the confirm page recovers from
            // the failure.
            Tap(edit, "Cancel");
            WaitFor<ConfirmAutoDetectedMedsPage>();
            Tap(Top, "Confirm");
            WaitForAlert("Script creation error | AuthenticationLost");
            WaitUntil(() => !confirm.IsBusy, "the failed save to end");
        }

        [Fact]
        public void QuickMedReplacesTheComments()
        {
            // Quick Meds is tapped on the top page, which is the creation form NewScript left
            // there.
            var form = NewScript(103, out _);
            Tap(Button(Top, "Quick Meds"));
            var quick = WaitFor<QuickMedsPage>();
            // The first quick med is captured before its row is tapped, so its Comments can be
            // compared with the form's after the return. The seeded list holds three quick meds.
            var first = WaitFor(() => quick.ViewModel.QuickMeds.FirstOrDefault(), "the quick meds");
            Assert.Equal(3, quick.ViewModel.QuickMeds.Count);
            Find<ListView>(quick).NotifyRowTapped(0, null);
            WaitFor<CreateGeneralScriptPage>();
            // Equality is required, so the form's comments are replaced by the quick med's
            // comments, not appended to.
            WaitUntil(() => form.Comments == first.Comments, "the quick med's comments");
            Assert.StartsWith("Acetaminophen", form.Comments);
        }

        [Fact]
        public void ChosenPharmacyAndDrawnSignatureAreSaved()
        {
            var form = NewScript(103, out var tab);
            Tap(Button(Top, "Change"));
            var picker = WaitFor<PharmacySelectionPage>();
            // A search typed in capitals still yields exactly one match.
            Type(Find<Entry>(picker), "OAKVILLE");
            var pharmacies = ((PharmacySelectionPageViewModel)picker.BindingContext).MatchingPharmacies;
            Assert.Equal("Oakville Care Pharmacy", Assert.Single(pharmacies).Name);
            Find<ListView>(picker).NotifyRowTapped(0, null);
            // Row 0 is the only match. The form's pharmacy becomes id 3, which is checked again on
            // the stored script.
            WaitUntil(() => form.Pharmacy.Id == 3, "the chosen pharmacy");

            // Before any drawing the form shows the auto-sign text. A saved drawing swaps that
            // text for the signature image.
            Assert.True(form.ShowAutoSignString);
            Tap(Button(Top, "Sign"));
            var pad = Find<SignaturePadView>(WaitFor<SignaturePage>());
            // One three-point stroke gives the pad a signature to save.
            pad.SignaturePadCanvas.AddStroke(new[] { new Point(5, 5), new Point(40, 20), new Point(80, 8) });
            Tap(Top, "Save");
            WaitUntil(() => form.ShowSignature && !form.ShowAutoSignString, "the drawn signature");

            // Save and Confirm then run as in the creation test. The stored script must keep both
            // the chosen pharmacy and the form's exact signature value.
            Save("Lisinopril 10 mg once daily");
            var created = Confirm(tab, "Lisinopril");
            Assert.Equal(3, Stored(created.Id).PharmacyId);
            Assert.Equal(form.Signature, Stored(created.Id).Signature);
        }

        [Fact]
        public void CommentBasedAndMedicationBasedScriptsAreShown()
        {
            var tab = GenScripts(105, out var page);
            // Script 12 opens on the comment-based view model. Opening it writes a View action for
            // object 12 to the server's activity log.
            var script = Open(page, tab, 12);
            Assert.IsType<CommentBasedScriptPageViewModel>(script);
            Assert.NotNull(script.Signature);
            Assert.Contains(WebApiServer.Store.ActivityLog, a => a.ObjectId == 12 && a.Action == "View");
            // Close returns to the list so the next Open can tap script 11.
            Tap(Top, "Close");

            var medications = (MedicationBasedScriptPageViewModel)Open(page, tab, 11);
            // The details text arrives after the script itself, so the test waits until both
            // medications appear in it.
            WaitUntil(() => medications.Details.Contains("Metformin") && medications.Details.Contains("Ibuprofen"), "the medication description");
        }

        [Fact]
        public void ScriptIsFaxedAndRemotePrinted()
        {
            var tab = GenScripts(105, out var page);
            Open(page, tab, 12);
            // Fax and Print share the details page. Print is tapped only once it is enabled again
            // after the fax finishes.
            Tap(Button(Top, "Fax"));
            WaitForAlert("has been faxed to King Street Pharmacy");
            WaitUntil(() => Button(Top, "Print").IsEnabled, "the fax to finish");
            Tap(Button(Top, "Print"));
            WaitForAlert("has been remote printed to");
            // Remote printing leaves a RemotePrint delivery for script 12 in the store.
            Assert.Contains(WebApiServer.Store.Deliveries, d => d.ScriptId == 12 && d.Kind == "RemotePrint");
        }

        [Fact]
        public void NewScriptFromAMedicationBasedOneAsksThenCopiesItsMedications()
        {
            var tab = GenScripts(105, out var page);
            Open(page, tab, 11);
            // Answer is called before the tap, so the reply is ready for the question the tap
            // raises. Here it accepts turning the copy into a comment-based script.
            Answer("Yes");
            Tap(Button(Top, "New From"));
            WaitForAlert("This will create a comment-based script");
            var form = WaitFor<CreateGeneralScriptPage>().ViewModel;
            // The form is prefilled from script 11: its medications end up in Comments and its
            // pharmacy, id 1, is kept. Pharmacy may still be null while the form loads, hence the
            // ?. check.
            WaitUntil(() => form.Comments.Contains("Metformin") && form.Pharmacy?.Id == 1, "the copied script");
        }

        [Fact]
        public void ScriptWithoutMedicationsIsCancelled()
        {
            // Patient 109's script 15 is cancelled with the plain Cancel button. Both the list row
            // and the store must then show it as cancelled.
            var tab = GenScripts(109, out var page);
            Open(page, tab, 15);
            Answer("Yes");
            Tap(Button(Top, "Cancel"));
            WaitFor(() => tab.Scripts.OfType<GeneralScriptModel>().FirstOrDefault(s => s.Id == 15 && s.IsCancelled), "the cancelled script");
            Assert.True(Stored(15).IsCancelled);
        }

        [Fact]
        public void AllMedicationsAreCancelled()
        {
            var tab = GenScripts(107, out var page);
            var details = Open(page, tab, 14);
            // Marking the script cancelled on the server after it opened makes the first Cancel
            // All fail. The finally block restores the flag so the second attempt and later tests
            // start from the seeded state.
            Stored(14).IsCancelled = true;
            try
            {
                Answer("Yes");
                Tap(Button(Top, "Cancel All"));
                WaitForAlert("The script is already cancelled");
                WaitUntil(() => !details.IsBusy, "the failed cancel to end");
                // A failed cancel leaves every loaded medication uncancelled.
                Assert.All(details.Script.Medications, m => Assert.False(m.IsCancelled));
            }
            finally
            {
                Stored(14).IsCancelled = false;
            }
            Answer("Yes");
            Tap(Button(Top, "Cancel All"));
            WaitFor(() => tab.Scripts.OfType<GeneralScriptModel>().FirstOrDefault(s => s.Id == 14 && s.IsCancelled), "the cancelled script");
            // A successful Cancel All cancels each stored medication with cancel type 1.
            Assert.All(Stored(14).Medications, m => Assert.True(m.IsCancelled && m.CancelTypeId == 1));
        }

        [Fact]
        public void NoDetectedMedicationShowsItsMessageAndDismissingAsksFirst()
        {
            NewScript(103, out var tab);
            // The store's script count is taken before saving, so the end of the test can prove
            // nothing was created.
            int before = WebApiServer.Store.Scripts.Count;
            var confirm = Save("Rest and fluids");
            // Text without a medication name detects none, and the confirm page shows its
            // no-medication message.
            Assert.True(confirm.ShowNoMedMessage);
            Tap(Top, "Cancel");
            var form = WaitFor<CreateGeneralScriptPage>();
            WaitUntil(() => !form.ViewModel.IsBusy, "the form to settle");

            // Answering No to the discard question keeps the form on top; answering Yes then pops
            // back to the list.
            Answer("No");
            Tap(form, "Cancel");
            WaitForAlert("discard your changes");
            Assert.Same(form, Top);
            Answer("Yes");
            Tap(form, "Cancel");
            WaitFor<GeneralScriptsPage>();
            Assert.Equal(before, WebApiServer.Store.Scripts.Count);
        }

        [Fact]
        public void CancelIsOfferedOnlyWhereTheScriptAllowsIt()
        {
            var tab = GenScripts(105, out var page);
            // Script 11, in the default list, allows Cancel All. Script 13, reachable only after
            // Load all, does not, and its button is disabled.
            Assert.True(Open(page, tab, 11).CancelAllMedsCommand.CanExecute());
            Tap(Top, "Close");
            WaitUntil(() => !tab.IsBusy, "the list to settle");
            Tap(Button(page, "Load all"));
            Assert.False(Open(page, tab, 13).CancelAllMedsCommand.CanExecute());
            Assert.False(Button(Top, "Cancel All").IsEnabled);
        }

        [Fact]
        public void WithoutThePermissionCancelAndNewAreNotOffered()
        {
            // With the restricted account, New Gen is hidden on the list. On a script, Cancel is
            // disabled and New From is hidden.
            var tab = GenScripts(105, out var page, "dclerk");
            Assert.False(Button(page, "New Gen").IsVisible);
            Open(page, tab, 12);
            Assert.False(Button(Top, "Cancel").IsEnabled);
            Assert.False(Button(Top, "New From").IsVisible);
        }

        [Fact]
        public void ServerErrorShowsItsAlert()
        {
            var tab = GenScripts(106, out var page);
            Open(page, tab, 16);
            // The flag is set after the page opened, so only the fax fails. The finally block puts
            // the flag back, since nothing else in this class resets the server.
            Stored(16).IsCancelled = true;
            try
            {
                Tap(Button(Top, "Fax"));
                WaitForAlert("General script fax error");
            }
            finally
            {
                Stored(16).IsCancelled = false;
            }
        }
    }
}
