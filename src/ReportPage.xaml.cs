/*
 * Loads rows from tables of a SQL Server Compact database into a DataTable, binds them to a local
 * RDLC report in the window's ReportViewer, and shows the window as a modal dialog. Each public
 * Show method follows the same sequence: open a connection, select all rows, reset the viewer, add
 * a data source named after the table, point the viewer at a report file under Data\Reports,
 * refresh, close the connection, then call FillAndSet before ShowDialog. FillAndSet loads the
 * table's column names into ColumnComboBox and remembers the table, data source and report names.
 * ShowSpecialReport reuses those names when the Go button filters the same report with a LIKE
 * search. The connection, command, adapter and table are static fields that each method
 * overwrites, and every method reports failures through MainWindow.Msg instead of throwing.
 */
namespace DRAVOBEX
{
    using System;

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    using System.Data;
    using System.Data.SqlServerCe;

    using Microsoft.Reporting.WinForms;
    using Microsoft.Win32;

    public partial class ReportPage : System.Windows.Window
    {
        /// <summary>
        /// Every method builds a fresh SqlCeConnection from this one string. The database file is
        /// given by a relative path, and the report files are also loaded from relative paths under
        /// Data\Reports.
        /// </summary>
        private static String ConnectionString = @"Data Source=Data\DataBases\MainData.sdf;PWD=YOUR_DB_PASSWORD";

        /// <summary>
        /// These four fields are static, so all ReportPage instances share them. Each method
        /// replaces them with new objects instead of reusing earlier ones, and the finally blocks
        /// test whichever connection the field holds when they run.
        /// </summary>
        private static SqlCeDataAdapter Adapter = null;
        private static SqlCeConnection Connection = null;
        private static SqlCeCommand Command = null;

        private static DataTable Table = null;

        /// <summary>
        /// Set by FillAndSet and read by ShowSpecialReport: the table to filter, the data source
        /// name the report expects, and the report file name without the .rdlc extension. They stay
        /// null until FillAndSet succeeds at least once on this instance.
        /// </summary>
        private string MY_TABLE;
        private string MY_TABLE_SOURCE;
        private string MY_REPORT;
        /// <summary>
        /// Initializes a new instance of the ReportPage class.
        /// </summary>
        public ReportPage()
        {
            InitializeComponent();
        }

        /// <summary>
        ///  Loaded Event
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        

        /// <summary>
        /// Shows the whole HISTORY table with History.rdlc. Unlike the other Show methods it does
        /// not call FillAndSet, so no column names are loaded into the search box for this report.
        /// </summary>
        public void ShowDataBaseHistory()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                // The connection is opened explicitly so that it stays open until the Close below.
                // A DataAdapter would otherwise open and close a closed connection on its own
                // during Fill.
                Connection.Open();

                Command = new SqlCeCommand("SELECT * FROM HISTORY", Connection);

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                // Fill reads every row into memory, so the connection is no longer needed once the
                // report is refreshed and can be closed before the dialog is shown.
                Adapter.Fill(Table);

                // Reset clears the previous report definition and data sources, so the source
                // added next does not pile up on one left by an earlier report in this viewer.
                ReportViewer.Reset();
                // The data source name has to match the dataset name defined inside the RDLC file;
                // here it is HISTORY, the same as the table name.
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("HISTORY", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\History.rdlc";
                // Percent mode scales the page by the viewer's ZoomPercent value instead of
                // fitting it to the page width or the whole page.
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                // ShowDialog blocks until the window closes, and while it is open the Go button
                // can run ShowSpecialReport on this same window. A WPF window that has been closed
                // cannot be shown again, so each instance serves one report and a repeated call
                // ends in the catch below.
                this.ShowDialog();
            }
            catch (Exception ex)
            {
                // Any failure, including a missing database or report file, is shown as a message
                // and not rethrown, so callers cannot tell whether the report opened.
                MainWindow.Msg(ex.Message);
            }
            finally
            {
                // On the success path the connection was already closed above, so this branch acts
                // only when an exception left it open.
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
        }


