// The stand-in device's lock screen, clock and key store (no Android type). The lock screen setting
// and the key store's entries are kept in the data folder; changing or removing the lock screen
// loses the key store's entries, as on the phones the product guards against.
using System;
using System.IO;
using System.Security.Cryptography;

namespace Android.Host
{
    public static partial class Device
    {
        static TimeSpan clockAhead;

        static string LockScreenFile => Path.Combine(DataFolder, "device", "lockscreen");

        static string KeyStoreFolder => Path.Combine(DataFolder, "device", "keystore");

        /// <summary>Whether a lock screen (PIN, pattern, password) is set.</summary>
        public static bool LockScreen
        {
            get { return File.Exists(LockScreenFile); }
            set
            {
                if (value == LockScreen)
                    return;
                ClearKeyStore();
                if (value)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LockScreenFile));
                    File.WriteAllBytes(LockScreenFile, new byte[0]);
                }
                else
                    File.Delete(LockScreenFile);
            }
        }

        /// <summary>The user sets another lock screen PIN: the key store's entries are lost.</summary>
        public static void ChangeLockScreen()
        {
            ClearKeyStore();
        }

        static void ClearKeyStore()
        {
            if (Directory.Exists(KeyStoreFolder))
                Directory.Delete(KeyStoreFolder, true);
        }

        /// <summary>The device clock.</summary>
        public static DateTimeOffset Now => DateTimeOffset.UtcNow + clockAhead;

        /// <summary>Moves the device clock forward.</summary>
        public static void Later(TimeSpan time)
        {
            clockAhead += time;
        }

        internal static RSA KeyStoreEntry(string alias)
        {
            string file = Path.Combine(KeyStoreFolder, alias);
            if (!File.Exists(file))
                return null;
            RSA rsa = RSA.Create();
            rsa.ImportPkcs8PrivateKey(File.ReadAllBytes(file), out _);
            return rsa;
        }

        internal static void SetKeyStoreEntry(string alias, RSA rsa)
        {
            Directory.CreateDirectory(KeyStoreFolder);
            File.WriteAllBytes(Path.Combine(KeyStoreFolder, alias), rsa.ExportPkcs8PrivateKey());
        }
    }
}
