/*
 * Lists, adds, edits, deletes and searches spare-in records in the SPARE_IN table of a local SQL
 * Server Compact database. Picking a row stores its key in SelectedValue. Edit copies that record
 * into the form, turns edit mode on and keeps the key in EditedValue. Save then either inserts a
 * row numbered one above the current maximum or updates the row keyed by EditedValue. Each handler
 * opens its own connection in the shared static fields, closes it in finally, and reloads the list
 * through LoadSpareIn. Successful saves and deletes are logged with MainWindow.AddHistory, and
 * errors are shown with MainWindow.Msg.
 */
namespace DRAVOBEX
{ 
    using System; 
    using System.Linq; 
    using System.Data; 
    using System.Data.SqlServerCe; 
    using System.Windows; 
    using System.Windows.Controls; 
    using System.Windows.Documents; 
    using System.Windows.Input; 
    using System.Windows.Navigation;
  
    /// <summary>
    /// Interaction logic for SpareInPage.xaml
    /// </summary>
    public partial class SpareInPage : Page
    {
        #region FIELDS

        //string for connection

        static string ConnectionString = (@"Data Source=" + @"Data\DataBases\MainData.sdf;PWD=YOUR_PASSWORD");
       
        //SQLCE DATABASE OBJECTS
       static SqlCeDataAdapter Adapter = null;
       /// <summary>
       /// These are shared by every instance of the page and are overwritten by each handler, so a
       /// handler must close its connection before calling another method that reassigns them.
       /// </summary>
       static SqlCeConnection Connection = null;
       static SqlCeCommand Command =null;
       static DataTable Table = null;
           //reference value
        string SelectedValue = null;//for editing
        /// <summary>
        /// True from a successful Edit until the next successful Save, or any Delete. While true,
        /// Save runs an UPDATE instead of an INSERT.
        /// </summary>
        bool EditSpareIn = false;
        //key of the record that Edit loaded, which Save updates whatever row is picked since
        string EditedValue = null;

        //columns allowed in search
        static readonly string[] SearchColumns = { "Entry_number", "Date", "Description", "Category", "Quantity", "Units" };
        #endregion

        #region METHODS
        public SpareInPage()
        { 
            InitializeComponent();
        }

        /// <summary>
        /// Resets the form and search inputs only. SelectedValue and EditSpareIn are left as they
        /// are, so clearing the form does not leave edit mode.
        /// </summary>
        private void ClearAll()
        {
            SpareInDatePicker.SelectedDate = null;
            DescriptionTextBox.Clear();
            CategoryTextBox.Text = "";
            QuantityTextBox.Clear();
            UnitsTextBox.Clear();
            SearchComboBox.Text = "";
            SearchTextBox.Clear();

        }

        /// <summary>
        /// Reads the whole table into a new DataSet under the name SPARE_IN and makes it the list's
        /// DataContext. It runs after every change, on load, and as the fallback for an empty,
        /// invalid or failed search.
        /// </summary>
        private void LoadSpareIn()
        {
           try
           { 
                 
               Connection = new SqlCeConnection(ConnectionString);
               //Opening SQLCE Connection
               Connection.Open();
               //Query
               Command = new SqlCeCommand("SELECT * FROM SPARE_IN",Connection);
 
               //OPENING ADAPTER CONNECTION
               DataSet ds = new DataSet();
               Adapter = new SqlCeDataAdapter(Command);
               Adapter.Fill(ds, "SPARE_IN");
               ListView.DataContext = ds;
               //CLOSING SQLCE CONNECTION
               Connection.Close(); 

           }
           catch (Exception exc)
           {
            
               MainWindow.Msg(exc.Message);
            
           }
           finally
           {
               // Closes the connection only when it is still open, which happens when Fill throws
               // after Open has succeeded.
               if(Connection.State==ConnectionState.Open)
               Connection.Close();
           }

        }
        #endregion

        #region DEFAULT EVENT

