/*
 * Manages driver records in a SQL Server Compact database from a WPF page. It lists, searches,
 * adds, edits and deletes rows of the DRIVERS table, and keeps one photo file per driver in a
 * photos folder. Every handler opens its own connection through the shared static Connection and
 * Command fields and closes it before returning, and the ListView is reloaded by LoadDrivers after
 * each change. Selecting a row stores its licence number in SelectedValue. Edit then copies the
 * row into the form and switches Save from INSERT to UPDATE, keeping the loaded licence number and
 * name so Save can rename the photo file and the driver name in VEHICLES and TRIP_HISTORY. A photo
 * picked with the file dialog is copied into the folder, under the licence number plus .jpg, only
 * when Save runs.
 */
using System;
using System.Windows.Controls;
using System.Data.SqlServerCe;
using System.Windows;
using System.Linq;
using System.Data;
using Forms = System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Input;

namespace DRAVOBEX
{
    /// <summary>
    /// Interaction logic for DriversPage.xaml
    /// </summary>
    public partial class DriversPage : Page
    {
       /// <summary>
       /// Every handler builds a new connection from this string. The database file path in it is
       /// relative.
       /// </summary>
       public static string ConnectionString = "Data Source=Data\\DataBases\\MainData.sdf;PWD=YOUR_DATABASE_PASSWORD";
       /// <summary>
       /// These fields are static, so every instance of the page shares them and each handler
       /// overwrites them. LoadDrivers replaces Connection, which is why callers close their own
       /// connection before calling it.
       /// </summary>
       public static SqlCeDataAdapter Adapter = null;
       public static SqlCeConnection Connection = null;
       public static SqlCeCommand Command = null;
        public static DataTable Table = null;
        /// <summary>
        /// Name loaded by Edit. Save uses it to find the VEHICLES and TRIP_HISTORY rows whose
        /// Driver_name must change to the edited name.
        /// </summary>
        private string OldDriverName;
        /// <summary>
        /// False makes Save insert a new row. Edit sets it true, so Save updates the row keyed by
        /// EditedValue. A successful Save and every Delete reset it to false.
        /// </summary>
        private bool EditDrivers = false;
      
        /// <summary>
        /// Set only when the file dialog returns OK, and tells CopyDriverPhotoToDataBase to copy
        /// the chosen file. Edit clears it, so a photo must be picked after Edit to replace the
        /// stored one.
        /// </summary>
        private bool NewPhotoWasSpecified = false;
        /// <summary>
        /// Photo file name written to PhotoName by Save. CopyDriverPhotoToDataBase sets it to the
        /// licence number plus .jpg.
        /// </summary>
        private string DriverPhotoFileNameToDataBase;
        /// <summary>
        /// PhotoName read from the database by Edit and by the double-click view, then joined with
        /// the photos folder to load the image.
        /// </summary>
        public static string DriverPhotoFileNameFromDataBase;
        /// <summary>
        /// Kept after the dialog closes, so CopyDriverPhotoToDataBase can read the chosen FileName
        /// during Save.
        /// </summary>
        private Forms.OpenFileDialog DriverPhotoDialog = null;
        /// <summary>
        /// Relative folder for photo files. Save and Delete join it with a file name such as
        /// ABC123.jpg, while photo loading puts the application folder in front of it.
        /// </summary>
        private const string PhotosFolder = "Data\\DataBases\\Photos\\";

        /// <summary>
        /// Only these column names are accepted from the search combo box. SearchButton_Click
        /// checks the typed text against this list before putting it into the SQL.
        /// </summary>
        private static readonly string[] SearchColumns = { "Licence_number", "Licence_issue_date", "Licence_expire_date", "Name",
                                                           "Mobile_number1", "Mobile_number2", "Mobile_number3", "Home_address",
                                                           "Salary_info", "Salary_description", "PhotoName" };

        /// <summary>
        /// Licence number of the row currently selected in the list, or null when there is none.
        /// Edit and Delete refuse to run while it is null.
        /// </summary>
        private string SelectedValue = null;
        /// <summary>
        /// The licence number of the record that Edit loaded, which Save updates whatever row is
        /// picked since.
        /// </summary>
        private string EditedValue = null;
       

