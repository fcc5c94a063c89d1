/*
 * Stand-in for System.Data.OleDb with the Microsoft.Jet.OLEDB.4.0 provider, which is Windows-only.
 * It holds only the members that MacRegisterProtocol calls. The Data Source of the connection
 * string names a SQLite file; a command's SQL goes to SQLite as it stands, and each '?' in it is
 * bound by position to the values added to Parameters, as OLE DB does (their names are not used).
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal string DataSource;
        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            DataSource = (string)builder["Data Source"];
        }
    }

    public class OleDbParameterCollection
    {
        internal List<object> Values = new List<object>();
        public void AddWithValue(string parameterName, object value)
        {
            Values.Add(value);
        }
    }

    public class OleDbCommand
    {
        internal string CommandText;
        internal OleDbConnection Connection;
        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();
        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }
    }

    public class OleDbDataAdapter
    {
        private OleDbCommand command;
        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            command = selectCommand;
        }

        /// <summary>
        /// Runs the command and adds its result to the data set as a new table.
        /// </summary>
        public int Fill(DataSet dataSet)
        {
            using (SqliteConnection cnn = new SqliteConnection("Data Source=" + command.Connection.DataSource + ";Mode=ReadOnly"))
            using (SqliteCommand cmd = new SqliteCommand(Numbered(command.CommandText), cnn))
            {
                for (int i = 0; i < command.Parameters.Values.Count; i++)
                {
                    cmd.Parameters.AddWithValue("?" + (i + 1), command.Parameters.Values[i]);
                }
                cnn.Open();
                DataTable table = new DataTable();
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    table.Load(reader);
                }
                dataSet.Tables.Add(table);
                return table.Rows.Count;
            }
        }

        /// <summary>
        /// Gives each '?' its position, as '?1', '?2' and so on, since SQLite binds a nameless '?'
        /// by name alone.
        /// </summary>
        private static string Numbered(string sql)
        {
            string[] parts = sql.Split('?');
            StringBuilder numbered = new StringBuilder(parts[0]);
            for (int i = 1; i < parts.Length; i++)
            {
                numbered.Append("?" + i + parts[i]);
            }
            return numbered.ToString();
        }
    }
}