        /// <summary>
        /// The list is loaded first and then the form is emptied.
        /// </summary>
        private void SpareInPage__Loaded(object sender, RoutedEventArgs e)
        {
            LoadSpareIn();
            ClearAll();
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                //Getting the value on selected row and cell 0 
                DataRowView rowSelected = (DataRowView)ListView.SelectedValue;
                // Cell 0 is Entry_number, the first column of SELECT *. When a reload clears the
                // selection, SelectedValue is null, the cast gives null and the access throws; the
                // catch then clears the value, so Edit and Delete ask for a row.
                SelectedValue = rowSelected.Row[0].ToString();
            }
            catch (Exception)
            {
                SelectedValue = null;
            }
        }

        /// <summary>
        /// Builds the values from the form, then inserts or updates depending on EditSpareIn. On
        /// success it closes the connection, clears the form, reloads the list, logs the action and
        /// leaves edit mode.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                Connection = new SqlCeConnection(ConnectionString); 
                //Opening SQLCE Connection
                Connection.Open();

                int Entry_number; 
                // The maximum is read for both inserts and edits, but only the insert uses the
                // resulting number.
                Command = new SqlCeCommand("SELECT MAX(Entry_number) FROM SPARE_IN", Connection);

                    try
                    {
                        // For example, a maximum of 41 gives 42. On an empty table MAX returns no
                        // value, parsing fails, and numbering starts at 1.
                        Entry_number = int.Parse(Command.ExecuteScalar().ToString());
                        Entry_number++;
                    }
                    catch (Exception exc)
                    {
                        Entry_number = 1;
                    }
                 
                
                string Date;
                // An empty date, description, category or units field is stored as "N/D", and an
                // empty quantity is stored as 0.
                if (SpareInDatePicker.SelectedDate == null)
                    Date = "N/D";
                else
                    Date = SpareInDatePicker.Text;  

                string Description;
                if (DescriptionTextBox.Text == "")
                    Description = "N/D";
                else
                    Description = DescriptionTextBox.Text;


                string Category; 
                if (CategoryTextBox.Text == "")
                    Category = "N/D";
                else
                    Category = CategoryTextBox.Text;


                int Quantity; 
                if (QuantityTextBox.Text == "")
                    Quantity = 0;
                else
                    try
                    {
                        Quantity = int.Parse(QuantityTextBox.Text);
                    }
                    catch (Exception exc)
                    {
                        MainWindow.Msg("ONLY NUMERIC VALUES ARE ALLOWED IN QUANTITY");

                        // Returns before anything is written. The finally block closes the
                        // connection, and the form and edit mode stay as they are so the user can
                        // correct the quantity.
                        return;
                    }


                string Units;
                if (UnitsTextBox.Text == "")
                    Units = "N/D";
                else
                    Units = UnitsTextBox.Text; 
                if (EditSpareIn == false)
                {

                    // When this returns true the insert is skipped. The form is not cleared and
                    // the list is not reloaded.
                    if (MainWindow.AllertTrial("SPARE_IN") == true)
                        return;
                    // VALUES has no column list, so the parameters must follow the table's column
                    // order: Entry_number, Date, Description, Category, Quantity, Units.
                    Command = new SqlCeCommand("INSERT INTO SPARE_IN VALUES(@Entry_number,@Date," +
                       "@Description,@Category,@Quantity,@Units)", Connection);
                    Command.Parameters.AddWithValue("@Entry_number", Entry_number);
                    Command.Parameters.AddWithValue("@Date", Date);
                    Command.Parameters.AddWithValue("@Description", Description);
                    Command.Parameters.AddWithValue("@Category", Category);
                    Command.Parameters.AddWithValue("@Quantity", Quantity);
                    Command.Parameters.AddWithValue("@Units", Units);
                    Command.ExecuteNonQuery();

                }

