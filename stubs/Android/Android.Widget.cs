// Stands in for Android.Widget and Android.Text: text views that keep their text (and tell when it
// changes) and compound drawables, and the layouts the renderers build.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        readonly Drawable[] drawables = new Drawable[4];
        string text = string.Empty;

        public TextView(Context context) : base(context)
        {
        }

        public string Text
        {
            get => text;
            set
            {
                value = value ?? string.Empty;
                if (text == value)
                    return;
                text = value;
                TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler TextChanged;

        public Android.Text.IEditable EditableText => new Editable(this);

        public void SetTextColor(Android.Graphics.Color color)
        {
        }

        /// <summary>
        /// Left, top, right and bottom; null where there is none.
        /// </summary>
        public Drawable[] GetCompoundDrawables()
        {
            return (Drawable[])drawables.Clone();
        }

        /// <summary>
        /// Takes resource ids; 0 removes the drawable at that side.
        /// </summary>
        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(int start, int top, int end, int bottom)
        {
            var ids = new[] { start, top, end, bottom };
            for (int i = 0; i < 4; i++)
            {
                drawables[i] = ids[i] == 0 ? null : new Drawable(ids[i]);
            }
        }

        class Editable : Android.Text.IEditable
        {
            readonly TextView view;

            public Editable(TextView view)
            {
                this.view = view;
            }

            public Android.Text.IEditable Insert(int where, Java.Lang.ICharSequence text)
            {
                view.Text = view.Text.Insert(where, text.ToString());
                return this;
            }

            public override string ToString()
            {
                return view.Text;
            }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        /// <summary>
        /// The cursor stands after the last character typed.
        /// </summary>
        public int SelectionStart => Text.Length;
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public void SetGravity(GravityFlags gravity)
        {
        }
    }
}

namespace Android.Text
{
    public interface IEditable : Java.Lang.ICharSequence
    {
        IEditable Insert(int where, Java.Lang.ICharSequence text);
    }
}
