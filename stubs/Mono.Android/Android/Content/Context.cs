// Stand-in for Mono.Android's Android.Content.Context: the base of the app context and of activities;
// resources, assets and the package come from the app on the stand-in device.
using System;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;
using Android.Views.InputMethods;

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";

        public virtual Resources Resources => Device.Resources;

        public virtual AssetManager Assets => Device.Assets;

        public virtual PackageManager PackageManager => Device.PackageManager;

        public virtual string PackageName => Device.PackageManager.PackageName;

        public string GetString(int resId)
        {
            return Resources.GetString(resId);
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            return name == InputMethodService ? InputMethodManager.Instance : null;
        }

        public virtual void StartActivity(Intent intent)
        {
            Device.StartActivity(intent, null, null, -1);
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }
    }
}
