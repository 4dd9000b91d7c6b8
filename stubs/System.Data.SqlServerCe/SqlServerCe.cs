// A replacement of SQL Server Compact's ADO.NET provider (System.Data.SqlServerCe) over SQLite,
// through Microsoft.Data.Sqlite. It holds only the members that the program calls, and keeps the
// SQL Server Compact behaviour that its callers rely on: the database file must exist, Fill opens
// and closes a closed connection, CAST(... AS MONEY) reads "$1,500.50" as 1500.5 and fails with a
// message that contains "Expression", a duplicate key fails with "A duplicate value",
// INFORMATION_SCHEMA.COLUMNS lists a table's columns, Close() lets go of the file (no pooling), and
// a float parameter is stored as typed (12.3f as 12.3, not 12.300000190734863).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection
    {
        internal readonly SqliteConnection Inner;

        /// <summary>
        /// Takes the Data Source of a SQL Server Compact connection string, relative to the current
        /// folder; the password is ignored.
        /// </summary>
        public SqlCeConnection(string connectionString)
        {
            string dataSource = "";
            foreach (string part in connectionString.Split(';'))
            {
                int equals = part.IndexOf('=');
                if (equals > 0 && part.Substring(0, equals).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                {
                    dataSource = part.Substring(equals + 1).Trim().Replace('\\', Path.DirectorySeparatorChar);
                }
            }
            // ReadWrite, not ReadWriteCreate: a missing database file fails instead of being made.
            Inner = new SqliteConnection(new SqliteConnectionStringBuilder
            {
                DataSource = dataSource,
                Mode = SqliteOpenMode.ReadWrite,
                Pooling = false
            }.ToString());
        }

        public ConnectionState State
        {
            get { return Inner.State; }
        }

        public void Open()
        {
            Inner.Open();
            Inner.CreateFunction<object, object>("SQLCE_MONEY", ToMoney);
        }

        public void Close()
        {
            Inner.Close();
        }

        /// <summary>
        /// The MONEY cast of SQL Server Compact: "$1,500.50" gives 1500.5, and text that is no amount
        /// fails with a message that contains "Expression".
        /// </summary>
        private static object ToMoney(object value)
        {
            string text = value as string;
            if (text == null)
            {
                return value;
            }
            decimal amount;
            if (!decimal.TryParse(text.Trim().Replace("$", ""), NumberStyles.Currency, CultureInfo.InvariantCulture, out amount))
            {
                throw new FormatException("The data type cannot be converted to money. [ Expression = " + text + " ]");
            }
            return (double)amount;
        }
    }

    public sealed class SqlCeCommand
    {
        private static readonly Regex MoneyCast = new Regex(@"CAST\s*\(\s*(@\w+)\s+AS\s+MONEY\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex SchemaColumns = new Regex(@"SELECT\s+COLUMN_NAME\s+FROM\s+INFORMATION_SCHEMA\.COLUMNS\s+WHERE\s+TABLE_NAME\s*=\s*(@\w+)", RegexOptions.IgnoreCase);

        internal readonly SqliteCommand Inner;
        internal readonly SqlCeConnection Connection;

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            commandText = MoneyCast.Replace(commandText, "SQLCE_MONEY($1)");
            commandText = SchemaColumns.Replace(commandText, "SELECT name AS COLUMN_NAME FROM pragma_table_info($1) ORDER BY cid");
            Connection = connection;
            Inner = new SqliteCommand(commandText, connection.Inner);
        }

        public SqliteParameterCollection Parameters
        {
            get { return Inner.Parameters; }
        }

        /// <summary>
        /// Null when no row matches, DBNull for a NULL value.
        /// </summary>
        public object ExecuteScalar()
        {
            return Run(Inner.ExecuteScalar);
        }

        public int ExecuteNonQuery()
        {
            return Run(Inner.ExecuteNonQuery);
        }

        internal T Run<T>(Func<T> execute)
        {
            // A float is bound as the double of its shortest round-trip text, as a real column keeps it.
            foreach (SqliteParameter parameter in Inner.Parameters)
            {
                if (parameter.Value is float)
                {
                    parameter.Value = double.Parse(((float)parameter.Value).ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }
            }
            try
            {
                return execute();
            }
            catch (SqliteException error) when (error.SqliteExtendedErrorCode == 1555 || error.SqliteExtendedErrorCode == 2067)
            {
                // SQLITE_CONSTRAINT_PRIMARYKEY and SQLITE_CONSTRAINT_UNIQUE
                throw new DataException("A duplicate value cannot be inserted into a unique index. [ " + error.Message + " ]", error);
            }
        }
    }

    public sealed class SqlCeDataAdapter
    {
        private readonly SqlCeCommand Command;

        public SqlCeDataAdapter(SqlCeCommand selectCommand)
        {
            Command = selectCommand;
        }

        public int Fill(DataSet dataSet, string srcTable)
        {
            DataTable table = dataSet.Tables.Contains(srcTable) ? dataSet.Tables[srcTable] : dataSet.Tables.Add(srcTable);
            return Fill(table);
        }

        /// <summary>
        /// Opens a closed connection and closes it again when done. A column takes the type that all
        /// of its values share, and object where they differ.
        /// </summary>
        public int Fill(DataTable dataTable)
        {
            bool wasClosed = Command.Connection.State == ConnectionState.Closed;
            if (wasClosed)
            {
                Command.Connection.Open();
            }
            try
            {
                using (SqliteDataReader reader = Command.Run(Command.Inner.ExecuteReader))
                {
                    var rows = new List<object[]>();
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        rows.Add(values);
                    }
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        if (dataTable.Columns.Contains(reader.GetName(i)))
                        {
                            continue;
                        }
                        Type type = null;
                        foreach (object[] row in rows)
                        {
                            if (row[i] != DBNull.Value)
                            {
                                type = type == null || type == row[i].GetType() ? row[i].GetType() : typeof(object);
                            }
                        }
                        dataTable.Columns.Add(reader.GetName(i), type ?? typeof(string));
                    }
                    dataTable.BeginLoadData();
                    foreach (object[] row in rows)
                    {
                        dataTable.LoadDataRow(row, true);
                    }
                    dataTable.EndLoadData();
                    return rows.Count;
                }
            }
            finally
            {
                if (wasClosed)
                {
                    Command.Connection.Close();
                }
            }
        }
    }
}
