/*
 * Records and erases rows of the HISTORY table in a SQL Server Compact database. Each public
 * method opens its own connection in the shared static fields, runs one command, and closes the
 * connection both on success and in the finally block. Any exception is shown through
 * MainWindow.Msg and is not passed back to the caller.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;

namespace DRAVOBEX
{
    static class DatabaseHistory
    {
        private static string ConnectionString = "Data Source=DATA\\DATABASE\\SCHOOL_DATABASE.sdf;PWD=YOUR_DATABASE_PASSWORD";

        private static SqlCeDataAdapter Adapter = null;
        private static SqlCeConnection Connection = null;
        private static SqlCeCommand Command = null;
        private static DataTable Table = null;

        public static void AddDatabaseHistory(string Activity)
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                // No column list is given, so the three values fill the table's columns in their
                // declared order: date, activity, user name.
                Command = new SqlCeCommand("INSERT INTO HISTORY VALUES(@Date, @Activity, @UserName)", Connection);
                // The date is stored as text in the current culture's format, not as a DateTime
                // value.
                Command.Parameters.AddWithValue("@Date", DateTime.Now.ToString());
                Command.Parameters.AddWithValue("@Activity", Activity ?? "");
                // Concatenating with an empty string turns a null user name into an empty string.
                Command.Parameters.AddWithValue("@UserName", "" + LogInPage.UserName);

                Command.ExecuteNonQuery();

                Connection.Close();
            }
            catch (Exception ex)
            {
                MainWindow.Msg(ex.Message);
            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
        }

        public static void ClearDataBaseHistory()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                // Removes every history row, since the statement has no condition.
                Command = new SqlCeCommand("DELETE FROM HISTORY", Connection);

                Command.ExecuteNonQuery();

                Connection.Close();
            }
            catch (Exception ex)
            {
                MainWindow.Msg(ex.Message);
            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
        }
        
        
    }
}
