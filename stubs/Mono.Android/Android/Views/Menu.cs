// Stand-in for Mono.Android's Android.Views options menu: IMenu, IMenuItem and MenuInflater, which
// reads the app's Resources/menu XML (the items of a submenu are items of the menu, as the user
// reaches them by opening the submenu).
using System.Collections.Generic;
using System.Xml.Linq;
using Android.Content;

namespace Android.Views
{
    public interface IMenu
    {
    }

    public interface IMenuItem
    {
        int ItemId { get; }

        int Order { get; }
    }

    public class MenuInflater : Java.Lang.Object
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        readonly Context context;

        internal MenuInflater(Context context)
        {
            this.context = context;
        }

        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (XElement item in context.Resources.Xml("menu", menuRes).Descendants("item"))
                ((Menu)menu).Items.Add(new MenuItem(context.Resources.IdOf((string)item.Attribute(android + "id")),
                    (int?)item.Attribute(android + "orderInCategory") ?? 0, context.Resources.Resolve((string)item.Attribute(android + "title"))));
        }
    }

    sealed class Menu : Java.Lang.Object, IMenu
    {
        internal List<MenuItem> Items { get; } = new List<MenuItem>();
    }

    sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int itemId, int order, string title)
        {
            ItemId = itemId;
            Order = order;
            Title = title;
        }

        public int ItemId { get; }

        public int Order { get; }

        internal string Title { get; }
    }
}
