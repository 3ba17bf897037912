/*
 * Hosts the walkthrough pager. OnCreate sets the layout, attaches a SplashFragmentAdapter and
 * registers a ViewPageListenerForUpdate for it. When page 4 is selected, the listener sets the
 * static reverse flag and notifies the adapter, so the pages rebuild with their alternate button
 * text. GetPager exposes the pager so SplashFragment.GoToLast can jump to the end.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Widget;
using Android.Util;
using Android.Views;
using Android.Content.PM;

namespace Torritix.SeltaRen.DroidApp
{
    public class ViewPageListenerForUpdate : Java.Lang.Object, ViewPager.IOnPageChangeListener
    {
        private SplashFragmentAdapter fragAdapter = null;
        public ViewPageListenerForUpdate(SplashFragmentAdapter adapter)
        {
            fragAdapter = adapter;
        }

        public void OnPageSelected(int position)
        {
            // 4 is the last index of the adapter's five pages, and it is reached either by swiping
            // or by GoToLast.
            if (position == 4)
            {
                SplashFragment.setReverseScroll();
                fragAdapter.NotifyDataSetChanged();
            }
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {

        }

        public void OnPageScrollStateChanged(int pos)
        {
        }
    }
    
    [Activity(Theme = "@style/Theme.DDPNoTitleBar", ScreenOrientation = ScreenOrientation.Portrait)]
    class SplashViewPagerActivity : FragmentActivity
    {
        private SplashFragmentAdapter pageAdapter = null;
        private ViewPager pager = null; 

        public SplashViewPagerActivity()
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.SetContentView(Resource.Layout.splash_viewpager);

            pageAdapter = new SplashFragmentAdapter(SupportFragmentManager);
            pager = FindViewById<ViewPager>(Resource.Id.splash_view_pager);
            pager.Adapter = pageAdapter;
            
            pager.AddOnPageChangeListener(new ViewPageListenerForUpdate(pageAdapter));
        }

        /// <summary>
        /// Leaving out the base call means the back key can't leave the walkthrough.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        public ViewPager GetPager()
        {
            return pager;
        }
    }
}
