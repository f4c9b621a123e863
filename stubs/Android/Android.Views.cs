// Stands in for Android.Views and Android.Views.InputMethods: views that hold what they are given
// (children, padding, listeners) and a keyboard service that prints when it is asked to hide.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        static readonly IBinder windowToken = new Binder();

        IOnTouchListener touchListener;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public int Id { get; set; }
        public int Right { get; set; }
        public bool IsFocused { get; set; }
        /// <summary>
        /// This stub gives every view the same token, attached or not; Android gives null for a
        /// view that is not attached to a window.
        /// </summary>
        public IBinder WindowToken => windowToken;

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public void SetOnTouchListener(IOnTouchListener listener)
        {
            touchListener = listener;
        }

        /// <summary>
        /// A touch on the view reaches its touch listener.
        /// </summary>
        public bool DispatchTouchEvent(MotionEvent e)
        {
            // Only the touch listener is asked here, and false comes back when there is none;
            // Android also lets the view handle the touch itself when the listener does not
            // consume it.
            return touchListener != null && touchListener.OnTouch(this, e);
        }

        /// <summary>
        /// Does nothing in this stub; Android repaints the view's background.
        /// </summary>
        public void SetBackgroundColor(Android.Graphics.Color color)
        {
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        public virtual View FindViewById(int id)
        {
            return Id == id ? this : null;
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public void AddView(View child)
        {
            children.Add(child);
            OnViewAdded(child);
        }

        public void RemoveView(View view)
        {
            children.Remove(view);
        }

        public View GetChildAt(int index)
        {
            return index >= 0 && index < children.Count ? children[index] : null;
        }

        public virtual void OnViewAdded(View child)
        {
        }

        public override View FindViewById(int id)
        {
            var found = base.FindViewById(id);
            foreach (var child in children)
            {
                found = found ?? child.FindViewById(id);
            }
            return found;
        }
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1
    }

    public class MotionEvent
    {
        public MotionEventActions Action { get; set; }
        public float RawX { get; set; }
    }

    [Flags]
    public enum GravityFlags
    {
        Center = 0x11
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0
    }

    public class InputMethodManager
    {
        public static InputMethodManager FromContext(Context context)
        {
            return new InputMethodManager();
        }

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            Console.WriteLine(windowToken == null ? "Keyboard: hide (no focused window)" : "Keyboard: hide");
            return windowToken != null;
        }
    }
}
