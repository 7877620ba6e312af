// Stand-in for Android.Views.View and ViewGroup: the view tree, its layout parameters, visibility and clicks.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public enum ViewStates
    {
        Gone = 8,
    }

    public class View : Java.Lang.Object
    {
        static int lastGeneratedId;

        public View(Context context) => Context = context;

        public Context Context { get; }

        public int Id { get; set; } = -1;

        public ViewGroup Parent { get; internal set; }

        public ViewStates Visibility { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public Drawable Background { get; private set; }

        public int Left { get; private set; }

        public int Top { get; private set; }

        public int Right { get; private set; }

        public int Bottom { get; private set; }

        public event EventHandler Click;

        internal Android.OS.IBinder AttachedWindowToken { get; set; }

        // The token of the window the view is attached to, through its root.
        public Android.OS.IBinder WindowToken => Parent != null ? Parent.WindowToken : AttachedWindowToken;

        // The host's screen has no display cutout; the system bars are outside the app's window.
        public WindowInsets RootWindowInsets => WindowToken == null ? null : new WindowInsets();

        /// <summary>
        /// Ids count up from 1 with no upper bound in this stub, unlike Android, which keeps
        /// generated ids out of the range used by resource ids.
        /// </summary>
        public static int GenerateViewId() => Interlocked.Increment(ref lastGeneratedId);

        public void SetBackground(Drawable background) => Background = background;

        /// <summary>
        /// Padding is ignored in this stub; Android keeps it and uses it in measuring and layout.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        // A tap on the view: runs its click listener, if any.
        public bool PerformClick()
        {
            var click = Click;
            click?.Invoke(this, EventArgs.Empty);
            return click != null;
        }

        public void Layout(int l, int t, int r, int b)
        {
            var changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public void AddView(View child)
        {
            // A child that already has a parent is moved here, unlike Android, whose AddView
            // throws IllegalStateException until the child is removed from its parent.
            child.Parent?.RemoveView(child);
            children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View child)
        {
            if (children.Remove(child))
                child.Parent = null;
        }

        // Children fill their parent, as in a FrameLayout.
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            foreach (var child in children.ToArray())
                child.Layout(0, 0, right - left, bottom - top);
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400,
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
        {
        }

        public WindowManagerFlags Flags { get; set; }
    }

    public sealed class DisplayCutout : Java.Lang.Object
    {
        public int SafeInsetLeft { get; }

        public int SafeInsetTop { get; }

        public int SafeInsetRight { get; }

        public int SafeInsetBottom { get; }
    }

    public sealed class WindowInsets : Java.Lang.Object
    {
        public DisplayCutout DisplayCutout => null;
    }

    public class Window : Java.Lang.Object
    {
        public Window(Context context) => DecorView = new Android.Widget.FrameLayout(context) { AttachedWindowToken = new Android.OS.Binder() };

        // The window's root view; the content view is its child.
        public View DecorView { get; }

        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;

        public void SetContentView(View view)
        {
            var decor = (ViewGroup)DecorView;
            while (decor.ChildCount > 0)
                decor.RemoveView(decor.GetChildAt(0));
            decor.AddView(view);
        }
    }
}
