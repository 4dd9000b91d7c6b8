/*
 * Hosts a frame, HomeFrame, that the menu and operation buttons fill with a new page on each
 * click, while the report buttons create a ReportPage and call one of its Show methods directly.
 * Static helpers, callable from other pages, show a modal message, check a table's row count
 * against a trial limit, append a row to the HISTORY table and print a grid or image. Backup and
 * restore copy the database file and the Photos folder between Data\DataBases and a folder the
 * user picks, each only after a confirmation dialog and a folder dialog both return OK. The static
 * Connection and Command fields are reassigned by every helper call, so they hold only the most
 * recent call's objects.
 */
using System;
using System.IO;
using System.Windows;
using System.Data.SqlServerCe;
using System.Windows.Controls;
using System.ComponentModel;
using System.Diagnostics;
using System.Data;
using System.Windows.Annotations;
using System.Windows.Ink;

namespace DRAVOBEX
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    /// 
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The data source is a relative path, so the database is found from the process's current
        /// directory; backup and restore read and write the same relative Data\DataBases folder.
        /// </summary>
        private static string ConnectionString = @"Data Source=Data\DataBases\MainData.sdf;Password=YOUR_DATABASE_PASSWORD";
        private static SqlCeDataAdapter Adapter = null;
        /// <summary>
        /// Replaced with a new connection by each call to AllertTrial or AddHistory; the finally
        /// blocks there close whatever this field holds at that moment.
        /// </summary>
        private static SqlCeConnection Connection = null;
        private static SqlCeCommand Command = null;
        private static DataTable Table = null;
        /// <summary>
        /// While true, AllertTrial stops a table from growing past 10 rows; while false,
        /// AllertTrial skips the count and always returns false.
        /// </summary>
        private static bool Trial = true;

        public MainWindow()
        {
            InitializeComponent();
        }

        #region  REPORTS
        
        /// <summary>
        /// Blocks until the DratevanInfo dialog is closed. Every catch block in this window reports
        /// through here, so errors appear as a dialog and do not propagate to the caller.
        /// </summary>
        public static void Msg(string msg)
        {
            DratevanInfo info = new DratevanInfo();
            info.MessageTextBlock.Text = msg;
            info.ShowDialog();
        }

        /// <summary>
        /// Returns true when the caller should refuse to add a record, which happens only when
        /// Trial is set and the named table already has 10 or more rows. For example, 9 rows gives
        /// false so a tenth may be added, and 10 rows gives true plus a message. Any error is shown
        /// and returns false, so the add goes ahead. The parameter hides the static Table field
        /// inside this method.
        /// </summary>
        public static bool AllertTrial(string Table)
        {
            try
            {
              if(Trial)
              {
                int TotalRecords;
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                // The table name is placed directly into the SQL text, so the caller must pass a
                // bare table name rather than a value.
                Command = new SqlCeCommand("SELECT COUNT(*) FROM  " + Table, Connection);
                // The scalar is turned into text and parsed back, so the COUNT(*) result ends up
                // as an int whatever numeric type the provider returns.
                TotalRecords = int.Parse(Command.ExecuteScalar().ToString());
                Connection.Close();

                if (TotalRecords >= 10)
                {
                    Msg("YOU CAN NOT ADD MORE THAN 10 RECORDS IN TRIAL VERSION");  
                    return true;
                }
               return false;
               }
               return false;
            }
            catch (Exception F)
            {
                Msg(F.Message);
                return false;
            }
            finally { if (Connection.State == ConnectionState.Open) { Connection.Close(); } }
        }

        /// <summary>
        /// Inserts one HISTORY row without a column list, so the table's columns must be in the
        /// order time, activity, user. Failures are shown in a dialog and not rethrown, so callers
        /// carry on even when no history row was written.
        /// </summary>
        public static void AddHistory(string Activity)
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                Command = new SqlCeCommand(@"INSERT INTO HISTORY VALUES(@Time, @Activity, @User)", Connection);
                // The time is stored as text in the current culture's format, not as a date value.
                Command.Parameters.AddWithValue("@Time", DateTime.Now.ToString());
                // A null activity is stored as an empty string.
                Command.Parameters.AddWithValue("@Activity", Activity ?? "");
                // Concatenating with an empty string turns a null UserName into an empty string
                // rather than passing null.
                Command.Parameters.AddWithValue("@User", "" + LogInPage.UserName);
                Command.ExecuteNonQuery();
                Connection.Close();
            }
            catch (Exception t)
            {
                Msg(t.Message);
            }
            finally { if (Connection.State == ConnectionState.Open) { Connection.Close(); } }
        }

        /// <summary>
        /// Does nothing if the print dialog is cancelled. Otherwise it measures and arranges the
        /// grid itself to fill the printable area inside the margins, so its layout is recomputed
        /// for the page size, then prints it with Message as the job description.
        /// </summary>
        public static void Print(Grid Grid, string Message)
        {
            try
            {
                PrintDialog printdialog = new PrintDialog();
                if (printdialog.ShowDialog() == true)
                {
                    const int margin = 50;
                    // 50 units are taken off each side of the width and of the height, so the grid
                    // placed 50 in from the corner ends 50 before the page's edges. For example, a
                    // printable width of 816 gives 716.
                    Size sz = new Size(printdialog.PrintableAreaWidth - margin * 2,
                    printdialog.PrintableAreaHeight - margin * 2);
                    Grid.Measure(sz);
                    Grid.Arrange(new Rect(margin, margin, sz.Width, sz.Height));
                    printdialog.PrintVisual(Grid, Message);
                }
            }
            catch(Exception Error) { Msg(Error.Message); }
            finally { }
        }

        /// <summary>
        /// Same steps as Print, applied to an Image: cancel does nothing, and the image is measured
        /// and arranged into the printable area less 50 units on every side before it is printed.
        /// </summary>
        public static void PrintImage(Image Image, string Message)
        {
            try
            {
                PrintDialog printdialog = new PrintDialog();
                if (printdialog.ShowDialog() == true)
                {
                    const int margin = 50;
                    Size sz = new Size(printdialog.PrintableAreaWidth - margin * 2,
                    printdialog.PrintableAreaHeight - margin * 2);
                    Image.Measure(sz);
                    Image.Arrange(new Rect(margin, margin, sz.Width, sz.Height));
                    printdialog.PrintVisual(Image, Message);
                }
            }
            catch (Exception Error) { Msg(Error.Message); }
            finally { }
        }

        #endregion

        #region FUNCTIONALITIES

        /// <summary>
        /// The main window closes first and the new login window is then shown.
        /// </summary>
        private void LogOutButton_Click(object sender, RoutedEventArgs e)
        {
            LogInPage Login = new LogInPage();
            Close();
            Login.Show();
        }

        /// <summary>
        /// Asks for confirmation, then a destination folder; cancelling either dialog leaves
        /// everything unchanged. Inside the chosen folder it creates "Your Backup Files" with a
        /// Photos subfolder and copies MainData.sdf and every photo file into them, overwriting
        /// files of the same name.
        /// </summary>
        private void BackupMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DratevanAlert Alert = new DratevanAlert();
                Alert.MessageTextBlock.Text = "This Operation will Copy Your Existing Database files. \nDo you want to continue ?";
                System.Windows.Forms.FolderBrowserDialog FolderDialog = new System.Windows.Forms.FolderBrowserDialog();
                
                FolderDialog.Description = "Please Select Location to Store your Backup Files";

                
                if (Alert.ShowDialog() == true)
                {
                    
                    if (FolderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        
                        DirectoryInfo DataDirectory = new DirectoryInfo(@"Data\DataBases");
                        DirectoryInfo BackupDirectory = new DirectoryInfo(FolderDialog.SelectedPath);
                        // CreateDirectory does nothing when the folder exists, so a second backup
                        // to the same place overwrites the first.
                        Directory.CreateDirectory(BackupDirectory + @"\Your Backup Files");
                        
                        FileInfo[] FileInfo = DataDirectory.GetFiles();
                        foreach (FileInfo Files in FileInfo)
                        {
                            // Only the file named MainData.sdf is copied; any other file in
                            // Data\DataBases is skipped.
                            if (Files.Name == "MainData.sdf")
                            {
                                Files.CopyTo(Path.Combine(BackupDirectory + @"\Your Backup Files", Files.Name), true);
                                
                            }
                        }
                        Directory.CreateDirectory(BackupDirectory + @"\Your Backup Files" + @"\Photos");
                        // GetFiles returns only the top-level files of Photos, so subfolders of
                        // Photos are not copied.
                        DataDirectory = new DirectoryInfo(@"Data\DataBases\Photos");
                        FileInfo = DataDirectory.GetFiles();
                        foreach (FileInfo Files in FileInfo)
                        {
                            Files.CopyTo(Path.Combine(BackupDirectory + @"\Your Backup Files" + @"\Photos", Files.Name), true);
                            
                        }
                        
                        // Logged only after both copies finish; an exception in either loop skips
                        // this entry and the success message and goes straight to the catch.
                        AddHistory("Created Backup");
                        Msg("Backup completed successfully\nKeep these backup files for future use");
                        
                    }

                }
                
               

            }
            catch (Exception Error) { Msg(Error.Message); }
            finally { }
           
        }

        /// <summary>
        /// The chosen folder must be the backup folder itself, holding MainData.sdf at its top
        /// level and a Photos subfolder, because files are read from SelectedPath and
        /// SelectedPath\Photos. Matching files in Data\DataBases are overwritten.
        /// </summary>
        private void RestoreMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DratevanAlert Alert = new DratevanAlert();
                Alert.MessageTextBlock.Text = "This Operation will Replace Your Existing Database files. \nDo you want to continue ?";
                System.Windows.Forms.FolderBrowserDialog FolderDialog = new System.Windows.Forms.FolderBrowserDialog();
                
                FolderDialog.Description = "Please Select Location of Your Backup Folder";

        
                if (Alert.ShowDialog() == true)
                {
                    
                        if (FolderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            
                            DirectoryInfo BackupDirectory = new DirectoryInfo(FolderDialog.SelectedPath);
                            DirectoryInfo DataDirectory = new DirectoryInfo(@"Data\DataBases");
                            FileInfo[] FileInfo = BackupDirectory.GetFiles();
                            foreach (FileInfo Files in FileInfo)
                            {
                                if (Files.Name == "MainData.sdf")
                                {
                                    Files.CopyTo(Path.Combine(DataDirectory.ToString(), Files.Name), true);
                                }
                            }
                            // If the backup has no Photos folder, GetFiles throws here and the
                            // error is shown, but MainData.sdf has already been replaced.
                            BackupDirectory = new DirectoryInfo(FolderDialog.SelectedPath + "\\Photos");
                            DataDirectory = new DirectoryInfo(@"Data\DataBases\Photos");
                            FileInfo = BackupDirectory.GetFiles();
                            foreach (FileInfo Files in FileInfo)
                            {
                                Files.CopyTo(Path.Combine(DataDirectory.ToString(), Files.Name), true);
                            }
                            // Written after the database file was replaced, so this entry lands in
                            // the restored database.
                            AddHistory("Restored Data");
                            Msg("Database restore completed successfully");
                        }
                    }
               
            }
            catch (Exception Error) { Msg(Error.Message); }
            finally { }

        }

        private void ContactsMenu_Click(object sender, RoutedEventArgs e)
        {
            // Each click creates a new page instance, so no page state survives leaving and
            // returning through the menu.
            HomeFrame.Navigate(new ContactsPage());
        }

        private void UserAccountsMenu_Click(object sender, RoutedEventArgs e)
        {
            HomeFrame.Navigate(new UserAccountsPage());
        }

        private void ViewHistoryMenu_Click(object sender, RoutedEventArgs e)
        {
            // The ReportPage is not placed in HomeFrame; the Show method is called on the new
            // instance and decides how the history is presented.
            ReportPage Report = new ReportPage();
            Report.ShowDataBaseHistory();
        }

        private void ClearHistoryMenu_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ClearDataBaseHistory();
        }

        private void HelpMenu_Click(object sender, RoutedEventArgs e)
        {
            HomeFrame.Navigate(new HelpPage());
        }

        private void HomePage_Closing(object sender, CancelEventArgs e)
        {

        }

        private void HomePage_Initialized(object sender, EventArgs e)
        {
            try
            {

            }
            catch (Exception DataBaseError) { Msg(DataBaseError.Message); }
            finally { }
        }

         #endregion
        #region  OPERATIONS

        private void VehiclesButton_Click(object sender, RoutedEventArgs e)
        {
            // Like the other operation buttons, this replaces the frame's content with a new page
            // on every click.
            HomeFrame.Navigate(new VehiclesPage());
        }

        private void DriversButton_Click(object sender, RoutedEventArgs e)
        {
            HomeFrame.Navigate(new DriversPage());
        }

        private void VendorsButton_Click(object sender, RoutedEventArgs e)
        {
            HomeFrame.Navigate(new VendorsPage());
        }

        private void ServicesButton_Click(object sender, RoutedEventArgs e)
        {
            HomeFrame.Navigate(new ServicesPage());
        }

        private void TripHistory_Click(object sender, RoutedEventArgs e)
        {
            HomeFrame.Navigate(new TripHistoryPage());
        }

        private void VehiclesDetailsButton_Click(object sender, RoutedEventArgs e)
        {
            HomeFrame.Navigate(new VehiclesDetailsPage());
        }

        private void ExpenseButton_Click(object sender, RoutedEventArgs e)
        {
            HomeFrame.Navigate(new ExpensePage());
        }

        private void TireInButton_Click(object sender, RoutedEventArgs e)
        {
            HomeFrame.Navigate(new TireInPage());
        }

        private void TireOutButton_Click(object sender, RoutedEventArgs e)
        {
            HomeFrame.Navigate(new TireOutPage());
        }

        private void SpareInButton_Click(object sender, RoutedEventArgs e)
        {
            HomeFrame.Navigate(new SpareInPage());
        }

        private void SpareOutButton_Click(object sender, RoutedEventArgs e)
        {
            HomeFrame.Navigate(new SpareOutPage());
        }
        
        #endregion
        #region REPORT BUTT

        private void VehiclesReport_Click(object sender, RoutedEventArgs e)
        {
            // Each report button follows this pattern: a fresh ReportPage per click and a single
            // Show call that picks which report it builds.
            ReportPage Report = new ReportPage();
            Report.ShowVehiclesReport();
        }
        
        private void DriversReport_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowDriversReport();
        }

        private void VendorsReport_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowVendorsReport();
        }

        private void ServicesReport_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowServicesReport();
        }

        private void TripHistoryReport_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowTripHistoryReport();
        }

        private void DieselInReport_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowDieselInReport();
        }

        private void DieselOutReport_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowDieselOutReport();
         }

        /// <summary>
        /// The diesel entry pages are reached through HomeFrame like the other operation pages,
        /// unlike the diesel report buttons above.
        /// </summary>
        private void DieselInButton_Click(object sender, RoutedEventArgs e)
        {
            HomeFrame.Navigate(new DieselInPage());
        }

        private void DieselOutButton_Click(object sender, RoutedEventArgs e)
        {
            HomeFrame.Navigate(new DieselOutPage());
        }

        private void SumatraReport_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowSumatraReport();
        }

        private void MotorVehiclesReport_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowMotorVehicleReport();
        }

        private void CoverNoteReport_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowCoverNoteReport();
        }

        private void CalibrationReport_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowCalibrationReport();
        }

        private void CalibartionChartReport_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            // The method name's spelling must match ReportPage exactly, since this calls it by
            // that name.
            Report.ShowCalibartionChartReport();
            
        }

        private void InsuranceReport_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowInsuranceReport();
        }

        private void RegistartionCardReport_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowRegistartionCardReport();
        }

        /// <summary>
        /// Same pattern as the other report handlers, with a fresh ReportPage on each click.
        /// </summary>
        private void C32Report_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowC32Report();
          }

        private void ExpenseReport_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowExpenseReport();
        }

        private void TireInReport_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowTireInReport();
        }

        private void TireOutReport_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowTireOutReport();
        }

        private void SpareInReport_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowSpareInReport();
        }

        private void SpareOutReport_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowSpareOutReport();
        }

        /// <summary>
        /// Calls the spare summary report, a separate method from the spare in and spare out
        /// reports above.
        /// </summary>
        private void SpareReport_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowSpareSummaryReport();
        }
#endregion
        }
}
