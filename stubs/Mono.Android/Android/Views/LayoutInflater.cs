// Stand-in for Mono.Android's Android.Views.LayoutInflater: builds a view tree from the app's layout
// XML. An element names a view class: a short name of Android.Widget/Android.Views, or a full class
// name (android.support..., the app's own views), matched without regard to case.
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;

        LayoutInflater(Context context)
        {
            this.context = context;
        }

        public static LayoutInflater FromContext(Context context)
        {
            return new LayoutInflater(context);
        }

        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            View view = Build(context.Resources.Xml("layout", resource));
            if (root == null || !attachToRoot)
                return view;
            root.AddView(view);
            return root;
        }

        View Build(XElement element)
        {
            string name = element.Name.LocalName;
            Type type = Host.Device.ViewTypes.FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase)
                || !name.Contains('.') && (t.FullName == "Android.Widget." + name || t.FullName == "Android.Views." + name));
            if (type == null)
                throw new InvalidOperationException("Binary XML file: Error inflating class " + name);
            var view = (View)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { context, new AttributeSet(element, context.Resources) }, null);
            foreach (XElement child in element.Elements())
                ((ViewGroup)view).AddView(Build(child));
            return view;
        }
    }

    /// <summary>The android: attributes of one layout element.</summary>
    sealed class AttributeSet : IAttributeSet
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        readonly XElement element;
        readonly Resources resources;

        public AttributeSet(XElement element, Resources resources)
        {
            this.element = element;
            this.resources = resources;
        }

        /// <summary>The attribute's value with a resource reference resolved.</summary>
        public string this[string name] => resources.Resolve((string)element.Attribute(android + name));

        public int Id => resources.IdOf((string)element.Attribute(android + "id"));
    }
}
