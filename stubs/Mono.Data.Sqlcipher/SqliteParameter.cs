// Stand-in for Mono.Data.Sqlcipher.SqliteParameter and SqliteParameterCollection of Zetetic's
// SQLCipher provider: a value for one placeholder of a command, named ("@x") or unnamed ("?").
using System;
using System.Collections.Generic;
using System.Data;

namespace Mono.Data.Sqlcipher
{
    public sealed class SqliteParameter
    {
        public SqliteParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        /// <summary>An unnamed parameter. It binds by the type of its value, which for the values
        /// passed here is the kind that dbType names.</summary>
        public SqliteParameter(DbType dbType, object value)
        {
            Value = value;
        }

        public string ParameterName { get; set; }

        public object Value { get; set; }
    }

    public sealed class SqliteParameterCollection
    {
        readonly List<SqliteParameter> items = new List<SqliteParameter>();

        public int Add(SqliteParameter parameter)
        {
            items.Add(parameter);
            return items.Count - 1;
        }

        internal SqliteParameter Named(string name)
        {
            return items.Find(p => string.Equals(p.ParameterName, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The n-th parameter without a name, or null when there are fewer.</summary>
        internal SqliteParameter Unnamed(int n)
        {
            foreach (SqliteParameter p in items)
                if (string.IsNullOrEmpty(p.ParameterName) && n-- == 0)
                    return p;
            return null;
        }
    }
}
