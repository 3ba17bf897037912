/*
 * Backs the drawer's list with a list of DrawerMenuItem, one row per item, and shows each item's
 * MenuAction text in the row's text1 view. UpdateItems swaps in a new list and notifies the list's
 * observers so the drawer redraws from it.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace Torritix.SeltaRen.DroidApp
{
    class DrawerMenuAdapter : BaseAdapter<DrawerMenuItem>
    {
        List<DrawerMenuItem> items;
        Activity context;
        public DrawerMenuAdapter(Activity context, List<DrawerMenuItem> items) : base()
        {
            this.context = context;
            this.items = items;
        }

        public void UpdateItems(List<DrawerMenuItem> newitems)
        {
            items = newitems;
            NotifyDataSetInvalidated();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// The id is the row position, so it names a slot and not an item; after UpdateItems the
        /// same id can refer to a different entry.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override DrawerMenuItem this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            DrawerMenuItem item = items[position];
            View view = convertView;


            // A recycled row is reused as it is, with only its text overwritten, so any other
            // per-row state stays from its earlier item.
            if (view == null) // no view to re-use, create new
                view = context.LayoutInflater.Inflate(Resource.Layout.drawer_listview_item, null);


            view.FindViewById<TextView>(Resource.Id.text1).Text = item.MenuAction;

            return view;
        }
    }
}
