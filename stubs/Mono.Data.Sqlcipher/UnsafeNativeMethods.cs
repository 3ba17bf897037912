// Stand-in for the native part of Zetetic's SQLCipher ADO.NET provider: the C functions of
// Debian's libsqlcipher0 (SQLCipher 3.4.1) that the classes of this stand-in call.
using System;
using System.Runtime.InteropServices;

namespace Mono.Data.Sqlcipher
{
    internal static class UnsafeNativeMethods
    {
        const string Lib = "libsqlcipher.so.0";

        public const int SQLITE_OK = 0;
        public const int SQLITE_ROW = 100;
        public const int SQLITE_DONE = 101;
        public const int SQLITE_OPEN_READWRITE = 0x02;
        public const int SQLITE_OPEN_CREATE = 0x04;
        public const int SQLITE_INTEGER = 1;
        public const int SQLITE_FLOAT = 2;
        public const int SQLITE_TEXT = 3;
        public const int SQLITE_BLOB = 4;
        public static readonly IntPtr SQLITE_TRANSIENT = new IntPtr(-1);

        [DllImport(Lib)]
        public static extern int sqlite3_open_v2([MarshalAs(UnmanagedType.LPUTF8Str)] string filename, out IntPtr db, int flags, IntPtr vfs);

        [DllImport(Lib)]
        public static extern int sqlite3_key(IntPtr db, byte[] key, int keyLength);

        [DllImport(Lib)]
        public static extern int sqlite3_close_v2(IntPtr db);

        [DllImport(Lib)]
        public static extern IntPtr sqlite3_errmsg(IntPtr db);

        [DllImport(Lib)]
        public static extern int sqlite3_changes(IntPtr db);

        [DllImport(Lib)]
        public static extern int sqlite3_prepare_v2(IntPtr db, IntPtr sql, int bytes, out IntPtr stmt, out IntPtr tail);

        [DllImport(Lib)]
        public static extern int sqlite3_step(IntPtr stmt);

        [DllImport(Lib)]
        public static extern int sqlite3_finalize(IntPtr stmt);

        [DllImport(Lib)]
        public static extern int sqlite3_bind_parameter_count(IntPtr stmt);

        [DllImport(Lib)]
        public static extern IntPtr sqlite3_bind_parameter_name(IntPtr stmt, int index);

        [DllImport(Lib)]
        public static extern int sqlite3_bind_null(IntPtr stmt, int index);

        [DllImport(Lib)]
        public static extern int sqlite3_bind_int64(IntPtr stmt, int index, long value);

        [DllImport(Lib)]
        public static extern int sqlite3_bind_double(IntPtr stmt, int index, double value);

        [DllImport(Lib)]
        public static extern int sqlite3_bind_text(IntPtr stmt, int index, byte[] value, int bytes, IntPtr destructor);

        [DllImport(Lib)]
        public static extern int sqlite3_bind_blob(IntPtr stmt, int index, byte[] value, int bytes, IntPtr destructor);

        [DllImport(Lib)]
        public static extern int sqlite3_column_count(IntPtr stmt);

        [DllImport(Lib)]
        public static extern IntPtr sqlite3_column_name(IntPtr stmt, int index);

        [DllImport(Lib)]
        public static extern int sqlite3_column_type(IntPtr stmt, int index);

        [DllImport(Lib)]
        public static extern long sqlite3_column_int64(IntPtr stmt, int index);

        [DllImport(Lib)]
        public static extern double sqlite3_column_double(IntPtr stmt, int index);

        [DllImport(Lib)]
        public static extern IntPtr sqlite3_column_text(IntPtr stmt, int index);

        [DllImport(Lib)]
        public static extern IntPtr sqlite3_column_blob(IntPtr stmt, int index);

        [DllImport(Lib)]
        public static extern int sqlite3_column_bytes(IntPtr stmt, int index);
    }
}
