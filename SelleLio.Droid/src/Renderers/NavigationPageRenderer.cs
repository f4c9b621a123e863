/*
 * On tablets, shows a page's custom title view centred in the navigation bar's toolbar. The
 * toolbar is captured when the base adds it as a child. On element change and on each CurrentPage
 * change, SetCustomView removes the earlier title layout, found by id 777, and adds one built from
 * a CustomTitlePage's TitleView. Other pages are left without a title layout.
 */
using System.ComponentModel;
using Android.Content;
using AndroidX.AppCompat.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(NavigationPage), typeof(SelleLio.Droid.Renderers.NavigationPageRenderer))]

namespace SelleLio.Droid.Renderers
{
    public class NavigationPageRenderer : Xamarin.Forms.Platform.Android.AppCompat.NavigationPageRenderer
    {
        /// <summary>
        /// Null until OnViewAdded sees the toolbar; SetCustomView uses it on tablets, so it depends
        /// on that having happened first.
        /// </summary>
        private Toolbar toolbar;
        private Context _context;

        public NavigationPageRenderer(Context context) : base(context)
        {
            _context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);

            SetCustomView(e.NewElement.CurrentPage);
        }

        private void SetCustomView(Page element)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // The earlier title view is removed first, so it neither stays on screen after
                // navigation nor stacks under the next page's title view.
                var childView = toolbar.FindViewById(777);
                if (childView != null)
                {
                    toolbar.RemoveView(childView);
                }

                if (element is Views.CustomTitlePage)
                {

                    // Builds a native renderer for the Forms title view with this renderer's
                    // context.
                    var view = Platform.CreateRendererWithContext((element as Views.CustomTitlePage).TitleView, _context).View;

                    var layout = new Android.Widget.RelativeLayout(toolbar.Context);
                    // Top and bottom padding reuse the toolbar's start and end content insets.
                    layout.SetPadding(0, toolbar.ContentInsetStart, 0, toolbar.ContentInsetEnd);
                    layout.SetGravity(Android.Views.GravityFlags.Center);
                    // This id lets the next SetCustomView call find and remove this layout.
                    layout.Id = 777;
                    layout.AddView(view);

                    toolbar.AddView(layout);
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName.Equals("CurrentPage"))
            {
                NavigationPage navigationPage = (NavigationPage)sender;
                SetCustomView(navigationPage.CurrentPage);
            }
        }

        public override void OnViewAdded(Android.Views.View child)
        {
            base.OnViewAdded(child);

            // Matches the exact type, so a Toolbar subclass would not be captured.
            if (child.GetType() == typeof(Toolbar))
            {
                toolbar = (Toolbar) child;
            }
        }
    }
}
