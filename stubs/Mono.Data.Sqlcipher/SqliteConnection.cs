// Stand-in for Mono.Data.Sqlcipher.SqliteConnection of Zetetic's SQLCipher provider: a connection
// to one SQLCipher database file (or ":memory:"), keyed with the raw bytes that SetPassword gives.
using System;
using System.Runtime.InteropServices;
using static Mono.Data.Sqlcipher.UnsafeNativeMethods;

namespace Mono.Data.Sqlcipher
{
    public sealed class SqliteConnection : IDisposable
    {
        string dataSource;
        byte[] password;

        internal IntPtr Handle { get; private set; }

        /// <summary>Reads "Data Source" out of a connection string like "Data Source=file;".</summary>
        public SqliteConnection(string connectionString)
        {
            foreach (string pair in connectionString.Split(';'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && pair.Substring(0, eq).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                    dataSource = pair.Substring(eq + 1).Trim();
            }
        }

        /// <summary>The key that Open passes to SQLCipher (sqlite3_key) before any statement.</summary>
        public void SetPassword(byte[] password)
        {
            this.password = password;
        }

        /// <summary>Opens (or creates) the file. A wrong key shows only at the first statement.</summary>
        public void Open()
        {
            IntPtr db;
            int rc = sqlite3_open_v2(dataSource, out db, SQLITE_OPEN_READWRITE | SQLITE_OPEN_CREATE, IntPtr.Zero);
            Handle = db;
            if (rc == SQLITE_OK && password != null)
                rc = sqlite3_key(db, password, password.Length);
            if (rc != SQLITE_OK)
            {
                SqliteException error = Error(rc);
                Close();
                throw error;
            }
        }

        public SqliteCommand CreateCommand()
        {
            return new SqliteCommand(this);
        }

        /// <summary>Closing a closed or disposed connection does nothing.</summary>
        public void Close()
        {
            if (Handle != IntPtr.Zero)
            {
                sqlite3_close_v2(Handle);
                Handle = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Close();
        }

        internal SqliteException Error(int rc)
        {
            return new SqliteException(rc, Marshal.PtrToStringUTF8(sqlite3_errmsg(Handle)));
        }
    }
}
