// Stand-in for Mono.Data.Sqlcipher.SqliteDataReader of Zetetic's SQLCipher provider: the rows of a
// statement, one at a time; values come as long, double, string, byte[] or DBNull.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static Mono.Data.Sqlcipher.UnsafeNativeMethods;

namespace Mono.Data.Sqlcipher
{
    public sealed class SqliteDataReader : IDisposable
    {
        readonly SqliteCommand command;
        readonly IEnumerator<IntPtr> statements;
        IntPtr stmt;
        bool row;

        internal SqliteDataReader(SqliteCommand command, IEnumerator<IntPtr> statements)
        {
            this.command = command;
            this.statements = statements;
            try
            {
                if (statements.MoveNext())
                    stmt = statements.Current;
            }
            catch
            {
                statements.Dispose();
                throw;
            }
        }

        /// <summary>Moves to the next row; false once there is none.</summary>
        public bool Read()
        {
            row = stmt != IntPtr.Zero && command.Step(stmt);
            if (!row)
                stmt = IntPtr.Zero;
            return row;
        }

        public object this[string name]
        {
            get { return GetValue(GetOrdinal(name)); }
        }

        public int GetOrdinal(string name)
        {
            for (int i = 0; stmt != IntPtr.Zero && i < sqlite3_column_count(stmt); i++)
            {
                if (string.Equals(Marshal.PtrToStringUTF8(sqlite3_column_name(stmt, i)), name, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            throw new IndexOutOfRangeException(name);
        }

        public object GetValue(int i)
        {
            if (!row)
                throw new InvalidOperationException("No current row");
            return Value(stmt, i);
        }

        public byte GetByte(int i)
        {
            return Convert.ToByte(GetValue(i));
        }

        /// <summary>Copies up to length bytes of a BLOB from fieldOffset; returns how many.</summary>
        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length)
        {
            byte[] data = (byte[])GetValue(i);
            if (buffer == null)
                return data.Length;
            int count = (int)Math.Max(0, Math.Min(length, data.Length - fieldOffset));
            Array.Copy(data, fieldOffset, buffer, bufferOffset, count);
            return count;
        }

        public void Dispose()
        {
            stmt = IntPtr.Zero;
            statements.Dispose();
        }

        internal static object Value(IntPtr stmt, int i)
        {
            // Values follow each cell's storage class only, while Mono.Data.Sqlcipher also
            // converts by declared column type, so that a DATETIME or BOOLEAN column gives
            // DateTime or bool there.
            switch (sqlite3_column_type(stmt, i))
            {
                case SQLITE_INTEGER:
                    return sqlite3_column_int64(stmt, i);
                case SQLITE_FLOAT:
                    return sqlite3_column_double(stmt, i);
                case SQLITE_TEXT:
                    return Marshal.PtrToStringUTF8(sqlite3_column_text(stmt, i), sqlite3_column_bytes(stmt, i));
                case SQLITE_BLOB:
                    byte[] data = new byte[sqlite3_column_bytes(stmt, i)];
                    if (data.Length > 0)
                        Marshal.Copy(sqlite3_column_blob(stmt, i), data, 0, data.Length);
                    return data;
                default:
                    return DBNull.Value;
            }
        }
    }
}
