/*
 * Keeps a list of tire receipts in the TIRE_IN table of a SQL Server Compact database, along with
 * running stock balances for NEW and RETREAD tires. Picking a row stores its Entry_number. Edit
 * loads that record into the form and arms edit mode, and Save then either inserts a new record or
 * updates the edited one. A successful save or delete writes the resulting balances into every row
 * of both TIRE_IN and TIRE_OUT, so any row holds the current totals. The connection, command and
 * adapter are static fields that each action replaces, and each action reloads the list when it is
 * done.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;
using System.Data.SqlServerCe;

namespace DRAVOBEX
{
    public partial class TireInPage : System.Windows.Controls.Page
    {
        private static string ConnectionString = @"Data Source=Data\DataBases\MainData.sdf;PWD=YOUR_DATABASE_PASSWORD";
        private static SqlCeDataAdapter Adapter = null;
        /// <summary>
        /// Static, so one connection, command and adapter are shared by every method and every
        /// instance of this page; each handler assigns a new connection before it uses it.
        /// </summary>
        private static SqlCeConnection Connection = null;
        private static SqlCeCommand Command = null;
        private static DataTable Table = null;
        /// <summary>
        /// Entry_number of the row picked in the list, as text; null means nothing is picked, and
        /// Edit and Delete check for that first.
        /// </summary>
        private string SelectedValue = null;
        /// <summary>
        /// Chooses between inserting (false) and updating the record loaded by Edit (true); a
        /// successful Edit sets it, and a successful Save or any Delete clears it.
        /// </summary>
        bool EditTireIn;
        /// <summary>
        /// Entry_number of the record that Edit loaded, which Save updates whatever row is picked
        /// since.
        /// </summary>
        private string EditedValue = null;
        /// <summary>
        /// OldQuantity and OldCondition are set only by EditButton_Click and read only on the edit
        /// path of SaveButton_Click; NewQuantity holds the quantity parsed during the current save.
        /// </summary>
        int OldQuantity, NewQuantity;
        /// <summary>
        /// Condition the record had when Edit loaded it; Save compares it with the chosen condition
        /// to move the old quantity from one balance to the other.
        /// </summary>
        string OldCondition;
        /// <summary>
        /// Balances read back from TIRE_IN and the balances computed from them; only the edit path
        /// of Save uses these.
        /// </summary>
        int OldBalanceTireNew, OldBalanceTireRetread, NewBalanceTireNew,NewBalanceTireRetread;
        public TireInPage()
        {
            InitializeComponent();
        }

        //CLEAR FIELDS FUNCTION
        void ClearAll()
        {
            // Resets every input, including the search fields; EditTireIn and SelectedValue are
            // left alone, so callers clear them separately.
            TireInDatePicker.SelectedDate = null;
            DescriptionTextBox.Clear();
            BrandTextBox.Clear();
            ConditionComboBox.Text = "";
            QuantityTextBox.Clear();
            SearchComboBox.Text = "";
            SearchTextBox.Clear();
        }

        //LOAD TIRE IN FUNCTION
        void LoadTireIn()
        {
            try
            {
                // Fills a new DataSet with all of TIRE_IN under the table name TIRE_IN and makes
                // it the list's DataContext, replacing any search result shown before.
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                Command = new SqlCeCommand("SELECT * FROM TIRE_IN", Connection);
                DataSet ds = new DataSet();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(ds, "TIRE_IN");
                ListView.DataContext = ds;
                Connection.Close();
            }
            catch (Exception ex)
            {
                MainWindow.Msg(ex.Message);
            }
            finally
            {
                // Reached when an exception is thrown while the connection is open, so the
                // connection is not left open.
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
        }

        //PAGE LOADED EVENT
        private void TireInPage__Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every page load, so returning to the page reloads the list and empties the
            // form.
            LoadTireIn();
            ClearAll();           
        }

        //SELECTED VALUE
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The cast throws when the selection is cleared (SelectedValue is then null), and
                // the catch then clears SelectedValue too, so Edit and Delete ask for a row.
                DataRowView Row = (DataRowView)ListView.SelectedValue;
                // Column 0 is taken as Entry_number, so Entry_number must stay the first column of
                // TIRE_IN, as the INSERT in Save also assumes.
                SelectedValue = Row.Row.ItemArray[0].ToString();
            }
            catch(Exception)
            { SelectedValue = null; }
            finally
            { }
        }

        //SAVE FUNCTION
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            int InSerialNumber;
            string InDate, InDescription, InBrand, InCondition;
            int InQuantity, InBalanceTireNew, InBalanceTireRetread, InBalanceTireNewIn,InBalanceTireNewOut,InBalanceTireRetreadIn,InBalanceTireRetreadOut;

            try 
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                // The next entry number is one above the highest stored. On an empty table MAX
                // gives DBNull, whose empty text fails to parse, so numbering starts at 1.
                // Example: a maximum of 41 gives 42.
                Command = new SqlCeCommand("SELECT MAX(Entry_number) FROM TIRE_IN", Connection);
                try
                {
                    InSerialNumber = int.Parse(Command.ExecuteScalar().ToString());
                    InSerialNumber = InSerialNumber + 1;
                }
                catch (Exception)
                {
                    InSerialNumber = 1;
                }
             
                // A missing date, description or brand is stored as the text N/D rather than left
                // empty; the date is stored as the picker's display text.
                if (TireInDatePicker.SelectedDate == null)
                {
                    InDate = "N/D";
                }
                else 
                {
                    InDate = TireInDatePicker.Text;
                }

                if (DescriptionTextBox.Text == "")
                {
                    InDescription = "N/D";
                }
                else
                {
                    InDescription = DescriptionTextBox.Text;
                }

                if (BrandTextBox.Text == "")
                {
                    InBrand = "N/D";
                }
                else
                {
                    InBrand = BrandTextBox.Text;
                }

                // Condition is the only required field, because the balance branches below compare
                // it with NEW and RETREAD.
                if (ConditionComboBox.Text == "")
                {
                    MainWindow.Msg("YOU MUST SPECIFY TIRE CONDITION");
                    return;
                }
                else 
                { 
                InCondition = ConditionComboBox.Text; 
                }

                // An empty quantity counts as 0. Text that does not parse as an integer stops the
                // save with a message, and finally closes the connection.
                if (QuantityTextBox.Text == "")
                {
                    InQuantity = 0;
                    NewQuantity = 0;
                }
                else 
                {
                    try
                    {
                        InQuantity = int.Parse(QuantityTextBox.Text);
                        NewQuantity = int.Parse(QuantityTextBox.Text);
                    }
                    catch (Exception)
                    {
                        MainWindow.Msg("ONLY NUMERIC VALUES ARE ALLOWED IN QUANTITY");
                        return;
                    }
                }

                //CALCULATE BALANCE NEW
                if (InCondition == "NEW")
                {
                    // For a NEW entry, the NEW balance is every NEW tire received, plus this
                    // quantity, minus every NEW tire issued in TIRE_OUT. A SUM over no rows is
                    // DBNull, which fails to parse and counts as 0.
                    try
                    {
                        Command = new SqlCeCommand("SELECT SUM(Quantity) From  TIRE_IN WHERE CONDITION='NEW' ", Connection);
                        InBalanceTireNewIn = int.Parse(Command.ExecuteScalar().ToString());
                    }
                    catch
                    {
                        InBalanceTireNewIn = 0;
                    }

                    try
                    {
                        Command = new SqlCeCommand("SELECT SUM(Quantity) From  TIRE_OUT WHERE CONDITION='NEW' ", Connection);
                        InBalanceTireNewOut = int.Parse(Command.ExecuteScalar().ToString());
                    }
                    catch
                    {
                        InBalanceTireNewOut = 0;
                    }
                   
                    // Example: 30 received, 6 being added and 12 issued gives 24. These In
                    // balances are written only on the insert path; the edit path computes its own
                    // below.
                    InBalanceTireNew = (InBalanceTireNewIn + InQuantity) - InBalanceTireNewOut;
                }
                else
                {
                    // For an entry that is not NEW, the NEW balance is carried over from the rows.
                    // Every row holds the same value, so the first value returned is the current
                    // one, and an empty table gives 0.
                    Command = new SqlCeCommand("SELECT DISTINCT(Balance_tire_new) FROM  TIRE_IN  ", Connection);
                    try
                    {
                        InBalanceTireNew = int.Parse(Command.ExecuteScalar().ToString());
                    }
                    catch (Exception)
                    {
                        InBalanceTireNew = 0;
                    }
                   
                }

                //CALCULATE BALANCE RETREAD
                if (InCondition == "RETREAD")
                {
                    // Same calculation as for NEW, over the RETREAD rows of both tables.
                    try
                    {
                        Command = new SqlCeCommand("SELECT SUM(Quantity) From  TIRE_IN WHERE CONDITION='RETREAD' ", Connection);
                        InBalanceTireRetreadIn = int.Parse(Command.ExecuteScalar().ToString());
                    }
                    catch
                    {
                        InBalanceTireRetreadIn = 0;
                    }

                    try
                    {
                        Command = new SqlCeCommand("SELECT SUM(Quantity) From  TIRE_OUT WHERE CONDITION='RETREAD' ", Connection);
                        InBalanceTireRetreadOut = int.Parse(Command.ExecuteScalar().ToString());
                    }
                    catch
                    {
                        InBalanceTireRetreadOut = 0;
                    }
                    
                    InBalanceTireRetread = (InBalanceTireRetreadIn + InQuantity) - InBalanceTireRetreadOut;
                }
                else
                {
                    // Carries over the stored RETREAD balance in the same way as the NEW balance
                    // above.
                    Command = new SqlCeCommand("SELECT DISTINCT(Balance_tire_retread) FROM  TIRE_IN ", Connection);
                    try
                    {
                        InBalanceTireRetread = int.Parse(Command.ExecuteScalar().ToString());
                    }
                    catch (Exception)
                    {
                        InBalanceTireRetread = 0;
                    }
                   
                }

                //SAVE INTO TIRE_IN TABLE
                if (EditTireIn == false)
                {
                    // A true result from MainWindow.AllertTrial for TIRE_IN stops the save before
                    // anything is written.
                    if (MainWindow.AllertTrial("TIRE_IN") == true)
                    {
                        return;
                    }

                    // Values are given by position with Entry_number first, so this statement
                    // depends on the table's column order; the numbers are passed as text.
                    Command = new SqlCeCommand("INSERT INTO TIRE_IN VALUES(@EntryNumber,@Date,@Description,@Brand,"
                        + "@Condition,@Quantity,@BalanceTireNew,@BalanceTireRetread)", Connection);
                    Command.Parameters.AddWithValue("@EntryNumber", InSerialNumber.ToString());
                    Command.Parameters.AddWithValue("@Date", InDate);
                    Command.Parameters.AddWithValue("@Description", InDescription);
                    Command.Parameters.AddWithValue("@Brand", InBrand);
                    Command.Parameters.AddWithValue("@Condition", InCondition);
                    Command.Parameters.AddWithValue("@Quantity", InQuantity.ToString());
                    Command.Parameters.AddWithValue("@BalanceTireNew", InBalanceTireNew.ToString());
                    Command.Parameters.AddWithValue("@BalanceTireRetread", InBalanceTireRetread.ToString());
                    Command.ExecuteNonQuery();

                    // Rewrites the balances in every row of TIRE_IN, then TIRE_OUT, with no WHERE
                    // clause. This keeps all rows holding the same totals, which the DISTINCT
                    // reads in Save rely on.
                    Command = new SqlCeCommand("UPDATE TIRE_IN SET Balance_tire_new='" + InBalanceTireNew + "', Balance_tire_retread='" + InBalanceTireRetread + "'",Connection);
                    Command.ExecuteNonQuery();

                    Command = new SqlCeCommand("UPDATE TIRE_OUT  SET Balance_tire_new='" + InBalanceTireNew + "', Balance_tire_retread='" + InBalanceTireRetread + "'", Connection);
                    Command.ExecuteNonQuery();
                }                
   
                //UPDATE TIRE_IN AND TIRE_OUT TABLES
                if (EditTireIn == true)
                {
                    // Reads the current totals from the rows; on an empty table ExecuteScalar
                    // returns null, and the ToString call throws into the catch.
                    Command = new SqlCeCommand("SELECT DISTINCT(Balance_tire_new) FROM  TIRE_IN ", Connection);
                    OldBalanceTireNew = int.Parse(Command.ExecuteScalar().ToString());

                    Command = new SqlCeCommand("SELECT DISTINCT(Balance_tire_retread) FROM  TIRE_IN ", Connection);
                    OldBalanceTireRetread = int.Parse(Command.ExecuteScalar().ToString());

                    // A changed condition moves the old quantity from the old condition's balance
                    // to the new one's, so that the change in quantity below lands on the new one.
                    if (InCondition != OldCondition)
                    {
                        // Example: a record of 4 changed from NEW to RETREAD, with balances of 20
                        // and 10, gives 16 and 14 before the quantity change is applied; any old
                        // condition other than NEW is treated as RETREAD.
                        if (OldCondition == "NEW") { OldBalanceTireNew -= OldQuantity; OldBalanceTireRetread += OldQuantity; }
                        else { OldBalanceTireRetread -= OldQuantity; OldBalanceTireNew += OldQuantity; }
                    }

                    //CALCULATE BALANCE NEW
                    if (InCondition == "NEW")
                    {
                        // The balance moves by the change in quantity only. Example: an old
                        // quantity of 8 edited to 5 with a balance of 20 gives 17.
                        if (NewQuantity == OldQuantity)
                        {
                            NewBalanceTireNew = OldBalanceTireNew;
                        }
                        else if (NewQuantity > OldQuantity)
                        {
                            NewBalanceTireNew = OldBalanceTireNew + (NewQuantity - OldQuantity);
                        }
                        else if (NewQuantity < OldQuantity)
                        {
                            NewBalanceTireNew = OldBalanceTireNew - (OldQuantity - NewQuantity);
                        }
                        else
                        {
                            NewBalanceTireNew = 0;
                        }
                    }
                    else
                    {
                        // The balance of the condition that was not chosen keeps its value after
                        // the move above, if there was one.
                        NewBalanceTireNew = OldBalanceTireNew;
                    }

                    //CALCULATE BALANCE RETREAD
                    if (InCondition == "RETREAD")
                    {
                        // Example: a RETREAD record raised from 3 to 7 with a balance of 10 gives
                        // 14.
                        if (NewQuantity == OldQuantity)
                        {
                            NewBalanceTireRetread = OldBalanceTireRetread;
                        }
                        else if (NewQuantity > OldQuantity)
                        {
                            NewBalanceTireRetread = OldBalanceTireRetread + (NewQuantity - OldQuantity);
                        }
                        else if (NewQuantity < OldQuantity)
                        {
                            NewBalanceTireRetread = OldBalanceTireRetread - (OldQuantity - NewQuantity);
                        }
                        else
                        {
                            NewBalanceTireRetread = 0;
                        }
                    }
                    else
                    {
                        NewBalanceTireRetread = OldBalanceTireRetread;
                    }
                    
                    // Entry_number is set back to the edited record's value, so an edit never
                    // renumbers the row.
                    Command = new SqlCeCommand("UPDATE TIRE_IN SET Entry_number =@EntryNumber,Date=@Date,Description=@Description,Brand=@Brand,Condition=" + 
                        "@Condition,Quantity=@Quantity  WHERE Entry_number=@SelectedEntryNumber", Connection);
                    // The balance columns are not part of this update; the next two statements set
                    // them for all rows.
                    Command.Parameters.AddWithValue("@EntryNumber", EditedValue);
                    Command.Parameters.AddWithValue("@Date", InDate);
                    Command.Parameters.AddWithValue("@Description", InDescription);
                    Command.Parameters.AddWithValue("@Brand", InBrand);
                    Command.Parameters.AddWithValue("@Condition", InCondition);
                    Command.Parameters.AddWithValue("@Quantity", InQuantity.ToString());
                    Command.Parameters.AddWithValue("@SelectedEntryNumber", EditedValue);
                    Command.ExecuteNonQuery();

                    // The same all-row rewrite as on the insert path, using the balances computed
                    // for the edit.
                    Command = new SqlCeCommand("UPDATE TIRE_IN SET Balance_tire_new='" + NewBalanceTireNew + "', Balance_tire_retread='" + NewBalanceTireRetread + "'", Connection);
                    Command.ExecuteNonQuery();

                    Command = new SqlCeCommand("UPDATE TIRE_OUT  SET Balance_tire_new='" + NewBalanceTireNew + "', Balance_tire_retread='" + NewBalanceTireRetread + "'", Connection);
                    Command.ExecuteNonQuery();
                }

                // Closed before LoadTireIn, which replaces the static Connection with its own, so
                // this connection is not left open.
                Connection.Close();
                ClearAll();
                LoadTireIn();
                if (EditTireIn == false)
                {
                    MainWindow.AddHistory("Added new record in Tire in list");
                }
                if (EditTireIn == true)
                {
                    MainWindow.AddHistory("Edited existing record in Tire in  list"); 
                }
                // Leaving edit mode after a successful save makes the next Save insert again.
                EditTireIn = false;
                SelectedValue = null;
            }
            catch (Exception ex)
            {
                // On failure a pending edit stays armed, so Save can be retried on the same
                // record; a failed insert drops the selection.
                if (EditTireIn == true)
                {
                    EditTireIn = true;
                }
                else
                {
                    EditTireIn = false;
                    SelectedValue = null;
                }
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

        //REPORT BUTTON
        private void ReportButton_Click(object sender, RoutedEventArgs e)
        {
            // Builds a ReportPage and calls ShowTireInReport on it without navigating to that
            // page.
            ReportPage Report = new ReportPage();
            Report.ShowTireInReport();
            
        }

        //EDIT BUTTON
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            try
            { 
                // The connection is opened before the selection check, so the early return relies
                // on finally to close it.
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                if (SelectedValue == null)
                {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN CLICK EDIT");
                    return;
                }
                // Each field is read by its own query on Entry_number. If the row was deleted
                // after it was picked, ExecuteScalar returns null, ToString throws, and edit mode
                // is dropped.
                Command = new SqlCeCommand("SELECT Date FROM TIRE_IN WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", SelectedValue);
                TireInDatePicker.Text = Command.ExecuteScalar().ToString();
                Command = new SqlCeCommand("SELECT Description FROM TIRE_IN WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", SelectedValue);
                DescriptionTextBox.Text = Command.ExecuteScalar().ToString();
                Command = new SqlCeCommand("SELECT Brand FROM TIRE_IN WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", SelectedValue);
                BrandTextBox.Text = Command.ExecuteScalar().ToString();
                Command = new SqlCeCommand("SELECT Condition FROM TIRE_IN WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", SelectedValue);
                ConditionComboBox.Text = Command.ExecuteScalar().ToString();
                // Captured as it was loaded, before the user can change the combo box.
                OldCondition = ConditionComboBox.Text;
                Command = new SqlCeCommand("SELECT Quantity FROM TIRE_IN WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", SelectedValue);
                QuantityTextBox.Text = Command.ExecuteScalar().ToString();
                // Quantity is read a second time to keep the loaded value as an integer; a stored
                // quantity that does not parse cancels the edit.
                Command = new SqlCeCommand("SELECT Quantity FROM TIRE_IN WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", SelectedValue);
                OldQuantity = int.Parse(Command.ExecuteScalar().ToString());
                Connection.Close();
                // Edit mode and EditedValue are set only after every read has succeeded.
                EditTireIn = true;
                EditedValue = SelectedValue;
            }
            catch (Exception ex)
            {
                EditTireIn = false;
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

        //DELETE BUTTON
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                // As in Edit, the connection is already open here, and finally closes it on the
                // early return.
                if (SelectedValue == null)
                {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN CLICK DELETE");
                    return;
                }
                // The deleted quantity comes off the balance of its condition, which every row of
                // TIRE_IN and TIRE_OUT holds.
                Command = new SqlCeCommand("SELECT Condition FROM TIRE_IN WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", SelectedValue);
                string DeletedCondition = Command.ExecuteScalar().ToString();
                Command = new SqlCeCommand("SELECT Quantity FROM TIRE_IN WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", SelectedValue);
                int DeletedQuantity = int.Parse(Command.ExecuteScalar().ToString());
                Command = new SqlCeCommand("DELETE FROM TIRE_IN WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", SelectedValue);
                Command.ExecuteNonQuery();
                // Unlike Save, this adjusts each row's stored balance in SQL; a condition other
                // than NEW or RETREAD subtracts nothing from either balance.
                Command = new SqlCeCommand("UPDATE TIRE_IN SET Balance_tire_new=Balance_tire_new-@New, Balance_tire_retread=Balance_tire_retread-@Retread", Connection);
                Command.Parameters.AddWithValue("@New", DeletedCondition == "NEW" ? DeletedQuantity : 0);
                Command.Parameters.AddWithValue("@Retread", DeletedCondition == "RETREAD" ? DeletedQuantity : 0);
                Command.ExecuteNonQuery();
                Command = new SqlCeCommand("UPDATE TIRE_OUT SET Balance_tire_new=Balance_tire_new-@New, Balance_tire_retread=Balance_tire_retread-@Retread", Connection);
                Command.Parameters.AddWithValue("@New", DeletedCondition == "NEW" ? DeletedQuantity : 0);
                Command.Parameters.AddWithValue("@Retread", DeletedCondition == "RETREAD" ? DeletedQuantity : 0);
                Command.ExecuteNonQuery();
                MainWindow.AddHistory("Deleted record in tire in list");
                ClearAll();
                // Closed before LoadTireIn replaces the shared Connection.
                Connection.Close();
                LoadTireIn();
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
                    // Runs whether the delete succeeds or not, so any pending edit is abandoned.
                    EditTireIn = false;
                    SelectedValue = null;
            }
        }

        //SEARCH BUTTON
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            // The column name comes only from the fixed list in GetSearchColumn before it goes
            // into the SQL text. The search text is passed as a parameter wrapped in % wildcards,
            // so it matches anywhere in the column.
            string SearchColumn = GetSearchColumn(SearchComboBox.Text);
            if (SearchColumn != null && SearchTextBox.Text != "")
            {
                try
                {
                    Connection = new SqlCeConnection(ConnectionString);
                    Connection.Open();
                    Command = new SqlCeCommand("SELECT * FROM TIRE_IN WHERE " + SearchColumn + " LIKE  @SearchText", Connection);
                    Command.Parameters.AddWithValue("@SearchText", "%" + SearchTextBox.Text + "%");
                    Adapter = new SqlCeDataAdapter(Command);
                    DataSet dsTireInSearch = new DataSet();
                    Adapter.Fill(dsTireInSearch, "TIRE_IN");
                    // The filtered DataSet replaces the list's content until the next load.
                    ListView.DataContext = dsTireInSearch;
                    Connection.Close();
                }
                catch (Exception ex)
                {
                    // On any query failure the error is shown with the full list, which is also
                    // shown when no column or search text is given.
                    Connection.Close();
                    MainWindow.Msg(ex.Message);
                    LoadTireIn();
                }
                finally
                { if (Connection.State == ConnectionState.Open) Connection.Close(); }
            }
            else
            {
                LoadTireIn();
            }
        }

        //SEARCH COLUMN NAME
        private static string GetSearchColumn(string name)
        {
            // Returns the name unchanged only for the listed TIRE_IN columns. Quantity and the
            // balance columns cannot be searched, and any other text gives null, which makes
            // SearchButton_Click show the full list.
            switch (name)
            {
                case "Entry_number":
                case "Date":
                case "Description":
                case "Brand":
                case "Condition":
                    return name;
                default:
                    return null;
            }
        }

        //HOME IMAGE CLICK EVENT
        private void HomeImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each click creates a new VehiclesPage instead of going back to an earlier page.
            NavigationService.Navigate(new VehiclesPage());
        }        

    }
}
