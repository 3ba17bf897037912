// Stand-in for the Android Support Library v4's DrawerLayout: the first child is the content, the
// others are drawers, on screen only while open.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;

    public class DrawerLayout : ViewGroup
    {
        readonly HashSet<View> open = new HashSet<View>();
        IDrawerListener listener;

        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal View Drawer => Children.Skip(1).FirstOrDefault();

        public void SetDrawerListener(IDrawerListener listener)
        {
            this.listener = listener;
        }

        public bool IsDrawerOpen(View drawer)
        {
            return open.Contains(drawer);
        }

        public void OpenDrawer(View drawerView)
        {
            // Opening tells the listener at once, with no slide animation.
            if (open.Add(drawerView))
                listener?.OnDrawerOpened(drawerView);
        }

        public void CloseDrawer(View drawerView)
        {
            if (open.Remove(drawerView))
                listener?.OnDrawerClosed(drawerView);
        }

        internal override bool Shows(View child)
        {
            // Drawers are chosen by position, not by layout_gravity as in the Support Library.
            return base.Shows(child) && (child == Children.FirstOrDefault() || open.Contains(child));
        }

        public interface IDrawerListener
        {
            void OnDrawerClosed(View drawerView);

            void OnDrawerOpened(View drawerView);
        }
    }
}
