/*
 * Shows and edits the expense log kept in the EXPENSE table of a local SQL Server Compact
 * database, with vendor names taken from the VENDORS table. Every action opens its own connection
 * from ConnectionString, runs its commands and closes the connection again. The shared static
 * Connection, Command, Adapter and Table fields are overwritten by each method, so none of them
 * carries anything from one call to the next. Picking a row stores its record number in
 * SelectedValue. Edit copies that record into the form and turns on EditExpense, and Save then
 * runs an UPDATE in place of an INSERT. Save and Delete both reload the list afterwards.
 */
namespace DRAVOBEX
{
    using System;
    using System.Data;
    using System.Data.SqlServerCe;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for ExpensePage.xaml
    /// </summary>
    public partial class ExpensePage : Page
    {
        /// <summary>
        /// Every method opens a fresh connection from this string, and no connection is ever kept
        /// open between calls.
        /// </summary>
        private static string ConnectionString = "Data Source=Data\\DataBases\\MainData.sdf;PWD=YOUR_DATABASE_PASSWORD";
        /// <summary>
        /// These static fields are shared by every instance of the page, and each method reassigns
        /// them before it uses them.
        /// </summary>
        private static SqlCeDataAdapter Adapter = null;
        private static SqlCeConnection Connection = null;
        private static SqlCeCommand Command = null;
        private static DataTable Table = null;
        /// <summary>
        /// Save uses this flag to choose UPDATE over INSERT. It is true only from a successful Edit
        /// until the next successful Save or any Delete.
        /// </summary>
        private bool EditExpense = false;
        /// <summary>
        /// Holds the first column of the selected row as text, which is used as the Expense_number.
        /// It is null when nothing is selected or the selection can't be read, and Edit and Delete
        /// refuse to run while it is null.
        /// </summary>
        private string SelectedValue = null;
        // The number of the record that Edit loaded, which Save updates whatever row is picked
        // since
        private string EditedValue = null;

        public ExpensePage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Resets only the controls and leaves EditExpense alone, so a Save after a clear still
        /// runs an UPDATE if Edit ran earlier.
        /// </summary>
        private void ClearAll()
        {
            this.VendorComboBox.Text              = "";
            this.QuantityTextBox.Clear();
            this.VehicleTextBox.Clear();
            this.CostTextBox.Clear();
            this.DescriptionTextBox.Clear();
            this.ExpenseDatePicker.SelectedDate = null;
            this.SearchComboBox.Text = "";
            this.SearchTextBox.Clear();
        }

        private void LoadExpense()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                // Each call fills a new DataSet table named EXPENSE and hands it to the list, so
                // the old binding is replaced rather than added to.
                Command = new SqlCeCommand("SELECT * FROM EXPENSE", Connection);
                DataSet DataSet = new DataSet();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(DataSet, "EXPENSE");

                this.ListView.DataContext   = DataSet;
                Connection.Close();
            }
            catch (Exception ex)                  
            {
                MainWindow.Msg(ex.Message);
            }
            finally
            {
                // Runs only when an exception skipped the Close above; otherwise the connection is
                // already closed.
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
        }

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
                // Items are cleared before the fill, so repeated loads don't stack vendors. The
                // query returns one column, so each row adds one name and duplicate names are
                // kept.
                this.VendorComboBox.Items.Clear();