                if (EditSpareIn == true)
                {

                    // The key is written back with the edited record's value, so an edit never
                    // changes Entry_number.
                    Command = new SqlCeCommand("UPDATE SPARE_IN SET Entry_number =@Entry_number,"+
                        "Date=@Date,Description=@Description,"+
                        "Category=@Category,Quantity=@Quantity,"+
                        "Units=@Units  WHERE Entry_number=@SelectedValue", Connection);
                    // Entry_number is given EditedValue, not the computed next number, so the
                    // edited row keeps its key.
                    Command.Parameters.AddWithValue("@Entry_number", EditedValue);
                    Command.Parameters.AddWithValue("@Date", Date);
                    Command.Parameters.AddWithValue("@Description", Description);
                    Command.Parameters.AddWithValue("@Category", Category);
                    Command.Parameters.AddWithValue("@Quantity", Quantity);
                    Command.Parameters.AddWithValue("@Units", Units);
                    Command.Parameters.AddWithValue("@SelectedValue", EditedValue);

                    Command.ExecuteNonQuery();
                }

                // The connection is closed before LoadSpareIn, because LoadSpareIn replaces the
                // shared Connection with a new one.
                Connection.Close();

                ClearAll();
                LoadSpareIn();
                // The history message is chosen from the mode before the mode is reset below.
                if (EditSpareIn == false)
                    MainWindow.AddHistory("Added new record in Spare in list");
                if (EditSpareIn == true)
                    MainWindow.AddHistory("Edited existing record in Spare in  list");

