// Stand-in for the Android Support Library v4's Android.Support.V4.App: Fragment, FragmentActivity
// with its support FragmentManager, and FragmentPagerAdapter. The support fragment types are the
// platform ones of this stand-in (Android.App) under the support names.
using Android.Host;
using Android.Support.V4.View;
using Android.Views;

namespace Android.Support.V4.App
{
    public class Fragment : Android.App.Fragment
    {
    }

    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager supportFragmentManager;

        public FragmentManager SupportFragmentManager => supportFragmentManager ??= new FragmentManager(this);
    }

    public class FragmentManager : Android.App.FragmentManager
    {
        internal FragmentManager(Android.App.Activity host) : base(host)
        {
        }

        /// <summary>Pops the top back stack entry later on the UI thread; with flag Inclusive and no name, all of them.</summary>
        public void PopBackStack(string name, int flags)
        {
            Device.Post(() =>
            {
                if (PopBackStackNow() && (flags & (int)Android.App.PopBackStackFlags.Inclusive) != 0)
                    while (PopBackStackNow())
                    {
                    }
            });
        }
    }

    /// <summary>Each page is a fragment of the manager, kept by tag: a page leaving the pager is detached, a page coming back is attached again.</summary>
    public abstract class FragmentPagerAdapter : PagerAdapter
    {
        readonly FragmentManager manager;

        protected FragmentPagerAdapter(FragmentManager p0)
        {
            manager = p0;
        }

        public abstract Fragment GetItem(int position);

        public virtual long GetItemId(int position)
        {
            return position;
        }

        internal override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            string tag = "android:switcher:" + container.Id + ":" + GetItemId(position);
            Android.App.Fragment fragment = manager.FindFragmentByTag(tag);
            if (fragment != null)
                manager.Attach(fragment);
            else
                manager.AddNow(fragment = GetItem(position), container.Id, tag);
            return fragment;
        }

        internal override void DestroyItem(ViewGroup container, int position, Java.Lang.Object item)
        {
            manager.Detach((Android.App.Fragment)item);
        }
    }
}
