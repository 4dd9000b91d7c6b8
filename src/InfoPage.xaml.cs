/*
 * Shows a modal report window with one record and its photo, read from a table the caller names.
 * ShowInfoReport reads the record's photo file name and loads the whole row into a DataTable. It
 * passes that table to the ReportViewer as the INFO data source, adds a PhotoPath parameter, and
 * then opens the dialog. The database objects are static, so every InfoPage instance shares them.
 */
using System;
using System.Data.SqlServerCe;
using System.Data;
using Microsoft.Reporting.WinForms;

namespace DRAVOBEX
{
    public partial class InfoPage
    {
        private static SqlCeDataAdapter Adapter = null;
        private static SqlCeConnection Connection = null;
        private static SqlCeCommand Command = null;
        private static DataTable Table = null;

        private string ConnectionString = "Data Source=DATA\\DATABASE\\SCHOOL_DATABASE.sdf;PWD=YOUR_DATABASE_PASSWORD";

        public InfoPage()
        {
            InitializeComponent();
        }

        private void InfoPage__Loaded(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Returns the directory part of the running assembly's CodeBase, or an empty string if
        /// that lookup throws.
        /// </summary>
        public static string GetApplicationFolder()
        {
            try
            {
                return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
            }
            catch (Exception) { return ""; }
            finally { }
        }

        public void ShowInfoReport(string Id, string TableName)
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                string PhotoName;
                // A table name can't be a parameter, so it is wrapped in brackets with each
                // closing bracket doubled; for example Stu]dent becomes [Stu]]dent].
                string QuotedTableName = "[" + TableName.Replace("]", "]]") + "]";

                Command = new SqlCeCommand("SELECT PhotoName FROM " + QuotedTableName + " WHERE Id=@Id", Connection);
                Command.Parameters.AddWithValue("@Id", Id);
                // If no row matches, ExecuteScalar returns null and ToString throws, so the catch
                // shows the message and no dialog opens.
                PhotoName = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT * FROM " + QuotedTableName + " WHERE Id=@Id", Connection);
                Command.Parameters.AddWithValue("@Id", Id);

                Adapter = new SqlCeDataAdapter(Command);
                Table = new DataTable();

                Adapter.Fill(Table);

                

                // Reset clears the viewer before the data source is added, so sources from an
                // earlier call are not kept.
                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("INFO", Table));
                ReportViewer.LocalReport.ReportPath = "DATA\\REPORTS\\Info.rdlc";

                // External images must be enabled so the report can load the photo from the file
                // path given in PhotoPath.
                ReportViewer.LocalReport.EnableExternalImages = true;
                ReportParameter rp = new ReportParameter();

                rp.Name = "PhotoPath";
                rp.Values.Add(GetApplicationFolder() + "\\DATA\\DATABASE\\PHOTOS\\" + PhotoName);
                ReportViewer.LocalReport.SetParameters(new ReportParameter[] { rp });
                ReportViewer.ZoomMode = ZoomMode.FullPage;
                ReportViewer.RefreshReport();

                // The connection is closed before ShowDialog, which blocks until the window is
                // closed.
                Connection.Close();

                // For example, a TableName of Student gives the header STUDENT INFORMATION.
                InfoGroupBox.Header = TableName.ToUpper() + " INFORMATION";

                ShowDialog();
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
