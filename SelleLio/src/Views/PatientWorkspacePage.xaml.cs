/*
 * Sets up a tabbed patient workspace whose tab bar colors follow the app's dynamic resources. Once
 * a PatientWorkspacePageViewModel becomes the binding context, the view model gets a callback that
 * removes the notes and script tabs the user is not permitted to view. The callback only does
 * anything when the view model invokes it.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelleLio.ViewModels;

namespace SelleLio.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class PatientWorkspacePage : TabbedPage
	{
		public PatientWorkspacePage ()
		{
			InitializeComponent ();
            SetTabStyle();
        }

        public void SetTabStyle() {
            // Dynamic resources keep these colors linked to the named resource keys, so changing a
            // key's value at runtime recolors the tabs.
            ThisPage.SetDynamicResource(TabbedPage.BarBackgroundColorProperty, "BlueColor");
            ThisPage.SetDynamicResource(TabbedPage.BarTextColorProperty, "BackgroundColor");
            ThisPage.SetDynamicResource(TabbedPage.BackgroundColorProperty, "BackgroundColor");

            if (Device.RuntimePlatform == Device.iOS) {
                ThisPage.SetDynamicResource(TabbedPage.SelectedTabColorProperty, "BackgroundColor");
                ThisPage.SetDynamicResource(TabbedPage.UnselectedTabColorProperty, "DisabledButtonColor");
            } else {
                ThisPage.SetDynamicResource(TabbedPage.SelectedTabColorProperty, "BackgroundColor");
                ThisPage.SetDynamicResource(TabbedPage.UnselectedTabColorProperty, "DisabledButtonColor");
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is PatientWorkspacePageViewModel viewModel)
            {
                // Installed again on every binding context change, so the callback always reads
                // the current view model's user permissions.
                viewModel.ApplyPermissions = () => {
                    var removeList = new List<int>();
                    // The first pass only collects indices, because removing tabs inside this loop
                    // would shift the positions still to be checked.
                    for (int i = 0; i < Children.Count; i++) {
                        var child = Children[i];
                        if (child is PatientNotesPage && viewModel.User.Permissions.CanViewPatientNotes == false) {
                            removeList.Add(i);
                        }
                        if (child is OpioidScriptsPage && viewModel.User.Permissions.CanViewPatientOpioidScripts == false) {
                            removeList.Add(i);
                        }
                        if (child is GeneralScriptsPage && viewModel.User.Permissions.CanViewPatientGeneralScripts == false) {
                            removeList.Add(i);
                        }
                    }
                    // Removing from the highest index down keeps the lower indices valid: with
                    // indices 1 and 3, removing 3 first leaves index 1 pointing at the same tab.
                    for(int i = removeList.Count - 1; i >= 0; i--) {
                        Children.RemoveAt(removeList[i]);
                    }
                    return true;
                };
            }
        }

    }
}
