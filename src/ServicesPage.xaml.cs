/*
 * Lists, adds, edits, deletes and searches service records in the SERVICES table of a local SQL
 * Server Compact database, and fills the vehicle and vendor pickers from the VEHICLES and VENDORS
 * tables. Every handler opens a new connection into the shared static fields, runs its commands
 * and closes the connection in a finally block. Picking a row stores its key in SelectedValue.
 * Edit copies that record into the input controls and switches to edit mode. Save then updates
 * that record, or inserts a new one when not in edit mode, and returns to insert mode. Delete
 * removes the selected record and also leaves edit mode.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlServerCe;
using System.Windows.Controls;
using System.Windows;


namespace DRAVOBEX
{
    /// <summary>
    /// Interaction logic for ServicesPage.xaml
    /// </summary>
    public partial class ServicesPage : Page
    {
        /// <summary>
        /// The key of the row picked in the list, as a string, or null when none is picked. Save,
        /// Delete and a failed Edit reset it to null.
        /// </summary>
        string SelectedValue = null;
        // The service number of the record that Edit loaded, which Save updates whatever row is
        // picked since.
        string EditedValue = null;
        /// <summary>
        /// Every method builds a fresh connection from this string rather than keeping one open.
        /// </summary>
        static string ConnectionString = "Data Source=Data\\DataBases\\MainData.sdf;PWD=YOUR_DATABASE_PASSWORD";
        /// <summary>
        /// These static fields are shared by every ServicesPage instance and overwritten by each
        /// method, so they only ever hold the most recent adapter, connection, command or table.
        /// </summary>
        static SqlCeDataAdapter Adapter = null;
        static SqlCeConnection Connection = null;
        static SqlCeCommand Command = null;
        static DataTable Table = null;
        /// <summary>
        /// False means Save inserts a new record, true means it updates the record keyed by
        /// EditedValue.
        /// </summary>
        bool EditServices = false;
        /// <summary>
        /// The search handler puts the search combo text into the SQL only when it exactly matches
        /// one of these names. For example "Cost" is searched, while "cost" fails the match and the
        /// full list is reloaded instead.
        /// </summary>
        static readonly string[] SearchColumns = { "Service_number", "Truck_trailer", "Cost", "Description", "Kilometres", "Date", "Vendor", "Quantity" };

        public ServicesPage()
        {
            InitializeComponent();
        }   

        /// <summary>
        /// Empties the input and search controls only; SelectedValue and the edit mode are left as
        /// they are.
        /// </summary>
        private void ClearAll()
        {
            VendorComboBox.Text = "";
            QuantityTextBox.Clear();
            TruckAndTrailerComboBox.Text = "";
            CostTextBox.Clear();
            DescriptionTextBox.Clear();
            KilometresTextBox.Clear();
            ServiceDatePicker.SelectedDate = null;

            SearchComboBox.Text = "";
            SearchTextBox.Clear();
        }
        /// <summary>
        /// Fills a DataSet table named "SERVICES" with every record and makes it the list's
        /// DataContext. On an error the message is shown and the list keeps its previous data.
        /// </summary>
        private void LoadServices()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                Command = new SqlCeCommand("SELECT * FROM SERVICES", Connection);
                DataSet Services = new DataSet();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(Services, "SERVICES");
                ListView.DataContext = Services;
                Connection.Close();
            }
            catch (Exception ex)
            {
                MainWindow.Msg(ex.Message);
            }
            finally
            {
                 if(Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
        }
        /// <summary>
        /// Rebuilds the vehicle picker. The loop adds every column of every row, and the query
        /// returns one column, so each vehicle yields one item. Clearing the items first stops
        /// repeated loads from adding duplicates.
        /// </summary>
        private void LoadVehicles()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                Command = new SqlCeCommand("SELECT Truck_trailer FROM VEHICLES", Connection);
                Table = new DataTable();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(Table);
                TruckAndTrailerComboBox.Items.Clear();
                foreach (DataRow row in Table.Rows)
                {
                    foreach (DataColumn col in Table.Columns)
                    {
                        TruckAndTrailerComboBox.Items.Add(row[col].ToString());
                    }
                }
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
        /// Same pattern as LoadVehicles, giving one vendor picker item per NAME value.
        /// </summary>
        private void LoadVendors()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                Command = new SqlCeCommand("SELECT NAME FROM VENDORS", Connection);
                Table = new DataTable();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(Table);
                VendorComboBox.Items.Clear();
                foreach (DataRow row in Table.Rows)
                {
                    foreach (DataColumn col in Table.Columns)
                    {
                        VendorComboBox.Items.Add(row[col].ToString());
                    }
                }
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
        /// ClearAll runs last so the pickers keep their loaded items but start with empty text.
        /// </summary>
        private void ServicesPage__Loaded(object sender, RoutedEventArgs e)
        {
              LoadServices();
              LoadVehicles();
              LoadVendors();
              ClearAll();
        }
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // When the selection is cleared, SelectedValue is null and the cast gives null, so
                // the Row access throws and the catch runs.
                DataRowView drv = (DataRowView)ListView.SelectedValue;
                // The first column of the selected row is the service number, which Edit and
                // Delete use as the record key.
                SelectedValue = drv.Row[0].ToString();
            }
            catch (Exception)
            {
                // Nothing is selected, so Edit and Delete ask for a row.
                SelectedValue = null;
            }
            finally
            {
                
            }
        }

        /// <summary>
        /// Works out the next service number, checks and defaults the inputs, then runs an INSERT
        /// or an UPDATE depending on EditServices. After success it reloads the list, writes a
        /// history entry and returns to insert mode.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            int Index;
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                // The next number is MAX plus one; with a largest number of 7 the new record gets
                // 8. On an empty table MAX yields DBNull, whose text is empty, so int.Parse throws
                // and Index becomes 1. An update also computes Index but never uses it.
                Command = new SqlCeCommand("SELECT MAX(Service_number) FROM SERVICES", Connection);
                try
                {
                    Index = int.Parse(Command.ExecuteScalar().ToString());
                    Index = Index + 1;

                }catch(Exception)
                {
                    Index = 1;
                }

                // This return and the later ones leave the connection open; the finally block
                // closes it.
                if(TruckAndTrailerComboBox.Text == "")
                {
                    MainWindow.Msg("TRUCK AND TRAILER CAN NOT BE EMPTY");
                    return;
                }

                string TruckTrailer = TruckAndTrailerComboBox.Text;

                // Empty vendor, quantity, description and date are stored as "N/D".
                string Vendor;
                if(VendorComboBox.Text == "")
                {
                    Vendor = "N/D";
                }
                else
                {
                    Vendor = VendorComboBox.Text;
                }

                string Quantity;
                if(QuantityTextBox.Text == "")
                {
                    Quantity = "N/D";
                }
                else
                {
                    Quantity =QuantityTextBox.Text;
                }

                string Cost;
                // An empty cost becomes "0", which is sent as "$0" to the MONEY cast below.
                if(CostTextBox.Text == "")
                {
                    Cost = "0";
                }
                else
                {
                    Cost = CostTextBox.Text;
                }

                string Description;
                if(DescriptionTextBox.Text == "")
                {
                    Description = "N/D";
                }
                else
                {
                    Description = DescriptionTextBox.Text;
                }

                // An empty field is stored as 0. Otherwise the text is parsed with the current
                // culture, and text that fails to parse stops the save with a message. The value
                // is sent as a string.
                float Kilometres;
                if(KilometresTextBox.Text == "")
                {
                    Kilometres = 0;
                }
                else
                {
                    try
                    {
                        Kilometres = float.Parse(KilometresTextBox.Text);

                    }catch(Exception)
                    {
                        MainWindow.Msg("INCORRECT KILOMETRES DATA");
                        return;
                    }

                }

                // The picker's displayed text is stored, not its DateTime value, so the stored
                // form follows the picker's display format.
                string Date;
                if (ServiceDatePicker.SelectedDate == null)
                {
                    Date = "N/D";
                }
                else
                {
                    Date = ServiceDatePicker.Text;
                }

                if (EditServices == false)
                {
                    // When MainWindow.AllertTrial returns true for "SERVICES", nothing is
                    // inserted. Updates are not subject to this check.
                    if (MainWindow.AllertTrial("SERVICES") == true)
                    {
                        return;
                    }
                    // VALUES is positional, so the parameter order must match the column order of
                    // SERVICES. The cost is prefixed with "$" before the MONEY cast, so "12.50" is
                    // sent as "$12.50". A cost the cast cannot convert fails at ExecuteNonQuery
                    // and lands in the catch.
                    Command = new SqlCeCommand("INSERT INTO SERVICES VALUES(@Index,@TruckTrailer,CAST(@Cost AS MONEY),@Description,@Kilometres,@Date,@Vendor,@Quantity)",Connection); 
                    Command.Parameters.AddWithValue("@Index", Index.ToString());
                    Command.Parameters.AddWithValue("@TruckTrailer", TruckTrailer);
                    Command.Parameters.AddWithValue("@Cost", "$" + Cost);
                    Command.Parameters.AddWithValue("@Description", Description);
                    Command.Parameters.AddWithValue("@Kilometres", Kilometres.ToString());
                    Command.Parameters.AddWithValue("@Date", Date);
                    Command.Parameters.AddWithValue("@Vendor", Vendor);
                    Command.Parameters.AddWithValue("@Quantity", Quantity);
                }
                if (EditServices == true)
                {
                    // Service_number is written back with its own edited value, so an edit never
                    // renumbers a record.
                    Command = new SqlCeCommand("UPDATE SERVICES SET Service_number=@ServiceNumber,Truck_trailer=@TruckTrailer,Cost=CAST(@Cost AS MONEY), Description =@Description,Vendor=@Vendor,Quantity=@Quantity,Kilometres=@Kilometres,Date=@Date WHERE Service_number=@SelectedValue",Connection); 
                    Command.Parameters.AddWithValue("@ServiceNumber", (object)EditedValue ?? DBNull.Value);
                    Command.Parameters.AddWithValue("@TruckTrailer", TruckTrailer);
                    Command.Parameters.AddWithValue("@Cost", "$" + Cost);
                    Command.Parameters.AddWithValue("@Description", Description);
                    Command.Parameters.AddWithValue("@Vendor", Vendor);
                    Command.Parameters.AddWithValue("@Quantity", Quantity);
                    Command.Parameters.AddWithValue("@Kilometres", Kilometres.ToString());
                    Command.Parameters.AddWithValue("@Date", Date);
                    Command.Parameters.AddWithValue("@SelectedValue", (object)EditedValue ?? DBNull.Value);
                }

                Command.ExecuteNonQuery();

                // Closed before LoadServices, which opens its own connection and replaces the
                // static Connection.
                Connection.Close();
                ClearAll(); 
                LoadServices();

                // History is written only after the command has run without an exception.
                if (EditServices == false)
                {
                    MainWindow.AddHistory("Added new record in service list");
                }
                if (EditServices == true)
                {
                    MainWindow.AddHistory("Edited existing record in service list");
                }

                // Resetting here makes the next Save an insert unless Edit is clicked again.
                EditServices = false;
                SelectedValue = null;

                
            }catch(Exception ex)
            {
                // After a failed update, edit mode and EditedValue stay set, so correcting the
                // fields and saving again still updates the same record. After a failed insert,
                // the selection is cleared.
                if (EditServices == true)
                {
                    EditServices = true;
                }
                else
                {
                    EditServices = false;
                    SelectedValue = null;
                }

                // Any error whose message contains "Expression" is reported as a bad cost; all
                // others are shown as they are.
                if (ex.Message.Contains("Expression"))
                {
                    MainWindow.Msg("Incorrect Service cost");
                }
                else
                {
                    MainWindow.Msg(ex.Message);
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

        /// <summary>
        /// Creates a ReportPage without navigating to it and calls its ShowServicesReport.
        /// </summary>
        private void ReportButton_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowServicesReport();
        }

        /// <summary>
        /// Copies the selected record into the input controls and switches Save into update mode
        /// for that record's key.
        /// </summary>
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                // The connection is already open here; returning hands it to the finally block to
                // close.
                if (SelectedValue == null)
                {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN CLICK EDIT");
                    return;
                }
                // Each field is read with a separate query on the same open connection; if the
                // record is gone, ExecuteScalar returns null, the ToString throws and the catch
                // leaves edit mode and shows the error.
                Command = new SqlCeCommand("SELECT Truck_trailer FROM SERVICES WHERE Service_number=@SelectedValue", Connection);
                Command.Parameters.AddWithValue("@SelectedValue", SelectedValue);
                TruckAndTrailerComboBox.Text = Command.ExecuteScalar().ToString();
                Command = new SqlCeCommand("SELECT Cost FROM SERVICES WHERE Service_number=@SelectedValue",Connection);
                Command.Parameters.AddWithValue("@SelectedValue", SelectedValue);
                CostTextBox.Text = Command.ExecuteScalar().ToString();
                Command = new SqlCeCommand("SELECT Quantity FROM SERVICES WHERE Service_number=@SelectedValue",Connection);
                Command.Parameters.AddWithValue("@SelectedValue", SelectedValue);
                QuantityTextBox.Text = Command.ExecuteScalar().ToString();
                Command = new SqlCeCommand("SELECT Vendor FROM SERVICES WHERE Service_number=@SelectedValue",Connection);
                Command.Parameters.AddWithValue("@SelectedValue", SelectedValue);
                VendorComboBox.Text = Command.ExecuteScalar().ToString();
                Command = new SqlCeCommand("SELECT Description FROM SERVICES WHERE Service_number=@SelectedValue",Connection);
                Command.Parameters.AddWithValue("@SelectedValue", SelectedValue);
                DescriptionTextBox.Text = Command.ExecuteScalar().ToString();
                Command = new SqlCeCommand("SELECT Kilometres FROM SERVICES WHERE Service_number=@SelectedValue",Connection);
                Command.Parameters.AddWithValue("@SelectedValue", SelectedValue);
                KilometresTextBox.Text = Command.ExecuteScalar().ToString();
                Command = new SqlCeCommand("SELECT Date FROM SERVICES WHERE Service_number=@SelectedValue",Connection);
                Command.Parameters.AddWithValue("@SelectedValue", SelectedValue);
                ServiceDatePicker.Text = Command.ExecuteScalar().ToString();

                Connection.Close();

                // Edit mode and EditedValue are set only after all seven reads have succeeded.
                EditServices = true;
                EditedValue = SelectedValue;
            }
            catch (Exception ex)
            {
                // Any failure, including a missing record, leaves insert mode, so the next Save
                // adds a new record from whatever the fields hold.
                EditServices = false;
                SelectedValue = null;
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
        /// Deletes the record whose key is in SelectedValue, clears the inputs and reloads the
        /// list.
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

                Command = new SqlCeCommand("DELETE FROM SERVICES WHERE Service_number=@SelectedValue",Connection);
                Command.Parameters.AddWithValue("@SelectedValue", SelectedValue);
                Command.ExecuteNonQuery();
                MainWindow.AddHistory("Deleted record in Services  list");

                // Clearing before the reload also drops any fields that a pending edit had filled
                // in.
                ClearAll();

                Connection.Close();

                LoadServices();

            }catch(Exception ex)
            {
                MainWindow.Msg(ex.Message);
            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
                // These resets run on every path, including no selection and a failed delete, so
                // any pending edit is abandoned.
                EditServices = false;
                SelectedValue = null;
            }
        }
        
        /// <summary>
        /// Searches only when both search boxes have text and the column is listed in
        /// SearchColumns; otherwise it shows the full list. The column name is concatenated into
        /// the SQL, while the search text is a parameter wrapped in % signs for a substring match.
        /// For example, column "Vendor" with text "oil" runs Vendor LIKE '%oil%'.
        /// </summary>
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            if (SearchComboBox.Text != "" && SearchTextBox.Text != "" && SearchColumns.Contains(SearchComboBox.Text))
            {
                try
                {
                    Connection = new SqlCeConnection(ConnectionString);
                    Connection.Open();
                    Command = new SqlCeCommand("SELECT * FROM SERVICES WHERE " + SearchComboBox.Text + " LIKE @Search", Connection);
                    Command.Parameters.AddWithValue("@Search", "%" + SearchTextBox.Text + "%");
                    Adapter = new SqlCeDataAdapter(Command);
                    DataSet Services = new DataSet();
                    Adapter.Fill(Services, "SERVICES");
                    ListView.DataContext = Services;
                    Connection.Close();
                }
                catch (Exception ex)
                {
                    // After an error the full list is reloaded, so the list never shows
                    // half-applied search results.
                    Connection.Close();
                    MainWindow.Msg(ex.Message);
                    LoadServices();
                }
                finally
                {
                    if(Connection.State == ConnectionState.Open)
                    Connection.Close();
                }
            }
            else
            {
                LoadServices();

            }
        }

        /// <summary>
        /// The home image navigates to a new VehiclesPage instance.
        /// </summary>
        private void HomeImage_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            NavigationService.Navigate(new VehiclesPage());
        }

    }
}