        //Constructor
        public DriversPage()
        {
            // Builds the XAML controls. Data is loaded later, by the Loaded handler.
            InitializeComponent();
        }
        #region "Clear"
        /// <summary>
        /// Resets every input, the search fields and the photo preview. It leaves EditDrivers,
        /// SelectedValue and NewPhotoWasSpecified alone, and callers reset those themselves.
        /// </summary>
        private void ClearAll()
        {
            DriverLicenceNumberNameTextBox.Clear();
            DriverNameTextBox.Clear();
            DriverMobileNumber1TextBox.Clear();
            DriverMobileNumber2TextBox.Clear();
            DriverMobileNumber3TextBox.Clear();
            HomeAddressTextBox.Clear();
            SalaryInfoComboBox.Text = "";
            SalaryDescriptionTextBox.Clear();
          
            SearchTextBox.Clear();
            SearchComboBox.Text = "";

            DriverIssuDatePicker.SelectedDate = null;
            DriverExpireDatePicker.SelectedDate = null;
            DriverPhoto.Source = null;
        }
        #endregion

        #region "Load"
        /// <summary>
        /// Reads the whole DRIVERS table into a new DataSet whose table is named DRIVERS, and makes
        /// that DataSet the list's DataContext, which replaces any search result. On an error the
        /// message is shown and the list keeps its previous data.
        /// </summary>
        private void LoadDrivers()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT * FROM DRIVERS", Connection);

                DataSet ds = new DataSet();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(ds, "DRIVERS");
                ListView.DataContext = ds;

