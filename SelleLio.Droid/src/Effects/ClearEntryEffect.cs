using System;
using System.ComponentModel;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

[assembly: ResolutionGroupName("SelleLio")]
[assembly: ExportEffect(typeof(SelleLio.Droid.Effects.ClearEntryEffect), nameof(SelleLio.Droid.Effects.ClearEntryEffect))]

namespace SelleLio.Droid.Effects
{
    /// <summary>
    /// Adds a clear icon at the end of an entry while it has text and focus, and clears the text
    /// when that icon is tapped. The effect redraws the icon on text and focus changes, and a touch
    /// listener checks where a release lands against the icon's width.
    /// </summary>
    public class ClearEntryEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            ((EditText)Control).SetOnTouchListener(new OnDrawableTouchListener());
        }
        protected override void OnDetached()
        {
            ((EditText)Control).SetOnTouchListener(null);
        }
        protected override void OnElementPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(args);

            if (args.PropertyName == Entry.TextProperty.PropertyName)
            {
                var entry = (EditText)Control;
                // With text and no end icon set, the resource is shown; with empty text and an
                // icon set, 0 removes it; otherwise null leaves the field unchanged.
                var icon = entry.Text.Length > 0 ? entry.GetCompoundDrawables()[2] == null ? 2131230816 : (int?)null : entry.GetCompoundDrawables()[2] == null ? (int?)null : 0;

                if (icon != null)
                    entry.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, (int)icon, 0);
            }
            else if (args.PropertyName == VisualElement.IsFocusedProperty.PropertyName)
            {
                var entry = (EditText)Control;
                // On losing focus, a shown icon is removed; on gaining focus, it is shown only
                // when there is text and none is set yet.
                var icon = !entry.IsFocused ? entry.GetCompoundDrawables()[2] == null ? (int?)null : 0 : entry.Text.Length > 0 && entry.GetCompoundDrawables()[2] == null ? 2131230816 : (int?)null;

                if (icon != null)
                    entry.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, (int)icon, 0);
            }
        }
    }

    public class OnDrawableTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        public bool OnTouch(View view, MotionEvent e)
        {
            if (view is EditText && e.Action == MotionEventActions.Up)
            {
                var entry = (EditText)view;
                // Index 2 is the right-hand compound drawable, where the icon is placed.
                var drawable = entry.GetCompoundDrawables()[2];
                if (drawable == null)
                    return false;
                else if (e.RawX >= (view.Right - drawable.Bounds.Width()))
                {
                    // Returning true consumes the release, so the tap that cleared the text is not
                    // handled further.
                    entry.Text = string.Empty;
                    return true;
                }
            }
            // Any other touch is left to the field's normal handling.
            return false;
        }
    }
}
