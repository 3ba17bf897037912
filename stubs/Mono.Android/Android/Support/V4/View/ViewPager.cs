// Stand-in for the Android Support Library v4's ViewPager and PagerAdapter: shows the adapter's
// current page (made or brought back by the adapter), tells the page change listeners, and asks the
// adapter again for its pages when its data set changes.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
    public class ViewPager : ViewGroup
    {
        readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();
        PagerAdapter adapter;
        Java.Lang.Object item;
        int itemPosition;

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PagerAdapter Adapter
        {
            get { return adapter; }
            set
            {
                adapter = value;
                // A null adapter throws here, while the Support Library's ViewPager accepts null.
                adapter.Pager = this;
                CurrentItem = 0;
                Populate();
            }
        }

        public int CurrentItem { get; private set; }

        public void AddOnPageChangeListener(IOnPageChangeListener listener)
        {
            listeners.Add(listener);
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            // Pages change at once, with smoothScroll ignored and no OnPageScrolled or
            // OnPageScrollStateChanged calls.
            item = System.Math.Max(0, System.Math.Min(item, adapter.Count - 1));
            bool changed = item != CurrentItem;
            CurrentItem = item;
            Populate();
            if (changed)
                foreach (IOnPageChangeListener listener in listeners.ToArray())
                    listener.OnPageSelected(item);
        }

        internal void DataSetChanged()
        {
            if (item != null && adapter.GetItemPosition(item) == PagerAdapter.PositionNone)
            {
                adapter.DestroyItem(this, itemPosition, item);
                item = null;
            }
            Populate();
        }

        /// <summary>
        /// Only the current page exists; the Support Library also keeps its neighbours, one either
        /// side by default.
        /// </summary>
        void Populate()
        {
            if (item != null && itemPosition == CurrentItem)
                return;
            if (item != null)
                adapter.DestroyItem(this, itemPosition, item);
            item = adapter.InstantiateItem(this, CurrentItem);
            itemPosition = CurrentItem;
        }

        public interface IOnPageChangeListener
        {
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);

            void OnPageScrollStateChanged(int state);

            void OnPageSelected(int position);
        }
    }

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        internal ViewPager Pager { get; set; }

        public abstract int Count { get; }

        public virtual int GetItemPosition(Java.Lang.Object @object)
        {
            return PositionUnchanged;
        }

        public void NotifyDataSetChanged()
        {
            Pager?.DataSetChanged();
        }

        internal abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);

        internal abstract void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object);
    }
}
