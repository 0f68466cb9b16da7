// Stands in for the missing framework: how the host hands a plug-in its database connection and
// calls a form's database operations.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace FireFormInterfaces
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DataOperationsAttribute : Attribute { }

    public interface IDatabaseConnection
    {
        IDbConnection Connection { get; }
        IDbTransaction Transaction { get; }
    }

    public interface IDatabaseOperations
    {
        void SetConnection(IDatabaseConnection connection);
        DatabaseOperationResult Select(List<Object> dataItems);
        DatabaseOperationResult Insert(List<Object> dataItems);
        DatabaseOperationResult Update(List<Object> dataItems);
        DatabaseOperationResult Delete(List<Object> dataItems);
    }

    public class DatabaseOperationResult
    {
        public DatabaseOperationResult(bool success, Exception exception, string sql)
        {
            Success = success;
            Exception = exception;
            Sql = sql;
        }

        public bool Success { get; }
        public Exception Exception { get; }
        /// <summary>The statement that failed; empty on success.</summary>
        public string Sql { get; }
    }

    public static class SplitItemsByFormtype
    {
        /// <summary>Splits the list into lists of at most size items, in order.</summary>
        public static IEnumerable<List<T>> ChunkBy<T>(List<T> items, int size)
        {
            return items.Chunk(size).Select(chunk => chunk.ToList());
        }
    }
}
