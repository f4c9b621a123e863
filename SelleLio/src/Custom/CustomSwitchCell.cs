/*
 * Extends SwitchCell with a LabelColor property backed by LabelColorProperty, so the value can be
 * set from styles, XAML or bindings.
 */
using Xamarin.Forms;

namespace SelleLio.Custom
{
    public class CustomSwitchCell : SwitchCell
    {
        public Color LabelColor
        {
            get
            {
                return (Color)GetValue(LabelColorProperty);
            }
            set
            {
                SetValue(LabelColorProperty, value);
            }
        }

        /// <summary>
        /// TwoWay mode means a binding on LabelColor also writes values set on the cell back to its
        /// source.
        /// </summary>
        public static BindableProperty LabelColorProperty = BindableProperty.Create(propertyName: "LabelColor",
                                                                                returnType: typeof(Color),
                                                                                declaringType: typeof(CustomSwitchCell),
                                                                                defaultValue: default(Color),
                                                                                defaultBindingMode: BindingMode.TwoWay);
    }
}