        /// <summary>
        /// Deletes every row of HISTORY with no confirmation and without showing the window; on
        /// success nothing is reported back to the caller.
        /// </summary>
        public void ClearDataBaseHistory()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("DELETE FROM HISTORY", Connection);
                // ExecuteNonQuery returns the number of deleted rows, which is ignored here;
                // deleting from an already empty table is not an error.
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

        /// <summary>
        /// TableName is the table whose column names fill the combo box, DataSourceName the report
        /// data source name, and ReportName the report file name without extension. All three are
        /// kept for ShowSpecialReport.
        /// </summary>
        private void FillAndSet(string TableName, string DataSourceName, string ReportName)
        {
            try
            {
                // The connection is never opened here. Fill opens a closed connection for its own
                // use and closes it again, so the finally below normally finds it closed.
                Connection = new SqlCeConnection(ConnectionString);

                // The table name is passed as a parameter against the schema view, so only the
                // columns of an existing table come back. An unknown name gives an empty list
                // instead of an error.
                Command = new SqlCeCommand("SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME=@TableName", Connection);
                Command.Parameters.AddWithValue("@TableName", TableName);

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                // The result has a single column, so the inner loop adds one column name per row,
                // in the order the schema view returns them. The names are appended to whatever
                // ColumnComboBox already holds.
                foreach (DataRow Row in Table.Rows)
                    foreach (DataColumn Column in Table.Columns)
                        ColumnComboBox.Items.Add(Row[Column]);
                // These are set only after the column list has loaded. If Fill throws, the
                // previous values stay in place and ShowSpecialReport keeps using them.
                MY_TABLE = TableName;
                MY_TABLE_SOURCE = DataSourceName;
                MY_REPORT = ReportName;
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

        /// <summary>
        /// Reruns the current report on the rows of MY_TABLE whose chosen column contains the typed
        /// text anywhere. It refreshes the viewer in place and does not open another dialog.
        /// </summary>
        private void ShowSpecialReport()
        {
            try
            {

                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                // A column name cannot be a parameter, so it is placed in square brackets with any
                // closing bracket doubled. This keeps a name such as Reg No, or one that contains
                // ], as a single identifier. The table name is the MY_TABLE value stored by
                // FillAndSet.
                Command = new SqlCeCommand("SELECT * FROM " + MY_TABLE + " WHERE [" + ColumnComboBox.Text.Replace("]", "]]") + "]   LIKE  @Field", Connection);
                // The search text is a parameter wrapped in percent signs, so it matches anywhere
                // in the value. Typing AB with column Reg No gives WHERE [Reg No] LIKE '%AB%',
                // which keeps a row such as XAB12. A % or _ typed by the user still acts as a LIKE
                // wildcard.
                Command.Parameters.AddWithValue("@Field", "%" + FieldTextBox.Text + "%");

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                // A null data source name becomes an empty string, because the names are only set
                // once FillAndSet has succeeded.
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource(MY_TABLE_SOURCE ?? "", Table));
                // The report path is rebuilt from MY_REPORT, so the filtered view uses the same
                // layout as the report that opened the window, for example
                // Data\Reports\Vehicles.rdlc.
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\" + MY_REPORT + ".rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;


                ReportViewer.RefreshReport();
                Connection.Close();
            }
            catch (Exception ex)
            {
                MainWindow.Msg(ex.Message);
            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                    Connection.Close();
            }
        }

        

        /// <summary>
        /// Filtering runs only when both a column and a search text are given. If either is empty,
        /// the click does nothing and shows no message.
        /// </summary>
        private void GoButton_Click(object sender, RoutedEventArgs e)
        {
            if (ColumnComboBox.Text != "" && FieldTextBox.Text != "")
            {
                this.ShowSpecialReport();
            }
        }

        /// <summary>
        /// Shows all VEHICLES rows with Vehicles.rdlc and prepares the search box for that table.
        /// The methods that follow repeat this exact sequence, each with a different table, data
        /// source name and report file.
        /// </summary>
        public void ShowVehiclesReport()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                
                Command = new SqlCeCommand("SELECT * FROM VEHICLES", Connection);
               
                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();

                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("VEHICLES", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\Vehicles.rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                // FillAndSet runs after the report is refreshed and before the modal dialog opens,
                // so the column list is ready by the time the user can click Go. It also replaces
                // the static Connection with its own, and the finally below then checks that one.
                this.FillAndSet("VEHICLES","VEHICLES","Vehicles");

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

        /// <summary>
        /// Same sequence for DRIVERS with Drivers.rdlc. The names passed to FillAndSet match the
        /// ones used here, so a Go search keeps the same layout.
        /// </summary>
        public void ShowDriversReport()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                
                Command = new SqlCeCommand("SELECT * FROM DRIVERS", Connection);
               
                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("DRIVERS", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\Drivers.rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                this.FillAndSet("DRIVERS", "DRIVERS", "Drivers");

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

        /// <summary>
        /// Same sequence for VENDORS with Vendors.rdlc; Go then searches the VENDORS columns.
        /// </summary>
        public void ShowVendorsReport()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                
                Command = new SqlCeCommand("SELECT * FROM VENDORS", Connection);
               
                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("VENDORS", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\Vendors.rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                this.FillAndSet("VENDORS", "VENDORS", "Vendors");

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

        /// <summary>
        /// Same sequence for SERVICES with Services.rdlc; Go then searches the SERVICES columns.
        /// </summary>
        public void ShowServicesReport()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT * FROM SERVICES", Connection);

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("SERVICES", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\Services.rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                this.FillAndSet("SERVICES", "SERVICES", "Services");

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

        /// <summary>
        /// Same sequence for TRIP_HISTORY. The report file name drops the underscore, as
        /// TripHistory.rdlc, and FillAndSet receives that form as the report name.
        /// </summary>
        public void ShowTripHistoryReport()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT * FROM TRIP_HISTORY", Connection);

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("TRIP_HISTORY", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\TripHistory.rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                this.FillAndSet("TRIP_HISTORY", "TRIP_HISTORY", "TripHistory");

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

        /// <summary>
        /// Same sequence for EXPENSE with Expense.rdlc; Go then searches the EXPENSE columns.
        /// </summary>
        public void ShowExpenseReport()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT * FROM EXPENSE", Connection);

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("EXPENSE", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\Expense.rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                this.FillAndSet("EXPENSE", "EXPENSE", "Expense");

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

        /// <summary>
        /// Same sequence for DIESEL_IN with DieselIn.rdlc. The table and data source keep the
        /// underscore while the report name does not.
        /// </summary>
        public void ShowDieselInReport()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT * FROM DIESEL_IN", Connection);

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("DIESEL_IN", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\DieselIn.rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                this.FillAndSet("DIESEL_IN", "DIESEL_IN", "DieselIn");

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

        /// <summary>
        /// Same sequence for DIESEL_OUT with DieselOut.rdlc, mirroring ShowDieselInReport.
        /// </summary>
        public void ShowDieselOutReport()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT * FROM DIESEL_OUT", Connection);

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("DIESEL_OUT", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\DieselOut.rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                this.FillAndSet("DIESEL_OUT", "DIESEL_OUT", "DieselOut");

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





        /// <summary>
        /// Shows VEHICLES_DETAILS with RegistrationCard.rdlc. This method and the seven after it,
        /// up to ShowSumatraReport, all read the whole VEHICLES_DETAILS table under the data source
        /// name VEHICLES_DETAILS. They differ only in the report file, so a change to that table
        /// affects all eight layouts.
        /// </summary>
        public void ShowRegistartionCardReport()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT * FROM VEHICLES_DETAILS", Connection);

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("VEHICLES_DETAILS", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\RegistrationCard.rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                this.FillAndSet("VEHICLES_DETAILS", "VEHICLES_DETAILS", "RegistrationCard");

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

        /// <summary>
        /// Same VEHICLES_DETAILS rows rendered with C32.rdlc; Go searches the same columns as the
        /// registration card report.
        /// </summary>
        public void ShowC32Report()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT * FROM VEHICLES_DETAILS", Connection);

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("VEHICLES_DETAILS", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\C32.rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                this.FillAndSet("VEHICLES_DETAILS", "VEHICLES_DETAILS", "C32");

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

        /// <summary>
        /// Same VEHICLES_DETAILS rows rendered with Insurance.rdlc.
        /// </summary>
        public void ShowInsuranceReport()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT * FROM VEHICLES_DETAILS", Connection);

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("VEHICLES_DETAILS", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\Insurance.rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                this.FillAndSet("VEHICLES_DETAILS", "VEHICLES_DETAILS", "Insurance");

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

        /// <summary>
        /// Same VEHICLES_DETAILS rows rendered with CalibrationChart.rdlc.
        /// </summary>
        public void ShowCalibartionChartReport()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT * FROM VEHICLES_DETAILS", Connection);

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("VEHICLES_DETAILS", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\CalibrationChart.rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                this.FillAndSet("VEHICLES_DETAILS", "VEHICLES_DETAILS", "CalibrationChart");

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

        /// <summary>
        /// Same VEHICLES_DETAILS rows rendered with Calibration.rdlc, a separate file from the
        /// calibration chart layout.
        /// </summary>
        public void ShowCalibrationReport()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT * FROM VEHICLES_DETAILS", Connection);

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("VEHICLES_DETAILS", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\Calibration.rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                this.FillAndSet("VEHICLES_DETAILS", "VEHICLES_DETAILS", "Calibration");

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

        /// <summary>
        /// Same VEHICLES_DETAILS rows rendered with CoverNote.rdlc.
        /// </summary>
        public void ShowCoverNoteReport()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT * FROM VEHICLES_DETAILS", Connection);

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("VEHICLES_DETAILS", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\CoverNote.rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                this.FillAndSet("VEHICLES_DETAILS", "VEHICLES_DETAILS", "CoverNote");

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

        /// <summary>
        /// Same VEHICLES_DETAILS rows rendered with MotorVehicle.rdlc.
        /// </summary>
        public void ShowMotorVehicleReport()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT * FROM VEHICLES_DETAILS", Connection);

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("VEHICLES_DETAILS", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\MotorVehicle.rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                this.FillAndSet("VEHICLES_DETAILS", "VEHICLES_DETAILS", "MotorVehicle");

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

        /// <summary>
        /// Same VEHICLES_DETAILS rows rendered with Sumatra.rdlc, the last of the eight reports
        /// built on that table.
        /// </summary>
        public void ShowSumatraReport()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT * FROM VEHICLES_DETAILS", Connection);

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("VEHICLES_DETAILS", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\Sumatra.rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                this.FillAndSet("VEHICLES_DETAILS", "VEHICLES_DETAILS", "Sumatra");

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



        /// <summary>
        /// Same sequence for TIRE_IN with TireIn.rdlc; Go then searches the TIRE_IN columns.
        /// </summary>
        public void ShowTireInReport()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT * FROM TIRE_IN", Connection);

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("TIRE_IN", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\TireIn.rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                this.FillAndSet("TIRE_IN", "TIRE_IN", "TireIn");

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

        /// <summary>
        /// Same sequence for TIRE_OUT with TireOut.rdlc, mirroring ShowTireInReport.
        /// </summary>
        public void ShowTireOutReport()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT * FROM TIRE_OUT", Connection);

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("TIRE_OUT", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\TireOut.rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                this.FillAndSet("TIRE_OUT", "TIRE_OUT", "TireOut");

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

        /// <summary>
        /// Same sequence for SPARE_IN with SpareIn.rdlc. This table also feeds the received
        /// quantities in ShowSpareSummaryReport.
        /// </summary>
        public void ShowSpareInReport()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT * FROM SPARE_IN", Connection);

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("SPARE_IN", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\SpareIn.rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                this.FillAndSet("SPARE_IN", "SPARE_IN", "SpareIn");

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

        /// <summary>
        /// Same sequence for SPARE_OUT with SpareOut.rdlc. This table also feeds the issued
        /// quantities in ShowSpareSummaryReport.
        /// </summary>
        public void ShowSpareOutReport()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT * FROM SPARE_OUT", Connection);

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("SPARE_OUT", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\SpareOut.rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                this.FillAndSet("SPARE_OUT", "SPARE_OUT", "SpareOut");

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

        /// <summary>
        /// Empties the SPARE_SUMMARY table, builds a per-part stock summary in it and shows it; the
        /// rows stay until the next summary, so Go can filter them. Only descriptions found in
        /// SPARE_IN get a row, so a part that appears only in SPARE_OUT is not listed.
        /// </summary>
        public void ShowSpareSummaryReport()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                // Clearing the table first means each run rebuilds the summary from scratch.
                // Without this step, rows from earlier runs would remain beside the new ones.
                Command = new SqlCeCommand("DELETE FROM  SPARE_SUMMARY", Connection);
                Command.ExecuteNonQuery();

                // DISTINCT gives one row per description, so each part is summed only once.
                Command = new SqlCeCommand("SELECT DISTINCT(Description) FROM SPARE_IN", Connection);

                Table = new DataTable();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(Table);


                // The result has one column, so the inner loop body runs once per distinct
                // description. Every query below runs on the single connection opened above.
                foreach (DataRow Row in Table.Rows)
                    foreach (DataColumn Column in Table.Columns)
                    {
                        int In;
                        int Out;
                        int Total;

                        try
                        {
                            // SUM over no matching rows, or over only NULL quantities, returns
                            // DBNull. Its text is empty, so int.Parse throws and the catch counts
                            // it as 0. A sum that is not a whole number or that exceeds the int
                            // range also ends as 0.
                            Command = new SqlCeCommand("SELECT SUM(Quantity) FROM SPARE_IN WHERE Description=@Description", Connection);
                            Command.Parameters.AddWithValue("@Description", Row[Column].ToString());
                            In = int.Parse(Command.ExecuteScalar().ToString());
                        }
                        catch (Exception e)
                        {
                            // Any failure of the received query is swallowed here and counted as
                            // nothing received, so the part still gets a summary row.
                            In = 0;
                        }

                        try
                        {
                            // A part that was received but never issued reaches the catch below
                            // with Out = 0, so its total equals its received quantity.
                            Command = new SqlCeCommand("SELECT SUM(Quantity) FROM SPARE_OUT WHERE Description=@Description", Connection);
                            Command.Parameters.AddWithValue("@Description", Row[Column].ToString());
                            Out = int.Parse(Command.ExecuteScalar().ToString());
                        }
                        catch (Exception e)
                        {
                            Out = 0;
                        }

                        // The total can be negative when more was issued than received. For
                        // example, 15 received (10 + 5) and 20 issued give Total = -5, while 15
                        // and 4 give 11.
                        Total = In - Out;

                        // VALUES without a column list relies on SPARE_SUMMARY having exactly four
                        // columns in this order: description, received, issued, total.
                        Command = new SqlCeCommand("INSERT INTO SPARE_SUMMARY VALUES(@Description,@In,@Out,@Total)", Connection);
                        Command.Parameters.AddWithValue("@Description", Row[Column].ToString());
                        // The numbers are passed as strings, so the database converts them to the
                        // column types on insert.
                        Command.Parameters.AddWithValue("@In", In.ToString());
                        Command.Parameters.AddWithValue("@Out", Out.ToString());
                        Command.Parameters.AddWithValue("@Total", Total.ToString());
                        Command.ExecuteNonQuery();
                    }

                // The summary is read back from the table rather than built from the loop's
                // values, so the report and a later Go search see the same rows.
                Command = new SqlCeCommand("SELECT * FROM SPARE_SUMMARY", Connection);

                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);

                ReportViewer.Reset();
                ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("SPARE_SUMMARY", Table));
                ReportViewer.LocalReport.ReportPath = @"Data\Reports\SpareSummary.rdlc";
                ReportViewer.ZoomMode = ZoomMode.Percent;

                ReportViewer.RefreshReport();

                Connection.Close();

                // FillAndSet lists the SPARE_SUMMARY columns, so the search box offers the
                // summary's own columns rather than those of SPARE_IN or SPARE_OUT.
                this.FillAndSet("SPARE_SUMMARY", "SPARE_SUMMARY", "SpareSummary");

                this.ShowDialog();
            }
            catch (Exception ex)
            {
                // The delete and each insert run as separate commands. A failure partway through
                // the loop therefore leaves SPARE_SUMMARY holding only the rows inserted before
                // the error.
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