                // The adapter has already copied the rows into the DataSet, so the connection can
                // be closed while the list still shows them.
                Connection.Close();
            }
            catch (Exception ex)
            {
                MainWindow.Msg(ex.Message);
            }
            finally
            {
                // Closes the connection if an exception left it open.
                if (Connection.State == System.Data.ConnectionState.Open)
                {
                    Connection.Close();
                }     
            }
        }
        #endregion

        //Load Page
        private void DriversPage__Loaded(object sender, RoutedEventArgs e)
        {
            // Each time the page raises Loaded, the list is filled first and then the form is
            // emptied.
            LoadDrivers();
            ClearAll();
           
        }

        //Selection Changed
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                System.Data.DataRowView DRIVER = (System.Data.DataRowView)ListView.SelectedValue;
                // Row[0] is the first column of SELECT * on DRIVERS, and it is used as the licence
                // key everywhere else. When the selection is cleared, the cast gives null and the
                // next line throws. The catch then clears SelectedValue, so Edit and Delete ask for
                // a row.
                SelectedValue = DRIVER.Row[0].ToString();
            }
            catch (Exception)
            {
                SelectedValue = null;
            }
            finally
            {
               
            }
        }

        //Save 
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Validates the form, turns empty optional fields into placeholders, refuses a
            // duplicate licence number, copies any new photo, and then inserts or updates the row
            // depending on EditDrivers. The connection is opened before validation, so every early
            // return relies on the finally block to close it. EditDrivers, EditedValue and the
            // chosen photo stay as they were, so the user can correct the form and save again.
            try
            {
                 DriverPhoto.Source = null;

                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();


                // Licence number and name are the only required fields. Each check shows a message
                // and returns without writing anything.
                if (DriverLicenceNumberNameTextBox.Text == "")
                {
                    MainWindow.Msg("DRIVER'S LICENCE NUMBER CAN NOT BE EMPTY");
                    return;
                }
                string DriverLicenceNumber = DriverLicenceNumberNameTextBox.Text;

                
                string DriverIssueDate;
                // An unset date is stored as the text N/D. A set date is stored as the picker's
                // displayed text, not as a date value, so the stored form follows the picker's
                // display format.
                if (!DriverIssuDatePicker.SelectedDate.HasValue) { DriverIssueDate = "N/D"; }
                else { DriverIssueDate = DriverIssuDatePicker.Text; }  

                string DriverExpireDate;
                if (!DriverExpireDatePicker.SelectedDate.HasValue) { DriverExpireDate = "N/D"; }
                else { DriverExpireDate = DriverExpireDatePicker.Text; }  
                

                if (DriverNameTextBox.Text == "")
                {
                    MainWindow.Msg("DRIVER'S NAME CAN NOT BE EMPTY");
                    return;
                }
                string DriverName = DriverNameTextBox.Text;


                string DriverMobileNumber1;
                // Empty phone, address and salary info fields become N/D, so none of these text
                // columns is stored empty.
                if (DriverMobileNumber1TextBox.Text == "") { DriverMobileNumber1 = "N/D"; }
                else { DriverMobileNumber1 = DriverMobileNumber1TextBox.Text; }

                string DriverMobileNumber2;
                if (DriverMobileNumber2TextBox.Text == "") { DriverMobileNumber2 = "N/D"; }
                else { DriverMobileNumber2 = DriverMobileNumber2TextBox.Text; }

                string DriverMobileNumber3;
                if (DriverMobileNumber3TextBox.Text == "") { DriverMobileNumber3 = "N/D"; }
                else { DriverMobileNumber3 = DriverMobileNumber3TextBox.Text; }


                string HomeAddress;
                if (HomeAddressTextBox.Text == "") { HomeAddress = "N/D"; }
                else { HomeAddress = HomeAddressTextBox.Text; }


                string SalaryInfo;
                if (SalaryInfoComboBox.Text == "") { SalaryInfo = "N/D"; }
                else { SalaryInfo = SalaryInfoComboBox.Text; }

                string SalaryDescription;
                // The salary amount defaults to 0 instead of N/D because it is later cast to
                // MONEY. For example, an empty box is sent as $0 and 1500 is sent as $1500.
                if (SalaryDescriptionTextBox.Text == "") { SalaryDescription = "0"; }
                else { SalaryDescription = SalaryDescriptionTextBox.Text; }

                // A licence number that another driver has is refused before any photo file is
                // written, so no other driver's photo is overwritten.
                Command = new SqlCeCommand("SELECT COUNT(*) FROM DRIVERS WHERE Licence_number=@LicenceNumber AND Licence_number<>@OldLicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", DriverLicenceNumber);
                // For a new record the second parameter is an empty string, so any existing row
                // with the same number counts. When editing, the loaded number is left out:
                // changing ABC to XYZ counts only rows that already hold XYZ, and saving ABC
                // unchanged counts none.
                Command.Parameters.AddWithValue("@OldLicenceNumber", EditDrivers ? EditedValue : "");
                if (int.Parse(Command.ExecuteScalar().ToString()) > 0)
                {
                    MainWindow.Msg("THIS DRIVER'S LICENCE NUMBER ALREADY EXISTS");
                    return;
                }

                #region "Check if the record is NOT existing in the Database when SAVE button is clicked"
                if (EditDrivers == false)
                {
                    // A true result from AllertTrial (the trial cap is reached) stops the insert
                    // before any photo file is copied.
                    if (MainWindow.AllertTrial("DRIVERS") == true) { return; }

                    // The photo is copied before the INSERT. If the copy throws, the insert is
                    // skipped and the catch reports the error.
                    CopyDriverPhotoToDataBase(DriverLicenceNumber);

                    // Without a column list, the VALUES are matched by position, so their order
                    // must follow the column order of the DRIVERS table.
                    Command = new SqlCeCommand("INSERT INTO DRIVERS VALUES(@LicenceNumber,"
                                                                            + "@IssueDate,"
                                                                            + "@ExpireDate,"
                                                                            + "@Name,"
                                                                            + "@Mobile1,"
                                                                            + "@Mobile2,"
                                                                            + "@Mobile3,"
                                                                            + "@HomeAddress,"
                                                                            + "@SalaryInfo,"
                                                                            + "CAST(@SalaryDescription AS MONEY),"
                                                                             + "@PhotoName)", Connection);
                    Command.Parameters.AddWithValue("@LicenceNumber", DriverLicenceNumber);
                    Command.Parameters.AddWithValue("@IssueDate", DriverIssueDate);
                    Command.Parameters.AddWithValue("@ExpireDate", DriverExpireDate);
                    Command.Parameters.AddWithValue("@Name", DriverName);
                    Command.Parameters.AddWithValue("@Mobile1", DriverMobileNumber1);
                    Command.Parameters.AddWithValue("@Mobile2", DriverMobileNumber2);
                    Command.Parameters.AddWithValue("@Mobile3", DriverMobileNumber3);
                    Command.Parameters.AddWithValue("@HomeAddress", HomeAddress);
                    Command.Parameters.AddWithValue("@SalaryInfo", SalaryInfo);
                    // The amount is sent as text with a leading dollar sign and converted by the
                    // CAST in the SQL. Text that cannot be converted makes the command throw, and
                    // the catch decides which message to show.
                    Command.Parameters.AddWithValue("@SalaryDescription", "$" + SalaryDescription);
                    Command.Parameters.AddWithValue("@PhotoName", DriverPhotoFileNameToDataBase);
                    Command.ExecuteNonQuery();
                }
                #endregion

                #region "Check if the record is already existing in the Database when EDIT button is clicked"
                if (EditDrivers == true)
                {
                    // A newly chosen photo is written under the new licence number before the old
                    // file is handled below.
                    CopyDriverPhotoToDataBase(DriverLicenceNumber);

                    // Only a changed licence number moves photo files. Without a new photo,
                    // ABC.jpg is copied to XYZ.jpg and ABC.jpg is deleted. With a new photo,
                    // XYZ.jpg already holds it, so ABC.jpg is just deleted.
                    if (EditedValue != DriverLicenceNumber)
                    {
                        if (NewPhotoWasSpecified == false)
                        {
                            if (File.Exists(PhotosFolder + EditedValue + ".jpg"))
                            {
                                File.Copy(PhotosFolder + EditedValue + ".jpg", PhotosFolder + DriverLicenceNumber + ".jpg", true);
                            }
                            // File.Delete raises no error for a missing file in an existing
                            // folder, so a driver without a photo file gets past this line.
                            File.Delete(PhotosFolder + EditedValue + ".jpg");
                        }
                        else
                        {
                            File.Delete(PhotosFolder + EditedValue + ".jpg");
                        }
                    }

                    // Every column is rewritten, the key included, and PhotoName becomes the new
                    // licence number plus .jpg.
                    Command = new SqlCeCommand("UPDATE DRIVERS SET Licence_number=@LicenceNumber," +
                                                                      "Licence_issue_date=@IssueDate," +
                                                                      "Licence_expire_date=@ExpireDate," +
                                                                      "Name=@Name," +
                                                                      "Mobile_number1 =@Mobile1," +
                                                                      "Mobile_number2=@Mobile2," +
                                                                      "Mobile_number3=@Mobile3," +
                                                                      "Home_address=@HomeAddress," +
                                                                      "Salary_info=@SalaryInfo," +
                                                                      "Salary_description =CAST(@SalaryDescription AS MONEY)," +
                                                                      "PhotoName=@PhotoName " +
                                                                      " WHERE Licence_number=@OldLicenceNumber", Connection);
                    Command.Parameters.AddWithValue("@LicenceNumber", DriverLicenceNumber);
                    Command.Parameters.AddWithValue("@IssueDate", DriverIssueDate);
                    Command.Parameters.AddWithValue("@ExpireDate", DriverExpireDate);
                    Command.Parameters.AddWithValue("@Name", DriverName);
                    Command.Parameters.AddWithValue("@Mobile1", DriverMobileNumber1);
                    Command.Parameters.AddWithValue("@Mobile2", DriverMobileNumber2);
                    Command.Parameters.AddWithValue("@Mobile3", DriverMobileNumber3);
                    Command.Parameters.AddWithValue("@HomeAddress", HomeAddress);
                    Command.Parameters.AddWithValue("@SalaryInfo", SalaryInfo);
                    Command.Parameters.AddWithValue("@SalaryDescription", "$" + SalaryDescription);
                    Command.Parameters.AddWithValue("@PhotoName", DriverPhotoFileNameToDataBase);
                    // The row is found by the key captured when Edit loaded the record. This lets
                    // the UPDATE change Licence_number itself.
                    Command.Parameters.AddWithValue("@OldLicenceNumber", EditedValue);
                    Command.ExecuteNonQuery();


                    // Driver names are stored as text in VEHICLES and TRIP_HISTORY, so the name
                    // loaded by Edit is replaced there too. Every row holding that exact name text
                    // is changed.
                    Command = new SqlCeCommand("UPDATE VEHICLES SET Driver_name=@Name " +
                                            " WHERE Driver_name=@OldName", Connection);
                    Command.Parameters.AddWithValue("@Name", DriverName);
                    Command.Parameters.AddWithValue("@OldName", OldDriverName);
                    Command.ExecuteNonQuery();
                

                    Command = new SqlCeCommand("UPDATE TRIP_HISTORY SET Driver_name=@Name " +
                                            " WHERE Driver_name=@OldName", Connection);
                    Command.Parameters.AddWithValue("@Name", DriverName);
                    Command.Parameters.AddWithValue("@OldName", OldDriverName);
                    Command.ExecuteNonQuery();
                
                }
                #endregion
                
                // The connection is closed before LoadDrivers replaces the shared Connection
                // field, because the finally block only sees the last connection assigned to it.
                Connection.Close();
                ClearAll();
                LoadDrivers();
                // The history entry and the flag resets come after the reload, and run only when
                // every statement above succeeded.
                if (EditDrivers == false) { MainWindow.AddHistory("Added new Driver record"); }
                if (EditDrivers == true) { MainWindow.AddHistory("Edited existing Drivers record"); }
                EditDrivers = false;
                SelectedValue = null;
                // A chosen photo is kept for the next save until a save succeeds.
                NewPhotoWasSpecified = false;
               
            }
            catch (Exception ex)
            {
                // On failure, edit mode is kept so the corrected form can be saved again to the
                // same row. In add mode the selection is cleared.
                if (EditDrivers == true) { EditDrivers = true; }
                else { EditDrivers = false; SelectedValue = null; }

                // Errors whose message contains the word Expression are shown as a salary format
                // problem. Any other message is shown as it is.
                if (ex.Message.Contains("Expression")) { MainWindow.Msg("SALARY DESCRIPTION WAS NOT IN A CORRECT FORMAT"); }
                else {MainWindow.Msg(ex.Message); }
            }
            finally
            {
                if (Connection.State == System.Data.ConnectionState.Open) { Connection.Close(); }
            }
        }

        //Report Button Click
        private void ReportButton_Click(object sender, RoutedEventArgs e)
        {
            // Creates a report page and asks it for the drivers report. No state from this page is
            // passed to it.
            ReportPage ReportClass = new ReportPage();
            ReportClass.ShowDriversReport();
        }

        //Edit
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loads the selected row into the form one column at a time, each through its own
                // query keyed by SelectedValue, and then enters edit mode. EditDrivers and
                // EditedValue are set only after every read has succeeded.
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                // The connection is already open here. The return still runs the finally block,
                // which closes it.
                if (SelectedValue == null) { MainWindow.Msg("SELECT RECORD FROM THE LIST THEN CLICK EDIT"); return; }
                
                Command = new SqlCeCommand("SELECT Licence_number FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                // If the row no longer exists, ExecuteScalar returns null and ToString throws. The
                // catch then leaves edit mode, clears the selection and shows the error.
                DriverLicenceNumberNameTextBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Licence_issue_date FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                DriverIssuDatePicker.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Licence_expire_date FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                DriverExpireDatePicker.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Name FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                DriverNameTextBox.Text = Command.ExecuteScalar().ToString();

                // The name is read a second time into OldDriverName, so Save can rename the driver
                // in VEHICLES and TRIP_HISTORY even after the name box has been edited.
                Command = new SqlCeCommand("SELECT Name FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                OldDriverName = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Mobile_number1 FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                DriverMobileNumber1TextBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Mobile_number2 FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                DriverMobileNumber2TextBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Mobile_number3 FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                DriverMobileNumber3TextBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Home_address FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                HomeAddressTextBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Salary_info FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                SalaryInfoComboBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Salary_description FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                // The stored MONEY value comes back as its string form, and Save later puts $ in
                // front of whatever the box holds.
                SalaryDescriptionTextBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT PhotoName FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                DriverPhotoFileNameFromDataBase = Command.ExecuteScalar().ToString();

                // LoadDriverPhotoFromDataBase ignores its own errors, so a missing or unreadable
                // photo file leaves the preview as it was.
                LoadDriverPhotoFromDataBase(DriverPhotoFileNameFromDataBase);
                
               


                Connection.Close();

                EditDrivers = true;
                EditedValue = SelectedValue;
            }
            catch (Exception ex)
            {
                EditDrivers = false;
                SelectedValue = null;
                MainWindow.Msg(ex.Message);
            }
            finally
            {
                if (Connection.State == System.Data.ConnectionState.Open) { Connection.Close(); }
                // Any photo picked before Edit is dropped here, whether Edit succeeded or not.
                // Save therefore keeps the stored photo unless a new one is chosen afterwards.
                NewPhotoWasSpecified = false;
              
            }
        }

        //Delete
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
               
                    // Deletes the selected row, and first tries to delete its photo file. The
                    // finally block leaves edit mode and clears the selection on every path, the
                    // early return included.
                    Connection = new SqlCeConnection(ConnectionString);
                    Connection.Open();

                    if (SelectedValue == null) { MainWindow.Msg("SELECT RECORD FROM THE LIST THEN CLICK DELETE"); return; }

                    // The photo removal has its own try, so any error while reading PhotoName or
                    // deleting the file never stops the row from being deleted.
                    try
                    {
                        Command = new SqlCeCommand("SELECT PhotoName FROM DRIVERS WHERE Licence_number=@LicenceNumber", Connection);
                        Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                      File.Delete(PhotosFolder + Command.ExecuteScalar().ToString());
                    }
                    catch (Exception)
                    { }


                    // Only the DRIVERS row is removed. VEHICLES and TRIP_HISTORY rows naming this
                    // driver are left as they are.
                    Command = new SqlCeCommand("DELETE FROM DRIVERS WHERE Licence_number=@LicenceNumber", Connection);
                    Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                    Command.ExecuteNonQuery();

                    ClearAll();
                    MainWindow.AddHistory("Deleted Driver entry");
                    // Closed before LoadDrivers replaces the shared Connection field.
                    Connection.Close();
                    LoadDrivers();
                
            }
            catch (Exception ex)
            {
                MainWindow.Msg(ex.Message);
            }
            finally
            {
                if (Connection.State == System.Data.ConnectionState.Open) { Connection.Close(); }
                EditDrivers = false;
                SelectedValue = null;
            }
        }

        //Search Click
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            // A search runs only when both fields are filled and the column name matches an entry
            // of SearchColumns, ignoring case. Otherwise the full table is shown.
            if (SearchComboBox.Text != "" && SearchTextBox.Text !="" &&
                SearchColumns.Contains(SearchComboBox.Text, StringComparer.OrdinalIgnoreCase))
            {
                try
                {
                    Connection = new SqlCeConnection(ConnectionString);
                    Connection.Open();

                    // A column name cannot be passed as a parameter, so the combo text is placed
                    // in the SQL directly, after the list check above. The search text itself goes
                    // through @Search.
                    Command = new SqlCeCommand("SELECT * FROM DRIVERS WHERE " + SearchComboBox.Text + 
                                               " LIKE @Search ", Connection);
                    // The text is wrapped in % so that LIKE matches it anywhere in the column: for
                    // example, 07 becomes %07%.
                    Command.Parameters.AddWithValue("@Search", "%" + SearchTextBox.Text + "%");
                    Adapter = new SqlCeDataAdapter(Command);

                    DataSet ds = new DataSet();
                    Adapter.Fill(ds, "DRIVERS");

                    // The result replaces the list's DataContext with a DataSet of the same shape
                    // as LoadDrivers builds, with its table named DRIVERS.
                    ListView.DataContext = ds;

                    Connection.Close();

                }
                catch (Exception ex)
                {
                    // Any search error is reported and falls back to showing all records.
                    Connection.Close();
                    MainWindow.Msg(ex.Message);
                    LoadDrivers();
                }
                finally
                {
                    if (Connection.State == System.Data.ConnectionState.Open) 
                        Connection.Close();
                }


            }
            else
            {
                LoadDrivers(); // if search is not specified then load all records in the database
            }
        }

        //Load Vehicles page
        private void HomeImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Navigates to a new VehiclesPage instance each time the image is clicked.
            this.NavigationService.Navigate(new VehiclesPage());
        }

        //Load Photo
        private void LoadPhotoButton_Click(object sender, RoutedEventArgs e)
        {
            LoadDriverPhotoFromFolder();
        }

        #region "Load / Copy  Driver photo"
        //Load Driver photo
        private  void LoadDriverPhotoFromFolder()
        {
            try
            {
                // Shows a file picker and, on OK, previews the chosen image and marks it for
                // copying at the next Save. Cancelling clears the mark while any earlier preview
                // stays, and errors are ignored.
                DriverPhotoDialog = new Forms.OpenFileDialog();
                DriverPhotoDialog.RestoreDirectory = true;
                DriverPhotoDialog.Title = "Please loacate Driver's photo";
                DriverPhotoDialog.Filter = "Image File (*.jpg;*.bmp;*.gif;*.png)|*.jpg;*.bmp;*.gif;*.png";

                Forms.DialogResult result = DriverPhotoDialog.ShowDialog();
                if (result == Forms.DialogResult.OK)
                {
                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    // IgnoreImageCache makes WPF read the file again even if the same path was
                    // decoded before. OnLoad reads the file fully at EndInit, so it is not held
                    // open afterwards. A DecodePixelWidth of 200 decodes the image at that width,
                    // with the height scaled to keep the aspect ratio.
                    bmp.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.UriSource = new Uri(DriverPhotoDialog.FileName);
                    bmp.DecodePixelWidth = 200;
                    bmp.EndInit();

                    DriverPhoto.Source = bmp;

                    NewPhotoWasSpecified = true;
                }
                else
                {
                    NewPhotoWasSpecified = false;
                }
            }
            catch (Exception)
            { 
            }
            finally
            { 
            }
        }

        //Copy Driver photo
        private void CopyDriverPhotoToDataBase(string DriverPhotoFileName)
        {
            // Sets the PhotoName value for Save to the licence number plus .jpg on every call, and
            // copies the picked file only when one was chosen. The saved name always ends in .jpg,
            // even for a .png or .bmp source, because the file is copied byte for byte.
            try
            {
                DriverPhotoFileNameToDataBase = DriverPhotoFileName + ".jpg";
                if (NewPhotoWasSpecified)
                {
                    // This overwrites any existing file with the same name. A copy error stops
                    // the save, so no row names a photo that is not there and no old photo is
                    // deleted.
                    File.Copy(DriverPhotoDialog.FileName, PhotosFolder + DriverPhotoFileNameToDataBase, true);
                }
            }
            catch (Exception)
            { 
                // The rethrow passes any copy error on to the catch in SaveButton_Click.
                throw;
            }
            finally
            { 
            }
        }

        //Load Driver photo
        private void LoadDriverPhotoFromDataBase(string DriverPhotoFileName)
        {
            try
            {
                // Builds the same 200-pixel-wide preview as the file picker, but from the photos
                // folder under the application folder. Failures such as a missing file are
                // ignored.
                BitmapImage bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.UriSource = new Uri(GetApplicationFolder() + "\\" + PhotosFolder + DriverPhotoFileName);
                bmp.DecodePixelWidth = 200;
                bmp.EndInit();
                DriverPhoto.Source = bmp;
            }
            catch (Exception)
            {
            }
            finally
            {
            }
        }

        //Get application folder
        public static string GetApplicationFolder()
        {
            // Returns the folder part of the executing assembly's CodeBase, which is a file URI
            // string, or an empty string if that fails. Callers use the result to build an
            // absolute Uri for photo files.
            string path;
            try
            {
                string defaultPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
                path = defaultPath;
            }
            catch (Exception)
            {
                path = "";
            }
            return path;
        }

               
        #endregion

        //Record double clicked
        private void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Opens a modal details dialog for the double-clicked row. Every field comes from its
            // own query on the local copy of the licence number, and the driver's name is also
            // used to look up one Truck_trailer value in VEHICLES. All errors are ignored.
            try
            {
                System.Data.DataRowView DRIVER;
                // This local hides the SelectedValue field, so the double-click leaves the field
                // to the SelectionChanged handler.
                string SelectedValue;

                try
                {
                    DRIVER = (System.Data.DataRowView)ListView.SelectedValue;
                    SelectedValue = DRIVER.Row[0].ToString();
                }
                catch (Exception)
                {
                    // With no row selected there is nothing to show, so the handler stops here.
                    return;
                }

                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                DriversInfoPage ShowPageClass = new DriversInfoPage();

                Command = new SqlCeCommand("SELECT Name FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                ShowPageClass.D0.Content = Command.ExecuteScalar().ToString();
                // The name query runs a second time to keep the name for the VEHICLES lookup
                // below.
                string DriverName = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Licence_number FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                ShowPageClass.D1.Content = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Licence_issue_date FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                ShowPageClass.D2.Content = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Licence_expire_date FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                ShowPageClass.D3.Content = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Mobile_number1 FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                ShowPageClass.D5.Content = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Mobile_number2 FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                ShowPageClass.D6.Content = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Mobile_number3 FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                ShowPageClass.D7.Content = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Home_address FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                ShowPageClass.D8.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Salary_info FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                ShowPageClass.D9.Content = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Salary_description FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                ShowPageClass.D10.Content = Command.ExecuteScalar().ToString();

                // A driver with no vehicle makes ExecuteScalar return null and ToString throw. The
                // inner catch then skips that control and the dialog still opens. With several
                // matching vehicles, only the first value returned is shown.
                try
                {

                    Command = new SqlCeCommand("SELECT Truck_trailer FROM VEHICLES WHERE Driver_name=@DriverName", Connection);
                    Command.Parameters.AddWithValue("@DriverName", DriverName);
                    ShowPageClass.D11.Content = Command.ExecuteScalar().ToString();
                   
                }
                catch(Exception)
                { }       

                Command = new SqlCeCommand("SELECT PhotoName FROM Drivers WHERE Licence_number=@LicenceNumber", Connection);
                Command.Parameters.AddWithValue("@LicenceNumber", SelectedValue);
                DriverPhotoFileNameFromDataBase = Command.ExecuteScalar().ToString();


                // The connection is closed before the photo is loaded and the dialog is shown, so
                // it is not held open while the dialog waits.
                Connection.Close();

                ShowPageClass.DriverDriverPhoto.Source = null;
                try
                {
                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.UriSource = new Uri(GetApplicationFolder() + "\\" + PhotosFolder + DriverPhotoFileNameFromDataBase);
                    bmp.DecodePixelWidth = 200;
                    bmp.EndInit();
                    ShowPageClass.DriverDriverPhoto.Source = bmp;
                }
                catch (Exception) 
                { }

                // ShowDialog blocks until the dialog closes. The finally block then clears the
                // list selection.
                ShowPageClass.ShowDialog();
                
            }
            catch (Exception) 
            { }
            finally
            {
                if (Connection.State == System.Data.ConnectionState.Open)
                {
                    Connection.Close();
                }

                // Clearing the selection fires SelectionChanged. As noted there, that clears
                // SelectedValue.
                ListView.SelectedItem = null;
            }

           
        }

       

   
    }
}
