/*
 * Remembers the last Page parent it saw. Whenever IsVisible changes, it adds itself to or removes
 * itself from that page's ToolbarItems.
 */
using Xamarin.Forms;

namespace SelleLio.Custom
{
    /// <summary>
    /// A toolbar item that can be hidden: while IsVisible is false it leaves its page's toolbar.
    /// </summary>
    public class ToolbarItem : Xamarin.Forms.ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(ToolbarItem), true,
            propertyChanged: (bindable, oldValue, newValue) => ((ToolbarItem)bindable).UpdateToolbar());

        private Page _page;

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A parent that is not a Page, including null, keeps the remembered page, so a hidden
            // item can still be re-added later.
            _page = Parent as Page ?? _page;
        }

        private void UpdateToolbar()
        {
            // Changes made before any page is known are ignored.
            if (_page == null)
            {
                return;
            }
            // The Contains check stops a second copy from being added when the item is already
            // listed.
            if (IsVisible && !_page.ToolbarItems.Contains(this))
            {
                _page.ToolbarItems.Add(this);
            }
            else if (!IsVisible)
            {
                _page.ToolbarItems.Remove(this);
            }
        }
    }
}
