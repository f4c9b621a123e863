/*
 * Lets a SmartEditor insert text at the native cursor. The renderer subscribes to its
 * OnInsertingText event and writes the text into the editable buffer at the selection start.
 * Handlers move from the old element to the new one, so a replaced editor no longer reaches this
 * control.
 */
using System;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SelleLio.Custom;

[assembly: ExportRenderer(typeof(SmartEditor), typeof(SelleLio.Droid.Renderers.SmartEditorRenderer))]

namespace SelleLio.Droid.Renderers
{
    internal class SmartEditorRenderer : EditorRenderer
    {
        public SmartEditorRenderer(Context context): base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Editor> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                var element = e.OldElement as SmartEditor;
                if (element != null)
                {
                    element.OnInsertingText -= OnInsertingText;
                }
            }

            if (e.NewElement != null)
            {
                var element = e.NewElement as SmartEditor;
                if (element != null)
                {
                    element.OnInsertingText += OnInsertingText;
                }
            }
        }

        void OnInsertingText(object sender, InsertTextArgs e)
        {
            // Inserts at the selection start without replacing any selected range; inserting "x"
            // into "ab" with the cursor at 1 gives "axb".
            Control.EditableText.Insert(Control.SelectionStart, new Java.Lang.String(e.Text));
        }
    }
}
