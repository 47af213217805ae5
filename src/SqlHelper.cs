using System;
using System.Data;
using System.Data.SqlClient;

namespace BELMEVEL.Analytics.Data
{
    /// <summary>
    /// Runs commands on a SqlConnection or SqlTransaction. A closed connection is opened; the
    /// caller closes it.
    /// </summary>
    public static class SqlHelper
    {
        public static int ExecuteNonQuery(SqlConnection connection, CommandType commandType, string commandText)
        {
            return ExecuteNonQuery(connection, commandType, commandText, null);
        }

        public static int ExecuteNonQuery(SqlConnection connection, CommandType commandType, string commandText, SqlParameter[] commandParameters)
        {
            using (SqlCommand command = CreateCommand(connection, null, commandType, commandText, commandParameters))
            {
                int rows = command.ExecuteNonQuery();
                // Detach the parameters, so that a caller can send the same ones again.
                command.Parameters.Clear();
                return rows;
            }
        }

        public static int ExecuteNonQuery(SqlTransaction transaction, CommandType commandType, string commandText)
        {
            using (SqlCommand command = CreateCommand(transaction.Connection, transaction, commandType, commandText, null))
            {
                return command.ExecuteNonQuery();
            }
        }

        public static object ExecuteScalar(SqlConnection connection, CommandType commandType, string commandText)
        {
            using (SqlCommand command = CreateCommand(connection, null, commandType, commandText, null))
            {
                return command.ExecuteScalar();
            }
        }

        public static void FillDataset(SqlConnection connection, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames)
        {
            FillDataset(connection, commandType, commandText, dataSet, tableNames, null);
        }

        public static void FillDataset(SqlConnection connection, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, SqlParameter[] commandParameters)
        {
            using (SqlCommand command = CreateCommand(connection, null, commandType, commandText, commandParameters))
            using (SqlDataAdapter adapter = new SqlDataAdapter(command))
            {
                // The result sets come back as Table, Table1, Table2...: map them in order to the names given.
                for (int i = 0; tableNames != null && i < tableNames.Length; i++)
                {
                    adapter.TableMappings.Add(i == 0 ? "Table" : "Table" + i, tableNames[i]);
                }
                adapter.Fill(dataSet);
                command.Parameters.Clear();
            }
        }

        private static SqlCommand CreateCommand(SqlConnection connection, SqlTransaction transaction, CommandType commandType, string commandText, SqlParameter[] commandParameters)
        {
            if (connection.State != ConnectionState.Open) { connection.Open(); }
            SqlCommand command = new SqlCommand(commandText, connection, transaction);
            command.CommandType = commandType;
            if (commandParameters != null)
            {
                foreach (SqlParameter parameter in commandParameters)
                {
                    // An empty slot is left out, and so is a parameter whose Value is null: it is not
                    // supplied, so the procedure uses its default.
                    if (parameter != null && parameter.Value != null) { command.Parameters.Add(parameter); }
                }
            }
            return command;
        }
    }
}
