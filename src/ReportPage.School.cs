namespace DRAVOBEX
{
    using System;

    using System.Data;
    using System.Data.SqlServerCe;

    using Microsoft.Reporting.WinForms;

    /// <summary>
    /// The school screen's reports (HomePage). They read the school database that HomePage uses,
    /// so FillAndSet, which lists columns from MainData.sdf, is not called and Go does nothing.
    /// </summary>
    public partial class ReportPage
    {
        private static String SchoolConnectionString = "Data Source=DATA\\DATABASE\\SCHOOL_DATABASE.sdf;PWD=YOUR_DATABASE_PASSWORD";

        public void ShowStudentsReport()
        {
            ShowSchoolReport("STUDENTS", "Students");
        }

        public void ShowTeachersReport()
        {
            ShowSchoolReport("TEACHERS", "Teachers");
        }

        /// <summary>
        /// TableName is both the table and the report data source name; Report is the report file
        /// name without extension.
        /// </summary>
        private void ShowSchoolReport(string TableName, string Report)
        {
            try
            {
                Connection = new SqlCeConnection(SchoolConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT * FROM " + TableName, Connection);

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource(TableName, Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\" + Report + ".rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                this.ShowDialog();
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
