// Stand-in for Mono.Android's Android.Content.PM.PackageManager and PackageInfo: the installed app's
// package, read from its Properties/AndroidManifest.xml; ScreenOrientation for [Activity].
using System.Xml.Linq;

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        readonly string versionName;

        internal PackageManager(string manifest)
        {
            XElement root = XDocument.Load(manifest).Root;
            PackageName = (string)root.Attribute("package");
            versionName = (string)root.Attribute(android + "versionName");
            Label = (string)root.Element("application")?.Attribute(android + "label");
        }

        internal string PackageName { get; }

        /// <summary>The application's android:label, as written (a reference or text).</summary>
        internal string Label { get; }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            return new PackageInfo { VersionName = versionName };
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
    }

    public enum PackageInfoFlags
    {
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
    }
}
