// Stand-in for Mono.Android's Android.Views.View and ViewGroup: a view tree that keeps id,
// visibility, enabled state, focus and colours, and raises Click, Touch and key events when the
// device user acts on it.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Host;
using Android.OS;
using Android.Util;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        EventHandler click;
        IOnKeyListener keyListener;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
            var a = (AttributeSet)attrs;
            if (a["id"] != null)
                Id = a.Id;
            Visibility = a["visibility"] == "gone" ? ViewStates.Gone : a["visibility"] == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            Enabled = a["enabled"] != "false";
        }

        public Context Context { get; }

        public int Id { get; set; }

        public ViewStates Visibility { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Focusable { get; set; } = true;

        /// <summary>The device is in touch mode: only views focusable in touch mode take focus.</summary>
        public bool FocusableInTouchMode { get; set; }

        public bool Clickable { get; set; }

        public bool IsFocused => Device.Focus == this;

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        internal ViewGroup Parent { get; set; }

        internal Color? BackgroundColor { get; private set; }

        internal int BackgroundResource { get; private set; }

        /// <summary>The window's token while the view is in an activity's window.</summary>
        public IBinder WindowToken
        {
            get
            {
                View root = this;
                while (root.Parent != null)
                    root = root.Parent;
                return root.Token;
            }
        }

        internal IBinder Token { get; set; }

        /// <summary>What a click does besides the Click handlers (an alert dialog's button); adding a Click handler replaces it, as Xamarin's Click sets the listener.</summary>
        internal Action ClickListener { get; set; }

        public event EventHandler Click
        {
            add
            {
                ClickListener = null;
                click += value;
            }
            remove
            {
                click -= value;
            }
        }

        public event EventHandler<TouchEventArgs> Touch;

        public void SetOnKeyListener(IOnKeyListener l)
        {
            keyListener = l;
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        public View FindViewById(int id)
        {
            return Find(id);
        }

        internal virtual View Find(int id)
        {
            return Id == id ? this : null;
        }

        public bool RequestFocus()
        {
            if (!FocusableInTouchMode || !Focusable || !Enabled || Visibility != ViewStates.Visible)
                return false;
            Device.Focus = this;
            return true;
        }

        public void ClearFocus()
        {
            if (IsFocused)
                Device.Focus = null;
        }

        public void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
            BackgroundResource = 0;
        }

        public void SetBackgroundResource(int resid)
        {
            Context.Resources.Name("drawable", resid);
            BackgroundResource = resid;
            BackgroundColor = null;
        }

        /// <summary>The stand-in screen has no pixels, so padding has nothing to change.</summary>
        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        /// <summary>A tap: the touch handlers see Down and Up; unless they handle it, the click follows.</summary>
        internal void Tap()
        {
            if (!Enabled)
                return;
            foreach (MotionEventActions action in new[] { MotionEventActions.Down, MotionEventActions.Up })
            {
                var e = new TouchEventArgs(true, new MotionEvent(action));
                if (Touch != null)
                {
                    Touch(this, e);
                    if (e.Handled)
                        return;
                }
            }
            OnTap();
            ClickListener?.Invoke();
            click?.Invoke(this, EventArgs.Empty);
        }

        internal virtual void OnTap()
        {
        }

        /// <summary>A key event: the key listener first, then the view's own handling.</summary>
        internal bool DispatchKeyEvent(KeyEvent e)
        {
            if (Enabled && keyListener != null && keyListener.OnKey(this, e.KeyCode, e))
                return true;
            return OnKey(e);
        }

        internal virtual bool OnKey(KeyEvent e)
        {
            return false;
        }

        public interface IOnKeyListener
        {
            bool OnKey(View v, Keycode keyCode, KeyEvent e);
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }
    }

    public abstract class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        protected ViewGroup(Context context) : base(context)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal IReadOnlyList<View> Children => children;

        public virtual void AddView(View child)
        {
            if (child.Parent != null)
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            children.Add(child);
            child.Parent = this;
        }

        public virtual void RemoveView(View view)
        {
            if (children.Remove(view))
                view.Parent = null;
        }

        internal void RemoveAllViews()
        {
            foreach (View child in children.ToArray())
                RemoveView(child);
        }

        /// <summary>Whether a child is on screen when it is visible (a closed drawer is not).</summary>
        internal virtual bool Shows(View child)
        {
            return child.Visibility == ViewStates.Visible;
        }

        internal override View Find(int id)
        {
            if (Id == id)
                return this;
            foreach (View child in children)
            {
                View found = child.Find(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;

            public LayoutParams(int width, int height)
            {
            }
        }
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }
}
