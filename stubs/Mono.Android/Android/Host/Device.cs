// The stand-in device itself (no Android type): the settings that the tester sets, as on a phone's
// settings screen, and that the stand-in Android types read.
using System;
using System.IO;

namespace Android.Host
{
    public static partial class Device
    {
        /// <summary>The OS version that Build.VERSION.SdkInt reports.</summary>
        public static int SdkInt = 23;

        static string dataFolder;

        /// <summary>The device's data folder, which the app sees as its personal folder.</summary>
        public static string DataFolder
        {
            get { return dataFolder; }
            set
            {
                Directory.CreateDirectory(value);
                dataFolder = Path.GetFullPath(value);
                Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", dataFolder);
            }
        }
    }
}
