// Stand-in for Mono.Data.Sqlcipher.SqliteCommand of Zetetic's SQLCipher provider: runs the
// statements of CommandText one after the other on an open connection, with its parameters bound.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using static Mono.Data.Sqlcipher.UnsafeNativeMethods;

namespace Mono.Data.Sqlcipher
{
    public sealed class SqliteCommand : IDisposable
    {
        readonly SqliteConnection connection;

        internal SqliteCommand(SqliteConnection connection)
        {
            this.connection = connection;
            Parameters = new SqliteParameterCollection();
        }

        public string CommandText { get; set; }

        public SqliteParameterCollection Parameters { get; private set; }

        /// <summary>Runs every statement to its end; returns the rows they changed.</summary>
        public int ExecuteNonQuery()
        {
            int changes = 0;
            foreach (IntPtr stmt in Statements())
            {
                while (Step(stmt))
                {
                }
                changes += sqlite3_changes(connection.Handle);
            }
            return changes;
        }

        /// <summary>Runs every statement; returns the first column of the first row, or null.</summary>
        public object ExecuteScalar()
        {
            object result = null;
            foreach (IntPtr stmt in Statements())
            {
                while (Step(stmt))
                {
                    if (result == null)
                        result = SqliteDataReader.Value(stmt, 0);
                }
            }
            return result;
        }

        /// <summary>Reads the rows of the first statement.</summary>
        public SqliteDataReader ExecuteReader()
        {
            return new SqliteDataReader(this, Statements().GetEnumerator());
        }

        public void Dispose()
        {
        }

        /// <summary>Prepares the statements one at a time (over the prepare tail) and binds each;
        /// a statement is finalized when the caller moves on from it.</summary>
        IEnumerable<IntPtr> Statements()
        {
            if (connection.Handle == IntPtr.Zero)
                throw new InvalidOperationException("The connection is not open.");

            IntPtr text = Marshal.StringToCoTaskMemUTF8(CommandText);
            try
            {
                IntPtr next = text;
                IntPtr end = text + Encoding.UTF8.GetByteCount(CommandText);
                while ((long)next < (long)end)
                {
                    IntPtr stmt;
                    int rc = sqlite3_prepare_v2(connection.Handle, next, (int)((long)end - (long)next), out stmt, out next);
                    if (rc != SQLITE_OK)
                        throw connection.Error(rc);
                    if (stmt == IntPtr.Zero)
                        continue;
                    try
                    {
                        Bind(stmt);
                        yield return stmt;
                    }
                    finally
                    {
                        sqlite3_finalize(stmt);
                    }
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(text);
            }
        }

        /// <summary>Named placeholders take the parameter of that name; "?" placeholders take the
        /// unnamed parameters in the order they were added. Parameters left over are ignored.</summary>
        void Bind(IntPtr stmt)
        {
            int unnamed = 0;
            for (int i = 1; i <= sqlite3_bind_parameter_count(stmt); i++)
            {
                string name = Marshal.PtrToStringUTF8(sqlite3_bind_parameter_name(stmt, i));
                SqliteParameter parameter = name == null ? Parameters.Unnamed(unnamed++) : Parameters.Named(name);
                if (parameter == null)
                    continue;

                object value = parameter.Value;
                int rc;
                if (value == null || value is DBNull)
                    rc = sqlite3_bind_null(stmt, i);
                else if (value is byte[] bytes)
                    rc = sqlite3_bind_blob(stmt, i, Terminated(bytes), bytes.Length, SQLITE_TRANSIENT);
                else if (value is string s)
                {
                    byte[] utf8 = Encoding.UTF8.GetBytes(s);
                    rc = sqlite3_bind_text(stmt, i, Terminated(utf8), utf8.Length, SQLITE_TRANSIENT);
                }
                else if (value is bool b)
                    rc = sqlite3_bind_int64(stmt, i, b ? 1 : 0);
                else if (value is float || value is double || value is decimal)
                    rc = sqlite3_bind_double(stmt, i, Convert.ToDouble(value));
                else
                    rc = sqlite3_bind_int64(stmt, i, Convert.ToInt64(value));
                if (rc != SQLITE_OK)
                    throw connection.Error(rc);
            }
        }

        /// <summary>A copy one byte longer, so that even an empty value is passed as a real pointer.</summary>
        static byte[] Terminated(byte[] data)
        {
            byte[] copy = new byte[data.Length + 1];
            data.CopyTo(copy, 0);
            return copy;
        }

        /// <summary>True when the statement gave a row, false when it is done.</summary>
        internal bool Step(IntPtr stmt)
        {
            int rc = sqlite3_step(stmt);
            if (rc == SQLITE_ROW)
                return true;
            if (rc == SQLITE_DONE)
                return false;
            throw connection.Error(rc);
        }
    }
}
