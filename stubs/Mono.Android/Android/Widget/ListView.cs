// Stand-in for Mono.Android's Android.Widget list types: AdapterView (ItemClick), ListView, which
// draws its rows from its adapter, IListAdapter and BaseAdapter(<T>).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        internal void PerformItemClick(View view, int position, long id)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
        }

        public class ItemClickEventArgs : EventArgs
        {
            /// <summary>
            /// Keeps only the position; Xamarin's args also carry the parent, view and id.
            /// </summary>
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }

    public class ListView : AdapterView
    {
        readonly List<View> rows = new List<View>();

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public IListAdapter Adapter { get; set; }

        internal int CheckedItemPosition { get; private set; } = -1;

        /// <summary>
        /// Takes effect with no choice mode set, which Android ignores.
        /// </summary>
        public void SetItemChecked(int position, bool value)
        {
            if (value)
                CheckedItemPosition = position;
            else if (CheckedItemPosition == position)
                CheckedItemPosition = -1;
        }

        /// <summary>Draws the rows from the adapter, giving each row's old view to reuse.</summary>
        internal IReadOnlyList<View> Rows()
        {
            // All rows are rebuilt on each call, each handed the view last drawn at its position;
            // Android builds only the visible rows and recycles views across positions.
            int count = Adapter?.Count ?? 0;
            for (int i = 0; i < count; i++)
            {
                View row = Adapter.GetView(i, i < rows.Count ? rows[i] : null, this);
                if (i < rows.Count)
                    rows[i] = row;
                else
                    rows.Add(row);
            }
            rows.RemoveRange(count, rows.Count - count);
            return rows;
        }

        /// <summary>A tap on row position.</summary>
        internal void TapRow(int position)
        {
            IReadOnlyList<View> shown = Rows();
            if (position < 0 || position >= shown.Count)
                throw new ArgumentOutOfRangeException(nameof(position), "no row " + position);
            PerformItemClick(shown[position], position, Adapter.GetItemId(position));
        }
    }

    public interface IListAdapter
    {
        int Count { get; }

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        public abstract int Count { get; }

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        /// <summary>The list view reads the adapter each time it draws, so there is no one to tell.</summary>
        public void NotifyDataSetChanged()
        {
        }

        /// <summary>As NotifyDataSetChanged.</summary>
        public void NotifyDataSetInvalidated()
        {
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }
}
