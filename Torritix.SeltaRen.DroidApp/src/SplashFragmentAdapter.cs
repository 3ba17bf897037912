/*
 * Feeds the walkthrough pager a fixed five pages, each a new SplashFragment for its position.
 * Returning PositionNone makes the pager rebuild every page on NotifyDataSetChanged, which is how
 * a change to the reverse flag reaches pages that already exist.
 */
using Android.Support.V4.App;
using Android.Support.V4.View;
using Java.Lang;

namespace Torritix.SeltaRen.DroidApp
{
    public class SplashFragmentAdapter : FragmentPagerAdapter
    {
        int _count = 5;

        public SplashFragmentAdapter(FragmentManager fm) : base(fm)
        {
        }

        public override int Count
        {
            get
            {
                return _count;
            }
        }

        public override int GetItemPosition(Java.Lang.Object itemObject)
        {
            return PagerAdapter.PositionNone;
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            return SplashFragment.newInstance(position);
        }
    }
}
