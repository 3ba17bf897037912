/*
 * Points the device at a folder for this process, resets key protection and the walkthrough flag,
 * then deletes every file under that folder.
 */
using System;
using System.IO;
using Android.Host;
using Torritix.SeltaRen.DBKeyProtection;
using Torritix.SeltaRen.PortableLib;

namespace Tests
{
    /// <summary>Each test starts from a cleared data folder of the stand-in device.</summary>
    static class TestData
    {
        /// <summary>
        /// The process id gives concurrent test processes separate folders.
        /// </summary>
        static readonly string Folder = Path.Combine(Path.GetTempPath(), "security-tests-" + Environment.ProcessId);

        public static void Clear()
        {
            Device.DataFolder = Folder;
            DBKeyProtection.Instance().FactoryReset();
            DBKeyProtection.Instance().Logout();
            SeltaRenSingleton.Instance.WalkthruComplete = false;
            foreach (string file in Directory.GetFiles(Folder, "*", SearchOption.AllDirectories))
                File.Delete(file);
        }
    }
}
