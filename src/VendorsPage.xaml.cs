/*
 * Manages a vendor list in a SQL Server Compact database: the page loads the VENDORS table into a
 * list, lets the user add, edit, delete and search rows, and records each change through
 * MainWindow.AddHistory. Every handler opens its own connection into the shared static Connection
 * field, runs its commands and closes it in a finally block. Selecting a row stores its vendor
 * number in SelectedValue; Edit then loads that row into the text boxes, sets EditVendor and keeps
 * the number and name, so the next Save updates that vendor instead of inserting one. Save, Delete
 * and a failed search reload the full list afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Data.SqlServerCe;
using System.Data;

namespace DRAVOBEX
{
    /// <summary>
    /// Interaction logic for VendorsPage.xaml
    /// </summary>
    public partial class VendorsPage : Page
    {
        /// <summary>
        /// Shared by every handler; each operation builds a new connection from this string instead
        /// of keeping one open.
        /// </summary>
        static string ConnectionString = "Data Source=Data\\DataBases\\MainData.sdf;PWD=YOUR_DB_PASSWORD";
        /// <summary>
        /// These fields are static, so every VendorsPage instance shares them, and each handler
        /// replaces Connection and Command with new objects rather than reusing the old ones.
        /// </summary>
        static SqlCeDataAdapter Adapter = null;
        static SqlCeConnection Connection = null;
        static SqlCeCommand Command = null;
        static DataTable Table = null;
        /// <summary>
        /// Vendor number of the row picked in the list, as text; null means no row, which Edit and
        /// Delete check before changing anything.
        /// </summary>
        string SelectedValue = null;
        /// <summary>
        /// True from a successful Edit until the next successful Save or any Delete; it makes Save
        /// run an UPDATE instead of an INSERT.
        /// </summary>
        bool EditVendor = false;
        // The number of the vendor that Edit loaded, which Save updates whatever row is picked
        // since; OldVendorName is that vendor's name.
        string EditedValue = null;
        string OldVendorName;

        public VendorsPage()
        {
            InitializeComponent();
        }

        #region METHODS
        /// <summary>
        /// Empties every input, including the search fields, but leaves EditVendor and the
        /// selection as they are, so callers reset those themselves.
        /// </summary>
        private void ClearAll()
        {
            VendorNameTextBox.Clear();
            VendorAddressTextBox.Clear();
            VendorEmailTextBox.Clear();
            VendorPhoneNumberTextBox.Clear();
            VendorMobileNumberTextBox.Clear();
            SearchTextBox.Clear();
            SearchComboBox.Text = "";
        }
        /// <summary>
        /// Reads all VENDORS rows into a new DataSet under the table name VENDORS and makes that
        /// set the list's DataContext, which replaces the shown rows and drops the current
        /// selection. On an error the message is shown and the list keeps its old contents.
        /// </summary>
        private void LoadVendors()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                Command = new SqlCeCommand("SELECT * FROM VENDORS", Connection);
                DataSet set = new DataSet();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(set, "VENDORS");
                ListView.DataContext = set;
                Connection.Close();
            }
            catch (Exception msg)
            {
                MainWindow.Msg(msg.Message);
            }
            finally
            {
                // Covers the case where Fill throws after Open, which would otherwise leave the
                // connection open.
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
        }
        #endregion

        #region EVENTS
        private void VendorsPage__Loaded(object sender, RoutedEventArgs e)
        {
            // Loading comes before clearing so the page opens with the current rows and empty
            // inputs.
            LoadVendors();
            ClearAll();
        }
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Column 0 of the VENDORS row is taken as the vendor number. When the selection is
                // cleared, for example after a reload, the cast throws and the catch clears
                // SelectedValue, so Edit and Delete ask for a row.
                System.Data.DataRowView RowSelected = (System.Data.DataRowView)ListView.SelectedValue;
                SelectedValue = RowSelected.Row[0].ToString();
            }
            catch (Exception) { SelectedValue = null; }
            finally { }
        }
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                // The new vendor number is the largest existing one plus one, e.g. with numbers 3,
                // 5 and 7 the next is 8. On an empty table MAX gives NULL, its text is empty,
                // int.Parse throws and the number starts at 1.
                Command = new SqlCeCommand("SELECT MAX(Vendor_number) FROM VENDORS", Connection);
                int number;
                try
                {
                    number = int.Parse(Command.ExecuteScalar().ToString());
                    number++;

                }
                catch (Exception msg)
                {
                    number = 1;
                }
                // Only the name is required; this return still passes through finally, which
                // closes the connection opened above.
                if (VendorNameTextBox.Text == "")
                {
                    MainWindow.Msg("VENDOR NAME CAN NOT BE EMPTY");
                    return;
                }
                String VendorName = VendorNameTextBox.Text;
                // Each optional field left blank is stored as the text N/D rather than as an empty
                // string.
                String VendorAddress;
                if (VendorAddressTextBox.Text == "")
                {
                    VendorAddress = "N/D";
                }
                else
                    VendorAddress = VendorAddressTextBox.Text;
                String VendorEmail;
                if (VendorEmailTextBox.Text == "")
                {
                    VendorEmail = "N/D";
                }
                else
                    VendorEmail = VendorEmailTextBox.Text;
                String VendorPhoneNumber;
                if (VendorPhoneNumberTextBox.Text == "")
                {
                    VendorPhoneNumber = "N/D";
                }
                else
                    VendorPhoneNumber = VendorPhoneNumberTextBox.Text;
                String VendorMobileNumber;
                if (VendorMobileNumberTextBox.Text == "")
                {
                    VendorMobileNumber = "N/D";
                }
                else
                    VendorMobileNumber = VendorMobileNumberTextBox.Text;
                if (EditVendor == false)
                {
                    // When AllertTrial returns true the insert is skipped, and the method returns
                    // without clearing the inputs or reloading the list.
                    if (MainWindow.AllertTrial("VENDORS"))
                    {
                        return;
                    }
                    // The INSERT names no columns, so its six values must follow the table's
                    // column order: number, name, address, email, phone, mobile.
                    Command = new SqlCeCommand("INSERT INTO VENDORS VALUES(@Number,@Name,@Address,@Email,@PhoneNumber,@MobileNumber)", Connection);
                    Command.Parameters.AddWithValue("@Number", number.ToString());
                    Command.Parameters.AddWithValue("@Name", VendorName);
                    Command.Parameters.AddWithValue("@Address", VendorAddress);
                    Command.Parameters.AddWithValue("@Email", VendorEmail);
                    Command.Parameters.AddWithValue("@PhoneNumber", VendorPhoneNumber);
                    Command.Parameters.AddWithValue("@MobileNumber", VendorMobileNumber);
                    Command.ExecuteNonQuery();
                }
                if (EditVendor == true)
                {
                    Command = new SqlCeCommand("UPDATE VENDORS SET  Vendor_number=@NewNumber," +
                                               "Name=@Name, Address=@Address, Email =@Email," +
                                               "Phone_number=@PhoneNumber,Mobile_number=@MobileNumber WHERE Vendor_number=@Number", Connection);
                    // The number is written back unchanged from the edited row, so an edit never
                    // moves a vendor to a new number; only the other columns change.
                    Command.Parameters.AddWithValue("@NewNumber", EditedValue ?? "");
                    Command.Parameters.AddWithValue("@Name", VendorName);
                    Command.Parameters.AddWithValue("@Address", VendorAddress);
                    Command.Parameters.AddWithValue("@Email", VendorEmail);
                    Command.Parameters.AddWithValue("@PhoneNumber", VendorPhoneNumber);
                    Command.Parameters.AddWithValue("@MobileNumber", VendorMobileNumber);
                    Command.Parameters.AddWithValue("@Number", EditedValue ?? "");
                    Command.ExecuteNonQuery();

                    //UPDATE RELATED DATABASE TABLES

                    Command = new SqlCeCommand("UPDATE DIESEL_IN SET  Vendor=@Name  WHERE Vendor=@OldName", Connection);
                    Command.Parameters.AddWithValue("@Name", VendorName);
                    Command.Parameters.AddWithValue("@OldName", OldVendorName ?? "");
                    Command.ExecuteNonQuery();
                    Command = new SqlCeCommand("UPDATE EXPENSE SET  Vendor=@Name  WHERE Vendor=@OldName", Connection);
                    Command.Parameters.AddWithValue("@Name", VendorName);
                    Command.Parameters.AddWithValue("@OldName", OldVendorName ?? "");
                    Command.ExecuteNonQuery();
                    Command = new SqlCeCommand("UPDATE SERVICES SET  Vendor=@Name  WHERE Vendor=@OldName", Connection);
                    Command.Parameters.AddWithValue("@Name", VendorName);
                    Command.Parameters.AddWithValue("@OldName", OldVendorName ?? "");
                    Command.ExecuteNonQuery();

                }
                // Closed before LoadVendors, which opens its own connection and replaces the
                // shared Connection field.
                Connection.Close();
                ClearAll();
                LoadVendors();
                if (EditVendor == false)
                {
                    MainWindow.AddHistory("Added new vendor");
                }
                if(EditVendor==true)
                {
                    MainWindow.AddHistory("Edited existing vendor");
                }
                EditVendor = false;
                SelectedValue = null;

            }
            catch (Exception msg)
            {

                // EditVendor keeps its value on failure, so pressing Save again retries the same
                // insert or update with the inputs still filled.
                if (EditVendor == true)
                {
                    EditVendor = true;

                }
                else
                    EditVendor = false;
                MainWindow.Msg(msg.Message);
            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                {

                    Connection.Close();

                }
            }

        }
        private void ReportButton_Click(object sender, RoutedEventArgs e)
        {
            // The ReportPage is created only to call ShowVendorsReport; this handler does not
            // navigate to it.
            ReportPage rpObj = new ReportPage();
           rpObj.ShowVendorsReport();
        }
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                // The check comes after Open, so the early return relies on finally to close the
                // connection.
                if (SelectedValue == null)
                {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN CLICK EDIT");
                    return;
                }
                // Each column is read by its own scalar query on the same vendor number; if the
                // row no longer exists, ExecuteScalar returns null, ToString throws and the catch
                // leaves edit mode.
                Command = new SqlCeCommand("SELECT Name FROM VENDORS WHERE Vendor_number=@Number", Connection);
                Command.Parameters.AddWithValue("@Number", SelectedValue);
                VendorNameTextBox.Text = Command.ExecuteScalar().ToString();

                 // Same query as above, kept in OldVendorName so Save can find rows in related
                 // tables that still carry the name as it was before editing.
                 Command = new SqlCeCommand("SELECT Name FROM VENDORS WHERE Vendor_number=@Number", Connection);
                Command.Parameters.AddWithValue("@Number", SelectedValue);
                OldVendorName = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Address FROM VENDORS WHERE Vendor_number=@Number", Connection);
                Command.Parameters.AddWithValue("@Number", SelectedValue);
                VendorAddressTextBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Email FROM VENDORS WHERE Vendor_number=@Number", Connection);
                Command.Parameters.AddWithValue("@Number", SelectedValue);
                VendorEmailTextBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Phone_number FROM VENDORS WHERE Vendor_number=@Number", Connection);
                Command.Parameters.AddWithValue("@Number", SelectedValue);
                VendorPhoneNumberTextBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Mobile_number FROM VENDORS WHERE Vendor_number=@Number", Connection);
                Command.Parameters.AddWithValue("@Number", SelectedValue);
                VendorMobileNumberTextBox.Text =Command.ExecuteScalar().ToString();


                Connection.Close();
                // Set only after every field has loaded, so a failed read never leaves the page in
                // edit mode.
                EditVendor = true;
                EditedValue = SelectedValue;
            }
            catch (Exception msg)
            {
                EditVendor = false;
                SelectedValue = null;
                MainWindow.Msg(msg.Message);
            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
        }
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                if (SelectedValue == null)
                {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN CLICK DELETE");
                    return;
                }
                // Only the VENDORS row is removed; rows in other tables that name this vendor are
                // left as they are.
                Command = new SqlCeCommand("DELETE FROM VENDORS WHERE Vendor_number=@Number", Connection);
                Command.Parameters.AddWithValue("@Number", SelectedValue);
                Command.ExecuteNonQuery();
                MainWindow.AddHistory("Deleted vendor");
                ClearAll();
                Connection.Close();
                LoadVendors();
            }
            catch (Exception msg)
            {
                MainWindow.Msg(msg.Message);
            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
                // Runs on the early return and on errors too, so any Delete click cancels a
                // pending edit and requires a fresh selection.
                EditVendor = false;
                SelectedValue = null;
            }
        }
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            // Both a column and a search text are needed; otherwise the full list is reloaded,
            // which also clears an earlier filter.
            if (SearchComboBox.Text != "" && SearchTextBox.Text != "")
            {
                try
                {
                    Connection = new SqlCeConnection(ConnectionString);
                    Connection.Open();
                    // The column comes from the combo box text, wrapped in brackets with any
                    // closing bracket doubled; the search text is a parameter wrapped in percent
                    // signs, so it matches anywhere in the value, e.g. ab in Name finds Slab Co.
                    Command = new SqlCeCommand("SELECT * FROM VENDORS WHERE [" + SearchComboBox.Text.Replace("]", "]]") + "] LIKE  @Search", Connection);
                    Command.Parameters.AddWithValue("@Search", "%" + SearchTextBox.Text + "%");
                    Adapter = new SqlCeDataAdapter(Command);
                    DataSet set = new DataSet();
                    Adapter.Fill(set, "VENDORS");
                    ListView.DataContext = set;
                    Connection.Close();
                }
                catch (Exception msg)
                {
                    // A failed search is reported and the full list is shown again.
                    Connection.Close();
                    MainWindow.Msg(msg.Message);
                    LoadVendors();
                }
                finally
                {
                    if (Connection.State == ConnectionState.Open) Connection.Close();
                }
            }
            else
                LoadVendors();
        }
        private void HomeImage_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Each click builds a new VehiclesPage rather than returning to an earlier one.
            NavigationService.Navigate(new VehiclesPage());
        }

        #endregion

    }
}
