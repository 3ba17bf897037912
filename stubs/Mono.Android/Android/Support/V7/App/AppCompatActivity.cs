// Stand-in for the Android Support Library v7's Android.Support.V7.App: AppCompatActivity with its
// action bar, and ActionBarDrawerToggle, which opens and closes the drawer from the action bar's
// home button.
using Android.Content.Res;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Views;

namespace Android.Support.V7.App
{
    public class AppCompatActivity : FragmentActivity
    {
        ActionBar supportActionBar;

        public ActionBar SupportActionBar => supportActionBar ??= new ActionBar(this);
    }

    public class ActionBar : Java.Lang.Object
    {
        readonly Android.App.Activity activity;

        internal ActionBar(Android.App.Activity activity)
        {
            this.activity = activity;
        }

        /// <summary>Whether the home button is shown.</summary>
        internal bool HomeAsUp { get; private set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
            HomeAsUp = showHomeAsUp;
        }

        public void SetIcon(int resId)
        {
            activity.Resources.Name("drawable", resId);
        }
    }

    public class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
    {
        readonly DrawerLayout drawerLayout;

        public ActionBarDrawerToggle(Android.App.Activity activity, DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            this.drawerLayout = drawerLayout;
            activity.GetString(openDrawerContentDescRes);
            activity.GetString(closeDrawerContentDescRes);
        }

        /// <summary>The stand-in's action bar draws no drawer indicator, so there is nothing to bring in step.</summary>
        public void SyncState()
        {
        }

        public void OnConfigurationChanged(Configuration newConfig)
        {
        }

        /// <summary>The home button opens the drawer, or closes it when open.</summary>
        public bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item?.ItemId != Android.Resource.Id.Home)
                return false;
            if (drawerLayout.IsDrawerOpen(drawerLayout.Drawer))
                drawerLayout.CloseDrawer(drawerLayout.Drawer);
            else
                drawerLayout.OpenDrawer(drawerLayout.Drawer);
            return true;
        }

        void DrawerLayout.IDrawerListener.OnDrawerClosed(Android.Views.View drawerView)
        {
        }

        void DrawerLayout.IDrawerListener.OnDrawerOpened(Android.Views.View drawerView)
        {
        }
    }
}
