// Stand-in for Mono.Android's Android.Content.Intent: the activity class to start and its extras.
using System;
using Android.OS;

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        readonly Bundle extras = new Bundle();

        public Intent()
        {
        }

        public Intent(Context packageContext, Type type)
        {
            // The package context is ignored in this stub; Android builds the component from its
            // package name and this class.
            Component = type;
        }

        internal Type Component { get; private set; }

        public Intent SetClass(Context packageContext, Type cls)
        {
            Component = cls;
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            extras.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            extras.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras.Put(name, value);
            return this;
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            return extras.Get(name, defaultValue);
        }

        public bool GetBooleanExtra(string name, bool defaultValue)
        {
            return extras.Get(name, defaultValue);
        }

        public string GetStringExtra(string name)
        {
            return extras.GetString(name);
        }
    }
}