                EditSpareIn = false;
                SelectedValue = null;
            }


            catch (Exception exc)
            {
                // If an update fails, edit mode and EditedValue are kept so Save can be retried on
                // the same record. If an insert fails, the selection is cleared.
                if (EditSpareIn == true)
                {
                    EditSpareIn = true;
                }

                else
                {
                    EditSpareIn = false;
                    SelectedValue = null;
                }

                MainWindow.Msg(exc.Message);
            }
            finally
            {
                if(Connection.State==ConnectionState.Open)
                    Connection.Close();

              
            }

        }

        /// <summary>
        /// Creates a ReportPage and calls ShowSpareInReport on it. This handler does not navigate
        /// to that page.
        /// </summary>
        private void ReportButton_Click(object sender, RoutedEventArgs e)
        {
            ReportPage RP = new ReportPage();
            RP.ShowSpareInReport();
        }

        /// <summary>
        /// The connection is opened before the selection check. The early return still passes
        /// through finally, which closes it.
        /// </summary>
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
                 
            try
            {
               Connection = new SqlCeConnection(ConnectionString);
                //Opening SQLCE Connection
                Connection.Open();



                if (SelectedValue == null)
                {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN CLICK EDIT");
                 
                    return;
                }

               // Each field is read with its own scalar query on the same key. If the record no
               // longer exists, ExecuteScalar returns null, the ToString call throws, and the
               // catch below handles it.
               Command = new SqlCeCommand("SELECT Date FROM SPARE_IN WHERE Entry_number=@Entry_number", Connection);
                Command.Parameters.AddWithValue("@Entry_number", SelectedValue);
                // The stored text is assigned to the picker's Text, which the picker parses back
                // into a date.
                SpareInDatePicker.Text = Command.ExecuteScalar().ToString(); ;

                 Command = new SqlCeCommand("SELECT Description FROM SPARE_IN WHERE Entry_number=@Entry_number", Connection);
                Command.Parameters.AddWithValue("@Entry_number", SelectedValue);
                DescriptionTextBox.Text = Command.ExecuteScalar().ToString(); ;


                 Command = new SqlCeCommand("SELECT Category FROM SPARE_IN WHERE Entry_number=@Entry_number", Connection);
                Command.Parameters.AddWithValue("@Entry_number", SelectedValue);
                CategoryTextBox.Text = Command.ExecuteScalar().ToString(); ;

               Command = new SqlCeCommand("SELECT Quantity FROM SPARE_IN WHERE Entry_number=@Entry_number", Connection);
                Command.Parameters.AddWithValue("@Entry_number", SelectedValue);
                QuantityTextBox.Text = Command.ExecuteScalar().ToString(); ;


              Command = new SqlCeCommand("SELECT Units FROM SPARE_IN WHERE Entry_number=@Entry_number", Connection);
                Command.Parameters.AddWithValue("@Entry_number", SelectedValue);
                UnitsTextBox.Text = Command.ExecuteScalar().ToString(); ; 

                Connection.Close();
                EditSpareIn = true;
                // The key is kept only after every field has loaded, so a failed load never leaves
                // a half-set edit.
                EditedValue = SelectedValue;
            }

            catch (Exception exc)
            {
                // A failed load of the record leaves edit mode off and the selection cleared, and
                // the error is shown.
                EditSpareIn = false;
                SelectedValue = null;
                MainWindow.Msg(exc.Message);
    
            }
            finally
            {
                if(Connection.State==ConnectionState.Open)
                Connection.Close();
            }

        }

        /// <summary>
        /// Deletes the selected row without asking for confirmation, logs the deletion, clears the
        /// form and reloads the list.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
             
            try
            {
                Connection = new SqlCeConnection(ConnectionString); 
                //Opening SQLCE Connection
                Connection.Open();

                if (SelectedValue == null)
                {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN CLICK DELETE");
                     
                    return;
                }

                Command = new SqlCeCommand("DELETE FROM SPARE_IN WHERE Entry_number=@Entry_number", Connection);
                Command.Parameters.AddWithValue("@Entry_number", SelectedValue);
                Command.ExecuteNonQuery();



                MainWindow.AddHistory("Deleted record in spare in list");
                ClearAll();


                // The connection is closed before the reload, for the same reason as in Save.
                Connection.Close();

                LoadSpareIn();
                
            }
            catch (Exception exc)
            {

                MainWindow.Msg(exc.Message);
                 
            }
            finally
            {
                if(Connection.State==ConnectionState.Open)
                Connection.Close();
                // This runs on every path, including the early return when nothing is selected, so
                // clicking Delete always cancels a pending edit.
                EditSpareIn = false;
                SelectedValue = null;
            }
        }
        #endregion

        #region SEARCH EVENT

        /// <summary>
        /// Filters the list only when both a column and a search text are given. Otherwise it shows
        /// the full table.
        /// </summary>
        private void SearchButton_Click(object sender, RoutedEventArgs e) 
        {
          
            if (SearchComboBox.Text != "" && SearchTextBox.Text != "")
            {
                // The column name is placed directly into the SQL text, and only when it exactly
                // matches an entry in SearchColumns. Any other text silently reloads the full
                // list.
                if (!SearchColumns.Contains(SearchComboBox.Text))
                {
                    LoadSpareIn();
                    return;
                }

                try
                {
                    Connection = new SqlCeConnection(ConnectionString);

                    Connection.Open();
                    Command = new SqlCeCommand("SELECT * FROM SPARE_IN WHERE " + SearchComboBox.Text + " LIKE  @Search", Connection);
                    // The text is wrapped for a substring match. For example, "bolt" becomes
                    // "%bolt%" and matches it anywhere in the column.
                    Command.Parameters.AddWithValue("@Search", "%" + SearchTextBox.Text + "%");
                    Adapter = new SqlCeDataAdapter(Command);
                    DataSet ds = new DataSet();

                    Adapter.Fill(ds, "SPARE_IN");
                    ListView.DataContext = ds;
                    Connection.Close();
                }
                catch (Exception exc)
                {
                    // A failed search, such as a LIKE the column type rejects, is reported and
                    // falls back to the full list.
                    Connection.Close();
                    MainWindow.Msg(exc.Message);
                    LoadSpareIn();
                     
                }
                finally
                {
                    if (Connection.State == ConnectionState.Open)
                        Connection.Close();
                }
            }

            else
                LoadSpareIn();
             
        }

        #endregion

        #region "Image"

        /// <summary>
        /// Each click navigates to a new VehiclesPage instance.
        /// </summary>
        private void HomeImage_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            VehiclesPage ap = new VehiclesPage();
            NavigationService.Navigate(ap);
        }
        #endregion
    }
}
