// Stand-in for Mono.Data.Sqlcipher.SqliteException of Zetetic's SQLCipher provider: an error that
// SQLCipher reported, with its result code (26 when the key does not fit the file).
using System.Data.Common;

namespace Mono.Data.Sqlcipher
{
    public sealed class SqliteException : DbException
    {
        public SqliteException(int errorCode, string message) : base(message, errorCode)
        {
        }
    }
}
