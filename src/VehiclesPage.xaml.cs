/*
 * Keeps a vehicle list in a SQL Server Compact database: the page loads every row into a ListView
 * and the driver names into a combo box, and lets the user add, edit, delete and search records.
 * Picking a row stores its first column in SelectedValue. Edit copies that record into the inputs
 * and sets EditVehicle and EditedValue, so the next Save runs an UPDATE instead of an INSERT. Each
 * database method opens a fresh connection into the shared static fields and closes it again in
 * its finally block. After a successful change the inputs are cleared and the list is reloaded.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Media3D;

using System.Data;
using System.Data.SqlServerCe;
using Microsoft.Reporting.WinForms;

namespace DRAVOBEX
{
    /// <summary>
    /// Interaction logic for VehiclesPage.xaml
    /// </summary>
    public partial class VehiclesPage : Page
    {
        static string ConnectionString = "Data Source=Data\\DataBases\\MainData.sdf;PWD=<password>";
        /// <summary>
        /// These fields are static, so every VehiclesPage instance shares them. Each handler
        /// overwrites Connection, Command, Adapter and Table before using them, so none of them
        /// carries state from one call to the next.
        /// </summary>
        static SqlCeDataAdapter Adapter = null;
        static SqlCeConnection Connection = null;
        static SqlCeCommand Command = null;
        static DataTable Table = null;
        /// <summary>
        /// Holds the Truck_trailer value of the row picked in the list, or null. Edit and Delete
        /// refuse to run while it is null.
        /// </summary>
        string SelectedValue = null;
        /// <summary>
        /// The Truck_trailer value of the record that Edit loaded, which Save updates whatever row
        /// is picked since.
        /// </summary>
        string EditedValue = null;
        /// <summary>
        /// When true, the next save updates the record named by EditedValue instead of inserting a
        /// new one.
        /// </summary>
        bool EditVehicle = false;


        public VehiclesPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resets every input to an empty string, which Save treats as missing: text fields become
        /// "N/D" and tank capacity becomes 0. The driver combo keeps its items; only its typed text
        /// is cleared.
        /// </summary>
        private void ClearAll()
        { 
            TruckAndTrailerTextBox.Clear();
            ChassisNumberTruckTextBox.Clear();
            ChassisNumberTrailerTextBox.Clear();
            VehicleTypeComboBox.Text = "";
            VehicleCategoryComboBox.Text = "";
            TankCapacityTextBox.Clear();
            DriverNameComboBox.Text = "";
            SearchTextBox.Clear();
            SearchComboBox.Text = "";
        }

        /// <summary>
        /// Fills a DataSet table named "VEHICLES" and makes it the ListView's DataContext; Search
        /// replaces it the same way with a filtered set. On failure the message is shown and the
        /// previous DataContext stays in place.
        /// </summary>
        private void LoadVehicles()
        { 
          try
          {
            Connection = new SqlCeConnection(ConnectionString);
            Connection.Open();

            Command = new SqlCeCommand("SELECT * FROM VEHICLES", Connection);

            DataSet DS = new DataSet();
            Adapter = new SqlCeDataAdapter(Command);
            Adapter.Fill(DS, "VEHICLES");
            ListView.DataContext = DS;
            Connection.Close();

          }
          catch (Exception X)
          {
              MainWindow.Msg(X.Message);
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
        /// Rebuilds the driver combo items from DRIVERS. The items are cleared first, so repeated
        /// loads do not add duplicates.
        /// </summary>
        private void LoadDrivers()
        { 
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT Name FROM DRIVERS",Connection);
                Table = new DataTable();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(Table);
                DriverNameComboBox.Items.Clear();
                // The query returns only the Name column, so the inner loop adds exactly one item
                // per driver row.
                foreach (DataRow Row in Table.Rows)
                {
                    foreach (DataColumn Col in Table.Columns)
                    { 
                    DriverNameComboBox.Items.Add(Row[Col].ToString());
                    }
                }
                Connection.Close();
            }
            catch (Exception X)
            { 
            MainWindow.Msg(X.Message);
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
        /// Both lists are loaded first, then ClearAll empties the inputs. The driver items survive
        /// because ClearAll only resets the combo's Text.
        /// </summary>
        private void VehiclesPage__Loaded(object sender, RoutedEventArgs e)
        {
            LoadVehicles();
            LoadDrivers();
            ClearAll();
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        { 
            try
            { 
            // With no SelectedValuePath, SelectedValue is the bound DataRowView itself. When the
            // selection is cleared, RV is null and the catch clears SelectedValue too, so Edit and
            // Delete ask for a row.
            DataRowView RV = (DataRowView)ListView.SelectedValue;
            SelectedValue = RV.Row[0].ToString();
            }
            catch (Exception)
            {
                SelectedValue = null;
            }
            finally
            {
                
            }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                // This check runs after the connection is opened, but the early return still
                // passes through finally, which closes it.
                if (TruckAndTrailerTextBox.Text == "")
                {
                    MainWindow.Msg("TRUCK AND TRAILER NUMBER CAN NOT BE EMPTY");
                    return;
                }

                string TruckAndTrailer = TruckAndTrailerTextBox.Text;
                string ChassisNumberTrailer;
                string ChassisNumberTruck;
                string VehicleType;
                string VehicleCategory;
                string DriverName;

                // Each blank optional field is stored as "N/D"; for example, an empty truck
                // chassis box saves "N/D" in that column.
                if (ChassisNumberTruckTextBox.Text == "")
                {
                    ChassisNumberTruck = "N/D"; 
                }
                else
                { 
                  ChassisNumberTruck = ChassisNumberTruckTextBox.Text; 
                }

                if (ChassisNumberTrailerTextBox.Text == "")
                {
                    ChassisNumberTrailer = "N/D";
                }
                else
                { 
                 ChassisNumberTrailer = ChassisNumberTrailerTextBox.Text;
                }

                if (VehicleTypeComboBox.Text == "")
                {
                    VehicleType = "N/D";
                }
                else
                { 
                VehicleType = VehicleTypeComboBox.Text;
                }

                if (VehicleCategoryComboBox.Text == "")
                {
                    VehicleCategory = "N/D";
                }
                else
                { 
                VehicleCategory = VehicleCategoryComboBox.Text;
                }

                float TankCapacity;

                // A blank box means 0. Otherwise float.Parse reads the text using the current
                // culture, and text such as "abc" shows a message and aborts before anything is
                // written.
                if (TankCapacityTextBox.Text == "")
                {
                    TankCapacity = 0;
                }
                else
                {
                    try
                    {
                        TankCapacity = float.Parse(TankCapacityTextBox.Text);
                    }
                    catch (Exception)
                    {
                        MainWindow.Msg("INCORRECT TANK CAPACITY DATA"); 
                        return;
                    }

                }

                if (DriverNameComboBox.Text == "")
                {
                    DriverName = "N/D";
                }
                else
                { 
                 DriverName = DriverNameComboBox.Text;
                }
                

                if (!EditVehicle)
                {
                    // When MainWindow.AllertTrial returns true for "VEHICLES", the insert is
                    // skipped. Updates do not go through this check.
                    if (MainWindow.AllertTrial("VEHICLES"))
                    {
                        return;
                    }
                    // The VALUES list names no columns, so values bind by the table's column
                    // order; the parameter order here must match the VEHICLES columns. Tank
                    // capacity is passed as its string form.
                    Command = new SqlCeCommand("INSERT INTO VEHICLES VALUES(@TA,@CTL,@CTR,@TT,@VC,@TKC,@DN)", Connection); 
                    Command.Parameters.AddWithValue("@TA", TruckAndTrailer);
                    Command.Parameters.AddWithValue("@CTL", ChassisNumberTruck);
                    Command.Parameters.AddWithValue("@CTR", ChassisNumberTrailer);
                    Command.Parameters.AddWithValue("@TT", VehicleType);
                    Command.Parameters.AddWithValue("@VC", VehicleCategory);
                    Command.Parameters.AddWithValue("@TKC", TankCapacity.ToString());
                    Command.Parameters.AddWithValue("@DN", DriverName);
                }
                else if (EditVehicle)
                {
                // The row is found by its old Truck_trailer value, so the key itself can be
                // renamed. That old value is EditedValue, taken from column 0 of the row that Edit
                // loaded.
                Command = new SqlCeCommand(""+
                
                    "UPDATE VEHICLES SET " +
                    " Truck_trailer =@TA"+ 
                    ",Chassis_number_truck=@CTL" +
                    ",Chassis_number_trailer=@CTR" +
                    ",Vehicle_type =@TT" +
                    ", Tank_capacity=@TKC" +
                    ", Driver_name=@DN" +
                    ",Vehicle_category=@VC " +
                    " WHERE Truck_trailer=@SelectedValue "
                
                , Connection); 
                Command.Parameters.AddWithValue("@TA", TruckAndTrailer);
                Command.Parameters.AddWithValue("@CTL", ChassisNumberTruck);
                Command.Parameters.AddWithValue("@CTR", ChassisNumberTrailer);
                Command.Parameters.AddWithValue("@TT", VehicleType);
                Command.Parameters.AddWithValue("@TKC", TankCapacity.ToString());
                Command.Parameters.AddWithValue("@DN", DriverName);
                Command.Parameters.AddWithValue("@VC", VehicleCategory);
                Command.Parameters.AddWithValue("@SelectedValue", EditedValue ?? "");
                }
                Command.ExecuteNonQuery();

                Connection.Close();

                ClearAll();
                LoadVehicles();

                // EditVehicle still holds the mode used for this save at this point, so the
                // history entry matches what actually happened. It is reset only afterwards.
                if (!EditVehicle)
                {
                    MainWindow.AddHistory("Added new record in vehicles list");
                }
                if (EditVehicle)
                {
                    MainWindow.AddHistory("Edited existing record vehicle list");
                }
                // After a successful save the page returns to insert mode; another Edit is needed
                // to update a record again.
                EditVehicle = false;
                SelectedValue = null;
            }
            catch (Exception X)
            {
                // Both branches leave EditVehicle as it was. After a failed update, the next Save
                // therefore still targets the same EditedValue record.
                if (EditVehicle)
                {
                    EditVehicle = true;
                }
                else 
                {
                    EditVehicle = false;
                }
                

                // A duplicate key is recognised only by this text in the error message, so the
                // check depends on the engine's exact message wording.
                if (X.Message.Contains("A duplicate value"))
                {
                    MainWindow.Msg("THIS TRUCK AND TRAILER ALREADY EXISTS");
                }
                else
                {
                    MainWindow.Msg(X.Message);
                }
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
            // Creates a ReportPage and calls ShowVehiclesReport on it; this page itself does not
            // navigate anywhere.
            ReportPage RP = new ReportPage();
            RP.ShowVehiclesReport();
        }

        /// <summary>
        /// Loads each field of the picked record with a separate scalar query keyed by
        /// SelectedValue. If the record no longer exists, ExecuteScalar returns null and ToString
        /// throws. That lands in the catch, which turns edit mode off and clears the selection.
        /// </summary>
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();


                // The connection is already open here; returning still runs finally, which closes
                // it.
                if (SelectedValue == null)
                {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN  CLICK EDIT");
                    return;
                }

                Command = new SqlCeCommand("SELECT Truck_trailer FROM VEHICLES WHERE Truck_trailer=@SelectedValue", Connection);
                Command.Parameters.AddWithValue("@SelectedValue", SelectedValue);
                TruckAndTrailerTextBox.Text = Command.ExecuteScalar().ToString();


                Command = new SqlCeCommand("SELECT Chassis_number_truck FROM VEHICLES WHERE Truck_trailer=@SelectedValue", Connection);
                Command.Parameters.AddWithValue("@SelectedValue", SelectedValue);
                ChassisNumberTruckTextBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Chassis_number_trailer FROM VEHICLES WHERE Truck_trailer=@SelectedValue", Connection);
                Command.Parameters.AddWithValue("@SelectedValue", SelectedValue);
                ChassisNumberTrailerTextBox.Text = Command.ExecuteScalar().ToString();


                Command = new SqlCeCommand("SELECT Vehicle_type FROM VEHICLES WHERE Truck_trailer=@SelectedValue", Connection);
                Command.Parameters.AddWithValue("@SelectedValue", SelectedValue);
                VehicleTypeComboBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Vehicle_category FROM VEHICLES WHERE Truck_trailer=@SelectedValue", Connection);
                Command.Parameters.AddWithValue("@SelectedValue", SelectedValue);
                VehicleCategoryComboBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Tank_capacity FROM VEHICLES WHERE Truck_trailer=@SelectedValue", Connection);
                Command.Parameters.AddWithValue("@SelectedValue", SelectedValue);
                TankCapacityTextBox.Text = Command.ExecuteScalar().ToString();


                Command = new SqlCeCommand("SELECT Driver_name FROM VEHICLES WHERE Truck_trailer=@SelectedValue", Connection);
                Command.Parameters.AddWithValue("@SelectedValue", SelectedValue);
                DriverNameComboBox.Text = Command.ExecuteScalar().ToString();
                
                Connection.Close();
                
                // Edit mode is switched on only after every field has loaded, so a failed load
                // never leaves Save in update mode.
                EditVehicle = true;
                // Captured now so Save updates this record even if the list selection changes
                // before Save is clicked.
                EditedValue = SelectedValue;
                
            }
            catch (Exception X)
            {
                EditVehicle = false;
                SelectedValue = null;
                MainWindow.Msg(X.Message);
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

                // Removes every row whose Truck_trailer equals the picked value, then logs the
                // deletion, clears the inputs and reloads the list.
                Command = new SqlCeCommand("DELETE FROM VEHICLES WHERE Truck_trailer=@SelectedValue", Connection);
                Command.Parameters.AddWithValue("@SelectedValue", SelectedValue);
                Command.ExecuteNonQuery();
                MainWindow.AddHistory("Deleted vehicle");
                ClearAll();
                Connection.Close();
                LoadVehicles();
            }
            catch (Exception X)
            {
                MainWindow.Msg(X.Message);
            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }

                // Runs on every path, including the early return and failures. A pending edit is
                // dropped, so the next Save inserts a new record.
                EditVehicle = false;
                SelectedValue = null;
            }
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            // Both the column and the search text must be given; otherwise the full list is shown
            // again.
            if (SearchComboBox.Text != "" && SearchTextBox.Text != "")
            {
                string SearchColumn = SearchComboBox.Text;
                // The column name is pasted into the SQL text, so only letters, digits and
                // underscores are accepted. For example, "Driver_name" passes, while "Driver name"
                // fails on the space and the full list is reloaded instead.
                if (!SearchColumn.All(C => char.IsLetterOrDigit(C) || C == '_'))
                {
                    LoadVehicles();
                    return;
                }

                try
                {
                    Connection = new SqlCeConnection(ConnectionString);
                    Connection.Open();

                    Command = new SqlCeCommand("SELECT * FROM VEHICLES WHERE " + SearchColumn + " LIKE  @Search", Connection);
                    // The search text is wrapped in % for a substring match: "AB" becomes "%AB%",
                    // which matches a value such as "XAB1".
                    Command.Parameters.AddWithValue("@Search", "%" + SearchTextBox.Text + "%");
                    Adapter = new SqlCeDataAdapter(Command);
                    DataSet DS = new DataSet();
                    Adapter.Fill(DS, "VEHICLES");
                    // The filtered DataSet replaces the list's DataContext, so the ListView now
                    // shows only the matching rows until LoadVehicles runs again.
                    ListView.DataContext = DS;
                    Connection.Close();

                }
                catch (Exception X)
                {
                    // Any search error is reported and falls back to showing the full list.
                    Connection.Close();
                    MainWindow.Msg(X.Message);
                    LoadVehicles();
                }
                finally
                {
                    if (Connection.State == ConnectionState.Open) 
                    Connection.Close();
                }
            }

            else
            {
                LoadVehicles();
            }
        }

        private void HomeImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        
    }
}
