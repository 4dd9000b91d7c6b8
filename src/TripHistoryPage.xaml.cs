/*
 * Lists, adds, edits, deletes and searches trip history records held in a local SQL Server Compact
 * database, all from one WPF page. Each handler creates a new connection in the shared static
 * Connection field, runs its commands, and closes the connection again in its finally block.
 * Picking a list row stores that row's key in SelectedValue. Edit then copies the record into the
 * form and turns EditTripHistory on, so the next Save runs an UPDATE instead of an INSERT. Save,
 * Delete and a failed or empty Search all end by reloading the full list. On load, the truck and
 * trailer combo box is filled from the vehicles table.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlServerCe;
using Microsoft.Reporting.WinForms;
namespace DRAVOBEX
{
    public partial class TripHistoryPage : System.Windows.Controls.Page
    {
        //Global Declarations Section ============================================================
        private static string ConnectionString = "Data Source=Data\\DataBases\\MainData.sdf;PWD=YOUR_DATABASE_PASSWORD";
        /// <summary>
        /// These static fields are shared by every instance of the page. Each handler replaces
        /// Connection, Command and Adapter with new objects before it uses them.
        /// </summary>
        private static SqlCeDataAdapter Adapter = null;
        private static SqlCeConnection Connection = null;
        private static SqlCeCommand Command = null;
        /// <summary>
        /// Holds the vehicle rows from the last LoadVehicles call, and only that method uses it.
        /// </summary>
        private static DataTable Table;
        /// <summary>
        /// False means Save inserts a new record; true means Save updates the record Edit loaded.
        /// Only a successful Edit sets it to true, and a successful Save or any Delete sets it back
        /// to false.
        /// </summary>
        private bool EditTripHistory = false;
        public TripHistoryPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Empties every input, the two date pickers and the search fields. The calls after Save
        /// and Delete rely on this, so the reload that follows shows the whole list rather than a
        /// filtered one.
        /// </summary>
        private void ClearAll() //Clears all the fields
        {
            TruckAndTrailerComboBox.Text = "";
            LitresTransportedTextBox.Clear();
            DescriptionComboBox.Text = "";
            DieselUsedTextBox.Clear();
            TripOriginTextBox.Clear();
            TripDestinationTextBox.Clear();
            DriverAllowanceTextBox.Clear();
            OtherDetailsTextBox.Clear();
            OtherDetailsCostTextBox.Clear();
            DepartureDatePicker.SelectedDate = null;
            ReturnDatePicker.SelectedDate = null;
            SearchComboBox.Text = "";
            SearchTextBox.Clear();
         
        }

        /// <summary>
        /// Binds the list to every TRIP_HISTORY row. The DataSet table is named TRIP_HISTORY, the
        /// same name Search gives its filtered result, so the list displays either one. A failure
        /// shows its message and leaves the previous binding in place.
        /// </summary>
        private void LoadTripHistory()
        {

            try
            {
                Connection = new SqlCeConnection(ConnectionString);//connectionstring defined above
                Connection.Open();
                Command = new SqlCeCommand("SELECT * FROM TRIP_HISTORY", Connection);
                DataSet ds = new DataSet();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(ds, "TRIP_HISTORY");
                ListView.DataContext = ds;
                Connection.Close();


            }
            catch (Exception ex) { MainWindow.Msg(ex.Message); }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                { Connection.Close(); } //checks connectionstate to close connection if its open
            }
        }//END OF LOADING TRIP HISTORY

        /// <summary>
        /// Refills the truck and trailer combo box with one entry per vehicle. Only one column is
        /// selected, so the nested loops add each row's value once.
        /// </summary>
        private void LoadVehicles()
        {

            try
            {
                Connection = new SqlCeConnection(ConnectionString);//connectionstring defined above
                Connection.Open();
                Command = new SqlCeCommand("SELECT Truck_trailer FROM VEHICLES", Connection);
                Table = new DataTable();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(Table);
                // Clearing first keeps a second load from adding duplicate entries.
                TruckAndTrailerComboBox.Items.Clear();
                foreach (DataRow r in Table.Rows)
                {
                    foreach (DataColumn c in Table.Columns)
                    {
                        TruckAndTrailerComboBox.Items.Add(r[c].ToString());
                    }
                }

                Connection.Close();
            }
            catch (Exception ex) { MainWindow.Msg(ex.Message); }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }

            }
        }
        /// <summary>
        /// The list and vehicles load before ClearAll runs. ClearAll only empties the combo box
        /// text, so the items LoadVehicles just added stay in place.
        /// </summary>
        private void TripHistoryPage__Loaded(object sender, RoutedEventArgs e)
        {
            LoadTripHistory();
            LoadVehicles();
            ClearAll();
        }

        /// <summary>
        /// The key of the row currently selected in the list, or null when nothing is selected.
        /// Edit and Delete refuse to run while it is null.
        /// </summary>
        private String SelectedValue = null;
        // The trip number of the record that Edit loaded, which Save updates whatever row is
        // picked since.
        private String EditedValue = null;
        private void ListView_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                DataRowView d = (DataRowView)ListView.SelectedValue;
                // Column 0 of SELECT * is taken as the trip key. Edit and delete identify the
                // record by this string. A cleared selection throws here and leaves no key.
                SelectedValue = d.Row[0].ToString();
            }
            catch (Exception) { SelectedValue = null; }
            finally { }
        }

        /// <summary>
        /// Checks and defaults every field, then either inserts a new trip or updates the one Edit
        /// loaded, depending on EditTripHistory. Blank number fields become 0, blank text fields
        /// become "N/D", and blank money fields become "0". A number field that will not parse
        /// throws, and the catch below reports the error.
        /// </summary>
        private void SaveButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            int TripNumber;

            string TruckAndTrailer;

            string DriverName;

            float LitresTransported;

            string Description;

            float DieselUsed;

            string TripOrigin;

            string TripDestination;

            string DriverAllowance;

            string OtherDetails;

            string OtherDetailsCost;

            string DepartureDate;

            string ReturnDate;

            try
            {

                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                // The new trip number is the current maximum plus one, so a maximum of 7 gives 8.
                // On an empty table MAX returns NULL, its string form is empty, int.Parse throws,
                // and numbering starts at 1. Edit mode computes this number too but does not use
                // it.
                Command = new SqlCeCommand("SELECT MAX(Trip_number) FROM TRIP_HISTORY", Connection);//gets max number and save record
                try
                {
                    TripNumber = int.Parse(Command.ExecuteScalar().ToString());
                    TripNumber = TripNumber + 1;
                }
                catch (Exception) { TripNumber = 1; }

                // This return, like the one below, happens with the connection open; the finally
                // block closes it.
                if (TruckAndTrailerComboBox.Text == "")
                { MainWindow.Msg("TRUCK AND TRAILER CAN NOT BE EMPTY"); return; }
                TruckAndTrailer = TruckAndTrailerComboBox.Text;

                // The driver name is always read from the vehicle chosen now, never from the
                // stored record, so editing a trip to use another truck also changes its driver.
                // When no vehicle matches, ExecuteScalar gives null, ToString throws, and the name
                // becomes "N/D".
                Command = new SqlCeCommand("SELECT DRIVER_NAME  FROM VEHICLES WHERE TRUCK_TRAILER=@TruckAndTrailer", Connection);
                Command.Parameters.AddWithValue("@TruckAndTrailer", TruckAndTrailer);
                try
                {
                    DriverName = Command.ExecuteScalar().ToString();
                }
                catch (Exception) { DriverName = "N/D"; }

                if (LitresTransportedTextBox.Text == "")
                { LitresTransported = 0; }
                else { LitresTransported = float.Parse(LitresTransportedTextBox.Text); }

                if (DescriptionComboBox.Text == "")
                { Description = "N/D"; }
                else { Description = DescriptionComboBox.Text; }


                if (DieselUsedTextBox.Text == "")
                { DieselUsed = 0; }
                else { DieselUsed = float.Parse(DieselUsedTextBox.Text); }

                if (TripOriginTextBox.Text == "")
                { TripOrigin = "N/D"; }
                else { TripOrigin = TripOriginTextBox.Text; }

                if (TripDestinationTextBox.Text == "")
                { TripDestination = "N/D"; }
                else { TripDestination = TripDestinationTextBox.Text; }

                if (DriverAllowanceTextBox.Text == "")
                { DriverAllowance = "0"; }
                else { DriverAllowance = DriverAllowanceTextBox.Text; }

                if (OtherDetailsTextBox.Text == "")
                { OtherDetails = "N/D"; }
                else { OtherDetails = OtherDetailsTextBox.Text; }

                if (OtherDetailsCostTextBox.Text == "")
                { OtherDetailsCost = "0"; }
                else { OtherDetailsCost = OtherDetailsCostTextBox.Text; }

                // Dates are stored as the picker's displayed text, or "N/D" when no date was
                // picked. Edit writes this text back into the pickers.
                if (DepartureDatePicker.SelectedDate == null)
                { DepartureDate = "N/D"; }
                else { DepartureDate = DepartureDatePicker.Text; }

                if (ReturnDatePicker.SelectedDate == null)
                { ReturnDate = "N/D"; }
                else { ReturnDate = ReturnDatePicker.Text; }


                /*
                 * There are two tasks Save and Edit, THey both call this
                 * function and this condition checks which task the 
                 * user wants
                 */

                if (!EditTripHistory)
                {
                    // When this returns true, nothing is saved and the form keeps its values.
                    if (MainWindow.AllertTrial("TRIP_HISTORY") == true)
                    { return; }



                    // VALUES binds by position, so the order here must match the table's column
                    // order. Description comes last here, while in the UPDATE it sits among the
                    // other columns.
                    Command = new SqlCeCommand("INSERT INTO TRIP_HISTORY VALUES(@TripNumber," +
                        "@TruckAndTrailer," +
                        "@DriverName," +
                        "@LitresTransported," +
                        "@DieselUsed," +
                        "@TripOrigin" + "," +
                        "@TripDestination" + "," +
                        "CAST(@DriverAllowance AS MONEY)" + "," +
                        "@OtherDetails," +
                        "CAST(@OtherDetailsCost AS MONEY)" + "," +
                        "@DepartureDate," +
                        "@ReturnDate" + "," +
                         "@Description)", Connection);
                    Command.Parameters.AddWithValue("@TripNumber", TripNumber.ToString());
                    Command.Parameters.AddWithValue("@TruckAndTrailer", TruckAndTrailer);
                    Command.Parameters.AddWithValue("@DriverName", DriverName);
                    Command.Parameters.AddWithValue("@LitresTransported", LitresTransported.ToString());
                    Command.Parameters.AddWithValue("@DieselUsed", DieselUsed.ToString());
                    Command.Parameters.AddWithValue("@TripOrigin", TripOrigin);
                    Command.Parameters.AddWithValue("@TripDestination", TripDestination);
                    // The amount is prefixed with "$" before the SQL CAST to MONEY, so 150 is sent
                    // as "$150". Text that cannot be cast makes the command fail.
                    Command.Parameters.AddWithValue("@DriverAllowance", "$" + DriverAllowance);
                    Command.Parameters.AddWithValue("@OtherDetails", OtherDetails);
                    Command.Parameters.AddWithValue("@OtherDetailsCost", "$" + OtherDetailsCost);
                    Command.Parameters.AddWithValue("@DepartureDate", DepartureDate);
                    Command.Parameters.AddWithValue("@ReturnDate", ReturnDate);
                    Command.Parameters.AddWithValue("@Description", Description);
                }


                /*
                 * Here edit records
                 */

                if (EditTripHistory)
                {
                    // The row is found by the trip number captured when Edit loaded the record.
                    Command = new SqlCeCommand("UPDATE TRIP_HISTORY SET " +
                        " Trip_number =@NewTripNumber," +
                        "Truck_trailer=@TruckAndTrailer," +
                        "Driver_name=@DriverName," +
                        "Total_litres_transported=@LitresTransported," +
                        "Description=@Description," +
                        "Diesel_used=@DieselUsed," +
                        "Trip_origin=@TripOrigin" +
                        ", Trip_destination =@TripDestination,"
                        + "Driver_allowance=CAST(@DriverAllowance AS MONEY)" + ","
                        + "Other_details=@OtherDetails" + ","
                        + "Other_details_cost =CAST(@OtherDetailsCost AS MONEY)" + ","
                        + " Departure_date=@DepartureDate" + ","
                        + "Return_date=@ReturnDate" +
                        "  WHERE Trip_number=@TripNumber ", Connection);
                    // Both the new and the matched trip number are EditedValue, so an edit never
                    // changes a record's key.
                    Command.Parameters.AddWithValue("@NewTripNumber", EditedValue);
                    Command.Parameters.AddWithValue("@TruckAndTrailer", TruckAndTrailer);
                    Command.Parameters.AddWithValue("@DriverName", DriverName);
                    Command.Parameters.AddWithValue("@LitresTransported", LitresTransported.ToString());
                    Command.Parameters.AddWithValue("@Description", Description);
                    Command.Parameters.AddWithValue("@DieselUsed", DieselUsed.ToString());
                    Command.Parameters.AddWithValue("@TripOrigin", TripOrigin);
                    Command.Parameters.AddWithValue("@TripDestination", TripDestination);
                    Command.Parameters.AddWithValue("@DriverAllowance", "$" + DriverAllowance);
                    Command.Parameters.AddWithValue("@OtherDetails", OtherDetails);
                    Command.Parameters.AddWithValue("@OtherDetailsCost", "$" + OtherDetailsCost);
                    Command.Parameters.AddWithValue("@DepartureDate", DepartureDate);
                    Command.Parameters.AddWithValue("@ReturnDate", ReturnDate);
                    Command.Parameters.AddWithValue("@TripNumber", EditedValue);


                }
                // This single call runs whichever command was built above: the INSERT or the
                // UPDATE.
                Command.ExecuteNonQuery();
                Connection.Close();
                // The list reloads after ClearAll so it shows every record. The mode resets only
                // after the history entry, because that entry reads EditTripHistory to choose its
                // text.
                ClearAll();
                LoadTripHistory();
                if (!EditTripHistory)
                { MainWindow.AddHistory("Added new Trip details"); }
                if (EditTripHistory) { MainWindow.AddHistory("Edited existing Trip Details"); }
                EditTripHistory = false;
                SelectedValue = null;
            }
            catch (Exception ex)
            {
                // Both branches keep EditTripHistory as it was, so a failed edit stays in edit
                // mode and the user can correct the fields and save again.
                if (EditTripHistory)
                {
                    EditTripHistory = true;
                }
                else
                {
                    EditTripHistory = false;
                }
                // A cast failure reports a message that contains "Expression". Either MONEY field
                // can cause it, so the message names both.
                if (ex.Message.Contains("Expression"))
                { MainWindow.Msg("DRIVER ALLOWANCE OR OTHER DETAILS COST WAS NOT IN A CORRECT FORMAT"); }
                else { MainWindow.Msg(ex.Message);}
            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                { Connection.Close(); }

            }
        }

        /// <summary>
        /// Builds a ReportPage and asks it to show the trip history report; this page does not
        /// navigate anywhere.
        /// </summary>
        private void ReportButton_Click(object sender, RoutedEventArgs e)
        {
            ReportPage reportpage = new ReportPage();
            reportpage.ShowTripHistoryReport();
        }

        /// <summary>
        /// Copies the selected record into the form, one scalar query per column, each matched on
        /// SelectedValue. The driver name is not loaded, because Save looks it up again from the
        /// vehicle.
        /// </summary>
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                if (SelectedValue == null)
                {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN  CLICK EDIT");
                    return;
                }
                Command = new SqlCeCommand("SELECT Truck_trailer FROM TRIP_HISTORY WHERE Trip_number=@TripNumber", Connection);
                Command.Parameters.AddWithValue("@TripNumber", SelectedValue);
                // If the record no longer exists, ExecuteScalar returns null and ToString throws.
                // The catch then turns edit mode off and clears the selection.
                TruckAndTrailerComboBox.Text = Command.ExecuteScalar().ToString();
				
                Command = new SqlCeCommand("SELECT Total_litres_transported FROM TRIP_HISTORY WHERE Trip_number=@TripNumber", Connection);
                Command.Parameters.AddWithValue("@TripNumber", SelectedValue);
                LitresTransportedTextBox.Text = Command.ExecuteScalar().ToString();
				
                Command = new SqlCeCommand("SELECT Description FROM TRIP_HISTORY WHERE Trip_number=@TripNumber", Connection);
                Command.Parameters.AddWithValue("@TripNumber", SelectedValue);
                DescriptionComboBox.Text = Command.ExecuteScalar().ToString();
				
                Command = new SqlCeCommand("SELECT Diesel_used FROM TRIP_HISTORY WHERE Trip_number=@TripNumber", Connection);
                Command.Parameters.AddWithValue("@TripNumber", SelectedValue);
                DieselUsedTextBox.Text = Command.ExecuteScalar().ToString();
				
                Command = new SqlCeCommand("SELECT Trip_origin FROM TRIP_HISTORY WHERE Trip_number=@TripNumber", Connection);
                Command.Parameters.AddWithValue("@TripNumber", SelectedValue);
                TripOriginTextBox.Text = Command.ExecuteScalar().ToString();
				
                Command = new SqlCeCommand("SELECT Trip_destination FROM TRIP_HISTORY WHERE Trip_number=@TripNumber", Connection);
                Command.Parameters.AddWithValue("@TripNumber", SelectedValue);
                TripDestinationTextBox.Text = Command.ExecuteScalar().ToString();
				
                Command = new SqlCeCommand("SELECT Driver_allowance FROM TRIP_HISTORY WHERE Trip_number=@TripNumber", Connection);
                Command.Parameters.AddWithValue("@TripNumber", SelectedValue);
                DriverAllowanceTextBox.Text = Command.ExecuteScalar().ToString();
				
                Command = new SqlCeCommand("SELECT Other_details FROM TRIP_HISTORY WHERE Trip_number=@TripNumber", Connection);
                Command.Parameters.AddWithValue("@TripNumber", SelectedValue);
                OtherDetailsTextBox.Text = Command.ExecuteScalar().ToString();
				
                Command = new SqlCeCommand("SELECT Other_details_cost FROM TRIP_HISTORY WHERE Trip_number=@TripNumber", Connection);
                Command.Parameters.AddWithValue("@TripNumber", SelectedValue);
                OtherDetailsCostTextBox.Text = Command.ExecuteScalar().ToString();
				
                Command = new SqlCeCommand("SELECT Departure_date FROM TRIP_HISTORY WHERE Trip_number=@TripNumber", Connection);
                Command.Parameters.AddWithValue("@TripNumber", SelectedValue);
                // The stored date text is handed to the picker, which parses it. "N/D" will not
                // give a date, so the picker stays empty and Save writes "N/D" again.
                DepartureDatePicker.Text = Command.ExecuteScalar().ToString();
				
                Command = new SqlCeCommand("SELECT  Return_date FROM TRIP_HISTORY WHERE Trip_number=@TripNumber", Connection);
                Command.Parameters.AddWithValue("@TripNumber", SelectedValue);
                ReturnDatePicker.Text = Command.ExecuteScalar().ToString();
                Connection.Close();
                //shows that the page is in editting mode instead of inserting mode
                EditTripHistory = true;
                // Edit mode is switched on only after every field has loaded, so a load that fails
                // partway leaves the page in insert mode.
                EditedValue = SelectedValue;

                /*
                 * End of loading
                 */
            }
            catch (Exception ex) { 
                EditTripHistory = false;
                SelectedValue = null;
                MainWindow.Msg(ex.Message);
                }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                { Connection.Close(); }
            }
        }

        /// <summary>
        /// Deletes the selected trip, logs the deletion and reloads the list. The finally block
        /// runs even after the early return for a missing selection, so edit mode and the selection
        /// are always reset.
        /// </summary>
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
                // Any record whose Trip_number matches SelectedValue is deleted. Nothing asks the
                // user to confirm first.
                Command = new SqlCeCommand("DELETE FROM TRIP_HISTORY WHERE Trip_number=@TripNumber", Connection);
                Command.Parameters.AddWithValue("@TripNumber", SelectedValue);
                Command.ExecuteNonQuery();
                MainWindow.AddHistory("Deleted Trip details");
                ClearAll();
                Connection.Close();
                LoadTripHistory();
            }
            catch (Exception ex) { MainWindow.Msg(ex.Message); }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                { Connection.Close(); }
                EditTripHistory = false;
                SelectedValue = null;
            }
        }

        /// <summary>
        /// Filters the list by the column named in SearchComboBox, matching the search text
        /// anywhere in the value. If either search field is empty, the full list is shown instead.
        /// </summary>
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            DataSet SearchDs;
            if (SearchComboBox.Text != "" && SearchTextBox.Text != "")
            {
                try
                {
                    Connection = new SqlCeConnection(ConnectionString);
                    Connection.Open();
                    Command = new SqlCeCommand("SELECT * FROM TRIP_HISTORY " +
                        "WHERE [" + SearchComboBox.Text.Replace("]", "]]") + "] LIKE  @SearchText", Connection);
                    Command.Parameters.AddWithValue("@SearchText", "%" + SearchTextBox.Text + "%");
                    Adapter = new SqlCeDataAdapter(Command);
                    SearchDs = new DataSet();
                    Adapter.Fill(SearchDs, "TRIP_HISTORY");
                    ListView.DataContext = SearchDs;
                    Connection.Close();
                }
                catch (Exception ex) { Connection.Close(); MainWindow.Msg(ex.Message); LoadTripHistory(); }
                finally { if (Connection.State == ConnectionState.Open)
                    Connection.Close();
                }
            }
            else { LoadTripHistory(); }
        }

        /// <summary>
        /// Clicking the home image opens the vehicles page.
        /// </summary>
        private void HomeImage_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            NavigationService.Navigate(new VehiclesPage());
        }
    }
}