                foreach ( DataRow row in Table.Rows)                  
                {
                    foreach (DataColumn item in Table.Columns)
                    {
                        this.VendorComboBox.Items.Add(row[item].ToString());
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

        // This function invokes after the form appeared on the screen and enhance the performance when launching the program 
        private void ExpensePage__Loaded(object sender, RoutedEventArgs e)
        {
            this.LoadExpense();
            this.LoadVendors();
            // ClearAll comes last, so the vendor box starts empty even though it now holds items.
            this.ClearAll();
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The list is bound to a DataSet table, so its SelectedValue is a DataRowView.
                // When the selection is cleared, for example by a reload, rowView is null and
                // reading Row throws, and the catch sets SelectedValue to null.
                DataRowView rowView = (DataRowView)this.ListView.SelectedValue;
                this.SelectedValue  = rowView.Row[0].ToString();
            }
            catch (Exception ex)                  { this.SelectedValue = null; }
            finally                                {}
        }

        // Create or Edit the expense log 
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            int ExpenseID; string ExpenseValue, VendorValue, QuantityValue, CostValue, DescriptionValue, DateValue;
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                // The new number is the largest existing number plus one, so a maximum of 7 gives
                // 8. On an empty table the scalar's text does not parse, and the catch starts at
                // 1. The number is also worked out when editing, but in that case it is never
                // used.
                Command = new SqlCeCommand("SELECT MAX(Expense_number) FROM EXPENSE", Connection);
                try
                {
                    ExpenseID = int.Parse(Command.ExecuteScalar().ToString());
                    ExpenseID += 1;
                }
                catch (Exception ex){ ExpenseID = 1; }
                

                // Vehicle is the only required field. The return happens with the connection open,
                // and the finally block closes it.
                if (this.VehicleTextBox.Text == "") { MainWindow.Msg("VEHICLE  CAN NOT BE EMPTY"); return; }
                else                                { ExpenseValue = this.VehicleTextBox.Text; }

                // Blank optional fields are stored as "N/D", except the cost, which becomes "0" so
                // that the MONEY cast can still succeed.
                if (this.VendorComboBox.Text == "") { VendorValue = "N/D"; }
                else                                { VendorValue = this.VendorComboBox.Text; }

                if (this.QuantityTextBox.Text == "") { QuantityValue = "N/D"; }
                else                                 { QuantityValue = this.QuantityTextBox.Text; }

                if (this.CostTextBox.Text == "") { CostValue = "0"; }
                else                             { CostValue = this.CostTextBox.Text; }

                if (this.DescriptionTextBox.Text == "") { DescriptionValue = "N/D"; }
                else                                    { DescriptionValue = this.DescriptionTextBox.Text; }

                if (this.ExpenseDatePicker.SelectedDate == null) { DateValue = "N/D"; }
                else                                             { DateValue = this.ExpenseDatePicker.Text; }

                if(!this.EditExpense)
                {
                    // No record is inserted when MainWindow.AllertTrial("EXPENSE") returns true.
                    if (MainWindow.AllertTrial("EXPENSE")){ return; }

                    // The INSERT names no columns, so the seven values must follow the table's
                    // column order: number, vehicle, vendor, quantity, cost, description, date.
                    Command = new SqlCeCommand("INSERT INTO EXPENSE VALUES(@ExpenseID,@Vehicle,@Vendor,@Quantity,CAST(@Cost AS MONEY),@Description,@Date)", Connection);
                    Command.Parameters.AddWithValue("@ExpenseID", ExpenseID.ToString());
                }

                if (this.EditExpense)
                {
                    // Both the new number and the WHERE key are EditedValue, so the record keeps
                    // its number and only the other six columns change.
                    Command = new SqlCeCommand("UPDATE EXPENSE SET Expense_number =@NewNumber,Vehicle=@Vehicle,Vendor=@Vendor,Quantity=@Quantity,Cost=CAST(@Cost AS MONEY),Description=@Description,Date =@Date WHERE Expense_number=@SelectedValue", Connection);
                    Command.Parameters.AddWithValue("@NewNumber", this.EditedValue ?? "");
                    Command.Parameters.AddWithValue("@SelectedValue", this.EditedValue ?? "");
                }

                Command.Parameters.AddWithValue("@Vehicle", ExpenseValue);
                Command.Parameters.AddWithValue("@Vendor", VendorValue);
                Command.Parameters.AddWithValue("@Quantity", QuantityValue);
                // The cost is sent as text with "$" in front and converted by CAST AS MONEY, so
                // "12.5" is sent as "$12.5". A cost that isn't a number makes the cast fail, and
                // the catch below reports it.
                Command.Parameters.AddWithValue("@Cost", "$" + CostValue);
                Command.Parameters.AddWithValue("@Description", DescriptionValue);
                Command.Parameters.AddWithValue("@Date", DateValue);
                
                Command.ExecuteNonQuery();
                Connection.Close();


                //-----------------[  Clear Controls and reload the log database  ]-------------------
                this.ClearAll();
                this.LoadExpense();

                // The history text is chosen before the flag is reset two lines below.
                if (!this.EditExpense) { MainWindow.AddHistory("Added new record in expense list"); }
                if (this.EditExpense)  { MainWindow.AddHistory("Edited existing record in expense list"); }

                this.EditExpense = false; // Adding a record, Reset the edit button
                this.SelectedValue = null;
            }
            catch (Exception ex)                  
            {
                // A failed edit stays in edit mode so the user can correct the form and save
                // again. A failed insert drops the selection.
                if (EditExpense)   { this.EditExpense = true; }
                else               { this.SelectedValue = null;  this.EditExpense = false;  }


                // Errors whose message contains "Expression" are taken to come from the cost cast
                // and are shown as "Incorrect cost"; all others show their own message.
                if(ex.Message.Contains("Expression")) { MainWindow.Msg("Incorrect cost"); }
                else                                  { MainWindow.Msg(ex.Message); }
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
            ReportPage report = new ReportPage();
            report.ShowExpenseReport();
        }

