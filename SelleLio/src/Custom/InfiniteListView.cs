/*
 * The constructor hooks ItemAppearing, so every time the last item of an IList source appears,
 * LoadMoreCommand runs if it can execute. Appending items moves the end of the list, so the next
 * load happens when the new last item shows.
 */
using System.Collections;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace SelleLio.Custom
{
    /// <summary>
    /// A list that runs LoadMoreCommand when its last item appears.
    /// </summary>
    public class InfiniteListView : ListView
    {
        public static readonly BindableProperty LoadMoreCommandProperty =
            BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(InfiniteListView));

        public ICommand LoadMoreCommand
        {
            get => (ICommand)GetValue(LoadMoreCommandProperty);
            set => SetValue(LoadMoreCommandProperty, value);
        }

        public InfiniteListView() : base(ListViewCachingStrategy.RecycleElement)
        {
            ItemAppearing += (sender, e) =>
            {
                var items = ItemsSource as IList;
                // The == comparison is by reference, so an equal but distinct object does not
                // match. A source that is not an IList never loads more. The last item reappearing
                // after scrolling fires again, so CanExecute is the only guard against repeats.
                if (items != null && items.Count > 0 && e.Item == items[items.Count - 1] && LoadMoreCommand != null && LoadMoreCommand.CanExecute(null))
                {
                    LoadMoreCommand.Execute(null);
                }
            };
        }
    }
}
