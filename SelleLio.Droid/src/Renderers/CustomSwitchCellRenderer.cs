/*
 * Renders CustomSwitchCell with the stock switch cell layout, then recolours its label with the
 * cell's LabelColor.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SwitchCellRenderer = Xamarin.Forms.Platform.Android.SwitchCellRenderer;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(SelleLio.Custom.CustomSwitchCell), typeof(SelleLio.Droid.Renderers.CustomSwitchCellRenderer))]

namespace SelleLio.Droid.Renderers
{
    public class CustomSwitchCellRenderer : SwitchCellRenderer
    {
        protected override View GetCellCore(Cell item, View convertView, ViewGroup parent, Context context)
        { 
            View cell = base.GetCellCore(item, convertView, parent, context);

            var layout = (LinearLayout)cell;

            var customSwitchCell = (Custom.CustomSwitchCell)item;
            // Relies on the base cell's layout: a LinearLayout whose second child is a layout
            // whose first child is the label; any other structure makes these casts throw.
            var textLayout = (LinearLayout)layout.GetChildAt(1);
            var textView = (TextView)textLayout.GetChildAt(0);
            textView.SetTextColor(customSwitchCell.LabelColor.ToAndroid());

            return cell;
        }
    }
}