        // Edit allows to change the selected data 
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                // The connection is opened before this check, and the return still passes through
                // finally, which closes it.
                if(this.SelectedValue == null)
                {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN CLICK EDIT");
                    return;
                }

                // Each column is read with its own scalar query on the same key. If the record no
                // longer exists, ExecuteScalar gives null, ToString throws, and the catch leaves
                // edit mode off.
                Command = new SqlCeCommand("SELECT Vehicle FROM EXPENSE WHERE Expense_number=@SelectedValue", Connection);
                Command.Parameters.AddWithValue("@SelectedValue", this.SelectedValue);
                this.VehicleTextBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Vendor FROM EXPENSE WHERE Expense_number=@SelectedValue", Connection);
                Command.Parameters.AddWithValue("@SelectedValue", this.SelectedValue);
                this.VendorComboBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Quantity FROM EXPENSE WHERE Expense_number=@SelectedValue", Connection);
                Command.Parameters.AddWithValue("@SelectedValue", this.SelectedValue);
                this.QuantityTextBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Cost FROM EXPENSE WHERE Expense_number=@SelectedValue", Connection);
                Command.Parameters.AddWithValue("@SelectedValue", this.SelectedValue);
                this.CostTextBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Description FROM EXPENSE WHERE Expense_number=@SelectedValue", Connection);
                Command.Parameters.AddWithValue("@SelectedValue", this.SelectedValue);
                this.DescriptionTextBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Date FROM EXPENSE WHERE Expense_number=@SelectedValue", Connection);
                Command.Parameters.AddWithValue("@SelectedValue", this.SelectedValue);
                // Setting the picker's Text makes it parse the stored date string into a selected
                // date.
                this.ExpenseDatePicker.Text = Command.ExecuteScalar().ToString();

                Connection.Close();

                // Edit mode and EditedValue are set only after all six fields have loaded, so a
                // partial load never makes Save run an UPDATE.
                this.EditExpense = true;
                this.EditedValue = this.SelectedValue;
            }
            catch (Exception ex)                    
            {
                this.EditExpense = false;
                this.SelectedValue = null;
                MainWindow.Msg(ex.Message);
            }
            finally                                  // This fucntion executes either successfully or unsuccessfully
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

                if (this.SelectedValue == null)
                {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN CLICK DELETE");
                    return;
                }

                Command = new SqlCeCommand("DELETE FROM EXPENSE WHERE Expense_number=@SelectedValue", Connection);
                Command.Parameters.AddWithValue("@SelectedValue", this.SelectedValue);
                Command.ExecuteNonQuery();
                MainWindow.AddHistory("Deleted Expense entry");
                this.ClearAll();
                Connection.Close();
                // LoadExpense is called after Close because it assigns a new connection to the
                // shared static field.
                this.LoadExpense();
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
                // Edit mode and the selection are always reset, even when nothing was selected or
                // the delete failed.
                this.EditExpense = false;
                this.SelectedValue = null;
            }
        }

        // This function is responsible for searching the database to make the search instant 
        // It uses the combo box to determine the search field then searches the database using LIKE operator 
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            // The search runs only when both a field and a text are given; otherwise the full list
            // is shown.
            if (this.SearchComboBox.Text != "" && this.SearchTextBox.Text != "")
            {
                try
                {
                    Connection = new SqlCeConnection(ConnectionString);
                    Connection.Open();
                    // A column name can't be a parameter, so the chosen field is wrapped in
                    // brackets with any "]" doubled to keep it one identifier. The text is wrapped
                    // in % for a substring match, so "Ford" becomes "%Ford%".
                    Command = new SqlCeCommand("SELECT * FROM EXPENSE WHERE [" + this.SearchComboBox.Text.Replace("]", "]]") + "] LIKE  @SearchText", Connection);
                    Command.Parameters.AddWithValue("@SearchText", "%" + this.SearchTextBox.Text + "%");
                    Adapter = new SqlCeDataAdapter(Command);
                    DataSet DataSet = new DataSet();
                    Adapter.Fill(DataSet, "EXPENSE");
                    this.ListView.DataContext = DataSet;
                    Connection.Close();
                }
                catch (Exception ex)
                {
                    // On failure the error is shown and the full list is reloaded, so the list
                    // never stays half filtered.
                    Connection.Close();
                    MainWindow.Msg(ex.Message);
                    LoadExpense();
                }
                finally
                {
                    if (Connection.State == ConnectionState.Open) Connection.Close();
                }
            }
            else
            {
                this.LoadExpense();
            }
        }

        private void HomeImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The home image leaves this page and opens the vehicles page.
            NavigationService.Navigate(new VehiclesPage());
        }
    }
}
