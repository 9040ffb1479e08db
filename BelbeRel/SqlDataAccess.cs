/*
 * Wraps SqlClient calls that run parameterised commands, either on a new connection built from a
 * connection string or inside a caller's SqlTransaction. Most methods go through the private
 * PrepareCommand, which sets the command text and replaces the parameters. The public transaction
 * methods first open the transaction's connection if it is closed, and all except Update attach
 * their command to that transaction. Results come back as filled DataTables, string collections,
 * typed arrays or a single scalar converted by SafeConvert, including to Nullable targets. Commit
 * and rollback stay with the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;

// ReSharper disable once CheckNamespace

namespace BelbeRel 
{
    public class SqlDataAccess : IDisposable
    {
        /// <summary>
        /// Supplies the value ExecuteScalar returns when the query yields no row or a database
        /// NULL. The public overload wraps a fixed value in a lambda.
        /// </summary>
        private delegate T ValueIfNull<T>();

        /// <summary>
        /// Clears the existing parameters before adding, so a reused command keeps no stale values.
        /// ADO.NET lets a SqlParameter sit in only one command's collection, so parameter objects
        /// already attached to another command make Add throw.
        /// </summary>
        private static void AddParameters(SqlCommand command, IEnumerable<SqlParameter> parameters)
        {
            // Debug.Assert checks only in debug builds; in release builds a null argument fails
            // later with NullReferenceException.
            Debug.Assert(command != null, "command");
            Debug.Assert(parameters != null, "parameters");
            command.Parameters.Clear();
            foreach (SqlParameter x in parameters)
                command.Parameters.Add(x);
        }

        private static void PrepareCommand(SqlCommand command, string commandText, IEnumerable<SqlParameter> parameters)
        {
            command.CommandText = commandText;
            AddParameters(command, parameters);
        }
        
        /// <summary>
        /// Convert.ChangeType cannot target Nullable&lt;T&gt; directly, so the value is converted
        /// to the underlying type first, e.g. an Int64 value 5 becomes int 5 and then int? 5. A
        /// DBNull value becomes null.
        /// </summary>
        private static T SafeConvert<T>(object value)
        {
            if (typeof(T).IsGenericType && typeof(T).GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                if (Convert.IsDBNull(value)) return default(T);
                var conv = new NullableConverter(typeof(T));
                var cValue = Convert.ChangeType(value, conv.UnderlyingType);
                return (T)conv.ConvertFrom(cValue);
            }
            // Throws InvalidCastException or FormatException when the value cannot convert to T,
            // as DBNull does when it reaches here from ExecuteArray.
            return (T) Convert.ChangeType(value, typeof (T));
        }

        /// <summary>
        /// A missing result (no row gives null) and a database NULL (DBNull) both go to
        /// getValueIfNull; anything else goes through SafeConvert. For example, SELECT MAX(Id) on
        /// an empty table returns DBNull, so the caller's fallback value comes back. The connection
        /// must already be open; the public overload opens it.
        /// </summary>
        private static T ExecuteScalar<T>(SqlTransaction sqlTransaction, ValueIfNull<T> getValueIfNull, string commandText, params SqlParameter[] parameters)
        {
            var value = ExecuteScalarInternal(sqlTransaction, commandText, parameters);
            if (value == null || Convert.IsDBNull(value))
                return getValueIfNull();
            return SafeConvert<T>(value);
        }

        private static object ExecuteScalarInternal(SqlTransaction sqlTransaction, string commandText, params SqlParameter[] parameters)
        {
            var command = sqlTransaction.Connection.CreateCommand();
            // SqlClient refuses to run a command on a connection that has a pending local
            // transaction unless the command carries that transaction, so every transaction path
            // sets it.
            command.Transaction = sqlTransaction;
            PrepareCommand(command, commandText, parameters);
            try
            {
                return command.ExecuteScalar();
            }
            catch (SqlException se)
            {
                // Callers receive a plain Exception that holds only the SqlException's message.
                // The error numbers are not carried and there is no inner exception, so a catch
                // for SqlException never matches here.
                throw new Exception(se.Message);
            }
        }

        /// <summary>
        /// Only a Closed connection is opened; an open connection is left as it is.
        /// </summary>
        private static void OpenConnectionIfNeeded(SqlTransaction sqlTransaction)
        {
            if (sqlTransaction.Connection.State == ConnectionState.Closed)
                sqlTransaction.Connection.Open();
        }

        /// <summary>
        /// The connection is not opened here, because SqlDataAdapter.Fill opens a closed connection
        /// itself and closes it again afterwards. Fill adds rows to the table, and existing rows
        /// stay unless a primary key matches incoming rows, which are then updated.
        /// </summary>
        public void Fill(DataTable table, string connectionString, string query, params SqlParameter[] parameters)
        {
            Debug.Assert(table != null, "table");
            Debug.Assert(query != string.Empty, "query", "'query' argument cannot be empty.");

            var connection = new SqlConnection(connectionString);
            var command = connection.CreateCommand();

            var adapter = new SqlDataAdapter {SelectCommand = command};
            PrepareCommand(command, query, parameters);
            adapter.Fill(table);
            command.Dispose();
            adapter.Dispose();
        }

        /// <summary>
        /// Returns the first column of every row as a string. A NULL in that column makes GetString
        /// throw, and a non-string column throws InvalidCastException. The finally block closes the
        /// connection whether reading succeeds or throws.
        /// </summary>
        public Collection<string> ExecuteStringList(string connectionString, string commandText, params SqlParameter[] parameters)
        {
            Collection<string> results = new Collection<string>();
            SqlConnection connection = new SqlConnection(connectionString);
            SqlCommand command = connection.CreateCommand();
            PrepareCommand(command, commandText, parameters);
            connection.Open();
            try
            {
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (reader != null)
                        while (reader.Read())
                            results.Add(reader.GetString(0));
                }
                return results;
            }
            finally
            {
                connection.Close();
            }
        }

        public void ExecuteNonQuery(SqlTransaction sqlTransaction, string commandText, params SqlParameter[] parameters)
        {
            OpenConnectionIfNeeded(sqlTransaction);
            var command = sqlTransaction.Connection.CreateCommand();
            command.Transaction = sqlTransaction;
            PrepareCommand(command, commandText, parameters);
            // The affected-row count is discarded.
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// nullValue is returned for no row or NULL. For example, passing -1 with a MAX query over
        /// an empty table returns -1, while a bigint result of 5 with T int comes back as 5 through
        /// SafeConvert.
        /// </summary>
        public T ExecuteScalar<T>(SqlTransaction sqlTransaction, T nullValue, string commandText, params SqlParameter[] parameters)
        {
            OpenConnectionIfNeeded(sqlTransaction);
            return ExecuteScalar(sqlTransaction, () => nullValue, commandText, parameters);
        }

        public void Fill(SqlTransaction sqlTransaction, DataTable table, string query, params SqlParameter[] parameters)
        {
            Debug.Assert(table != null, "table");
            Debug.Assert(query != string.Empty, "query", "'query' argument cannot be empty.");
            OpenConnectionIfNeeded(sqlTransaction);
            var command = sqlTransaction.Connection.CreateCommand();
            command.Transaction = sqlTransaction;
            var adapter = new SqlDataAdapter {SelectCommand = command};
            PrepareCommand(command, query, parameters);
            adapter.Fill(table);
            command.Dispose();
            adapter.Dispose();
        }

        /// <summary>
        /// Returns a parameterised command bound to the transaction without running it, the form
        /// Update expects for its insert, update and delete commands.
        /// </summary>
        public SqlCommand PrepareCommand(SqlTransaction sqlTransaction, string commandText, params SqlParameter[] parameters)
        {
            OpenConnectionIfNeeded(sqlTransaction);
            var command = sqlTransaction.Connection.CreateCommand();
            command.Transaction = sqlTransaction;
            PrepareCommand(command, commandText, parameters);
            return command;
        }

        /// <summary>
        /// The adapter picks a command for each changed row by its RowState: Added rows use
        /// insertCommand, Modified rows use updateCommand and Deleted rows use deleteCommand. A
        /// changed row whose command is null makes adapter.Update throw, and successful rows are
        /// accepted. The commands' Transaction is not set here, so they come from PrepareCommand on
        /// the same transaction. All of them are disposed afterwards.
        /// </summary>
        public void Update<TDataTable>(SqlTransaction sqlTransaction, TDataTable table, SqlCommand insertCommand, SqlCommand updateCommand, SqlCommand deleteCommand) where TDataTable : DataTable
        {
            Debug.Assert(table != null, "table");
            OpenConnectionIfNeeded(sqlTransaction);
            SqlDataAdapter adapter = new SqlDataAdapter();
            if (insertCommand != null)
                adapter.InsertCommand = insertCommand;
            if (updateCommand != null)
                adapter.UpdateCommand = updateCommand;
            if (deleteCommand != null)
                adapter.DeleteCommand = deleteCommand;
            adapter.Update(table);
            if (insertCommand != null)
                insertCommand.Dispose();
            if (updateCommand != null)
                updateCommand.Dispose();
            if (deleteCommand != null)
                deleteCommand.Dispose();
            adapter.Dispose();
        }

        /// <summary>
        /// Reads the first column as strings with the same NULL rule as the connection-string
        /// overload. The connection stays open because the transaction still uses it.
        /// </summary>
        public Collection<string> ExecuteStringList(SqlTransaction sqlTransaction, string commandText, params SqlParameter[] parameters)
        {
            Collection<string> results = new Collection<string>();
            OpenConnectionIfNeeded(sqlTransaction);
            var command = sqlTransaction.Connection.CreateCommand();
            command.Transaction = sqlTransaction;
            PrepareCommand(command, commandText, parameters);
            using (SqlDataReader reader = command.ExecuteReader())
            {
                if (reader != null)
                    while (reader.Read())
                        results.Add(reader.GetString(0));
            }
            return results;
        }

        /// <summary>
        /// Converts the first column of each row with SafeConvert, so a Nullable T maps NULL to
        /// null while a plain value type throws on NULL. For example, with T int?, rows 3, NULL and
        /// 7 give [3, null, 7].
        /// </summary>
        public T[] ExecuteArray<T>(SqlTransaction sqlTransaction, string commandText, params SqlParameter[] parameters)
        {
            var results = new List<T>();
            OpenConnectionIfNeeded(sqlTransaction);
            var command = sqlTransaction.Connection.CreateCommand();
            command.Transaction = sqlTransaction;
            PrepareCommand(command, commandText, parameters);
            using (var reader = command.ExecuteReader())
            {
                if (reader != null)
                    while (reader.Read())
                    {
                        var value = reader.GetValue(0);
                        results.Add(SafeConvert<T>(value));
                    }
            }
            return results.ToArray();
        }

        /// <summary>
        /// Only suppresses finalization; the class has no instance fields to release.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
