/*
 * Keeps the list of tires given out of stock in the TIRE_OUT table of a local SQL Server Compact
 * database, and keeps a running stock balance for new and for retread tires. Every row of TIRE_OUT
 * and TIRE_IN carries the same two balance values, so each save, edit or delete rewrites them on
 * all rows of both tables. Edit loads the picked record into the form and switches Save from
 * inserting to updating, using the state stored in the page's fields between the two clicks.
 * Selection, editing and deleting are tied together through SelectedValue, which the list's
 * selection handler sets from the row's Entry_number. Every database handler opens a fresh
 * connection in the shared static field and closes it in its finally block.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;


namespace DRAVOBEX
{
    /// <summary>
    /// Interaction logic for TireOutPage.xaml
    /// </summary>
    public partial class TireOutPage : Page
    {
        /// <summary>
        /// Each handler builds a new connection from this string and closes it in its finally
        /// block, so no connection stays open between clicks.
        /// </summary>
        private static string ConnectionString = "Data Source=Data\\DataBases\\MainData.sdf;PWD=YOUR_DATABASE_PASSWORD"; 
        /// <summary>
        /// These four are static, so every method and every instance of the page shares them; each
        /// handler assigns Connection before it uses it, so the finally checks look at the
        /// connection that same handler opened.
        /// </summary>
        private static SqlCeDataAdapter Adapter = null;
        private static SqlCeConnection Connection = null;
        private static SqlCeCommand Command = null;
        private static DataTable Table = null;
        /// <summary>
        /// True from a successful Edit until the next successful Save or any Delete; while true,
        /// Save updates the record named by EditedValue instead of inserting a new one.
        /// </summary>
        Boolean EditTireOut = false;
        /// <summary>
        /// Entry_number of the record that Edit loaded, which Save updates whatever row is picked
        /// since.
        /// </summary>
        private string EditedValue = null;
        /// <summary>
        /// OldQuantity and OldCondition hold the record's values as Edit loaded them; Save compares
        /// them with the form's values to work out how far each balance moves.
        /// </summary>
        int OldQuantity;
        string OldCondition;
        /// <summary>
        /// Set by Save from the quantity box, with the same value as its local Quantity, and used
        /// only on the edit path.
        /// </summary>
        int NewQuantity;
        /// <summary>
        /// These four are working values of the edit path in Save: the balances read from TIRE_OUT
        /// before the change and the balances written back after it.
        /// </summary>
        int OldBalanceTireNew;
        int OldBalanceTireRetread;
        int NewBalanceTireNew;
        int NewBalanceTireRetread;


        /// <summary>
        /// Entry_number, as text, of the row picked in the list, or null when none is picked; Edit
        /// and Delete refuse to run while it is null.
        /// </summary>
        private string SelectedValue = null;
        public TireOutPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Accepts only non-empty names made entirely of letters, digits and underscores, for
        /// example "Brand" or "Entry_number"; "Brand]" or "Tire type" is rejected. Search uses it
        /// before it puts the chosen column name into the query text.
        /// </summary>
        private static bool IsColumnName(string Name)
        {
            if (string.IsNullOrEmpty(Name))
            {
                return false;
            }
            foreach (char c in Name)
            {
                if (!char.IsLetterOrDigit(c) && c != '_')
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Blanks every input and both search fields; the combo boxes keep their item lists, and
        /// only their text is cleared.
        /// </summary>
        private void ClearAll()
        {
            # region

            TireOutDatePicker.SelectedDate = null;
            DescriptionComboBox.Text = "";
            BrandComboBox.Text = "";
            ConditionComboBox.Text = "";
            QuantityTextBox.Clear();
            VehilceTextBox.Clear();
            TypeComboBox.Text = "";
            SearchComboBox.Text = "";
            SearchTextBox.Clear();

            #endregion
        }
        /// <summary>
        /// Reloads the whole TIRE_OUT table into a DataSet under the table name TIRE_OUT and makes
        /// it the list's DataContext; Search fills the list the same way, so both give it the same
        /// shape. Errors are shown in a message and the list keeps its previous data.
        /// </summary>
        private void LoadTireOut()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                Command = new SqlCeCommand("SELECT * FROM TIRE_OUT",  Connection);
                DataSet Data = new DataSet();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(Data, "TIRE_OUT");
                ListView.DataContext = Data;
                Connection.Close();
            }
            catch (Exception ex)
            {
                MainWindow.Msg(ex.Message);
            }
            finally
            {
                // Reached after both a normal close and a failure; the state check avoids closing
                // twice on the normal path.
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
        }
        /// <summary>
        /// Fills the brand choices from the distinct brands already entered in TIRE_IN; the items
        /// are cleared first, so calling it again does not add duplicates.
        /// </summary>
        private void LoadBrands()
        {
            # region
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                Command = new SqlCeCommand("SELECT DISTINCT(Brand) FROM TIRE_IN", Connection);
                Table = new DataTable();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(Table);
                BrandComboBox.Items.Clear();

                foreach (DataRow row in Table.Rows)
                {
                    // The query returns a single column, so this inner loop adds one item per row;
                    // a null brand becomes an empty item because DBNull converts to an empty
                    // string.
                    foreach (DataColumn column in Table.Columns)
                    {
                        BrandComboBox.Items.Add(row[column].ToString());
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
            #endregion
        }
        /// <summary>
        /// Works like LoadBrands, filling the description choices from the distinct descriptions in
        /// TIRE_IN.
        /// </summary>
        private void LoadDescriptions()
        {
            # region
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                Command = new SqlCeCommand("SELECT DISTINCT(Description) FROM TIRE_IN", Connection);
                Table = new DataTable();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(Table);
                DescriptionComboBox.Items.Clear();

                foreach (DataRow row in Table.Rows)
                {
                    foreach (DataColumn column in Table.Columns)
                    {
                        DescriptionComboBox.Items.Add(row[column].ToString());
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

            #endregion
        }
        /// <summary>
        /// The list and both sets of choices load first, and ClearAll runs last so the form opens
        /// with blank fields and an empty search.
        /// </summary>
        private void TireOutPage__Loaded(object sender, RoutedEventArgs e)
        {
            LoadTireOut();
            LoadBrands();
            LoadDescriptions();
            ClearAll();

        }
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // When the selection is cleared, SelectedValue is null and the cast result throws.
                // The catch then clears SelectedValue too, so Edit and Delete ask for a row. Column
                // 0 is Entry_number.
                DataRowView row = (DataRowView)ListView.SelectedValue;
                SelectedValue = row.Row[0].ToString();
            }
            catch (Exception)
            { SelectedValue = null; }
            finally
            {
            }
        }
        /// <summary>
        /// Reads the form, works out the two stock balances and then either inserts a new TIRE_OUT
        /// record or updates the one Edit loaded. Afterwards it writes the balances onto every row
        /// of TIRE_OUT and TIRE_IN, reloads the list and logs the action. Condition is the only
        /// required field, and quantity must be a whole number; any other empty field is saved as
        /// "N/D".
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            #region
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                // The new record gets one more than the highest number in use; for example, a
                // highest value of 7 gives 8.
                Command = new SqlCeCommand("SELECT MAX(Entry_number) FROM TIRE_OUT",  Connection);
                int EntryNumber;
                try
                {

                    EntryNumber = int.Parse(Command.ExecuteScalar().ToString());
                    EntryNumber = EntryNumber + 1;
                }
                catch (Exception ex)
                {
                    // An empty table gives a null MAX, whose text is empty and does not parse, so
                    // numbering starts at 1.
                    EntryNumber = 1;
                }
                string Date;
                // The stored date is the picker's display text, not a DateTime value.
                if (TireOutDatePicker.SelectedDate == null)
                {
                    Date = "N/D";
                }
                else
                {
                    Date = TireOutDatePicker.Text;
                }

                string Description;
                if (DescriptionComboBox.Text == "")
                {
                    Description = "N/D";
                }
                else
                {
                    Description = DescriptionComboBox.Text;
                }

                string Brand;
                if (BrandComboBox.Text == "")
                {
                    Brand = "N/D";
                }
                else
                {
                    Brand = BrandComboBox.Text;
                }
                string Condition;
                // Returning here leaves EditTireOut and the form untouched, so the user can pick a
                // condition and save again in the same mode; the finally block closes the
                // connection.
                if (ConditionComboBox.Text == "")
                {

                    MainWindow.Msg("YOU MUST SPECIFY TIRE CONDITION");
                    return; 
                }
                else
                {
                    Condition = ConditionComboBox.Text;
                }

                int Quantity;
                // An empty quantity counts as 0, which leaves the balances unchanged on insert.
                if (QuantityTextBox.Text == "")
                {
                    Quantity = 0;
                    NewQuantity = 0;
                }
                else
                {
                    try
                    {
                        Quantity = int.Parse(QuantityTextBox.Text);
                        NewQuantity = int.Parse(QuantityTextBox.Text);
                    }
                    catch (Exception ex)
                    {
                        // A value such as "abc" or "2.5" does not parse, and the save stops before
                        // anything is written.
                        MainWindow.Msg("ONLY NUMERIC VALUES ARE ALLOWED IN QUANTITY");
                       
                        return; 
                    }
                }

                string Vehicle;
                if (VehilceTextBox.Text == "")
                {
                    Vehicle = "N/D";
                }
                else
                {
                    Vehicle = VehilceTextBox.Text;
                }

                string Type;
                if (TypeComboBox.Text == "")
                {
                    Type = "N/D";
                }
                else
                {
                    Type = TypeComboBox.Text;
                }
               
               int BalanceTireNew;
               int BalanceTireRetread;
               int BalanceNew;
               int DistributedNew;
               int BalanceRetread;
               int DistributedRetread;

                // For a NEW record the new-tire balance is recomputed from totals: NEW received
                // minus NEW already given out minus this quantity. For example, 50 received, 20
                // given out and 5 now gives 25. A SUM over no rows is null and fails to parse, so
                // that total counts as 0.
                if (Condition == "NEW")
                {
                    try
                    {
                        Command = new SqlCeCommand("SELECT SUM(Quantity) From  TIRE_IN WHERE CONDITION='NEW' ",Connection);
                        BalanceNew = int.Parse(Command.ExecuteScalar().ToString());
                    }
                    catch {BalanceNew = 0 ; }
                    try
                    {
                        Command = new SqlCeCommand("SELECT SUM(Quantity) From  TIRE_OUT WHERE CONDITION='NEW' ", Connection);
                        DistributedNew = int.Parse(Command.ExecuteScalar().ToString());
                    }
                    catch { DistributedNew = 0; }
                    BalanceTireNew = BalanceNew - (DistributedNew + Quantity);

                }
                else
                {
                     // For any other condition the new-tire balance is left as stored; every
                     // TIRE_IN row holds the same value, so the first row returned is used, and an
                     // empty table gives 0.
                     Command = new SqlCeCommand("SELECT DISTINCT(Balance_tire_new) FROM  TIRE_IN  ", Connection);
                    try
                    {
                        BalanceTireNew = int.Parse(Command.ExecuteScalar().ToString());
                    }
                    catch (Exception ex)
                    {
                        BalanceTireNew = 0;
                    }

                }
                // The same calculation for RETREAD records. Here BalanceTireRetread holds the
                // received total and BalanceRetread holds the result, which is the value saved as
                // the retread balance.
                if (Condition == "RETREAD")
                {
                    try
                    {
                        Command = new SqlCeCommand("SELECT SUM(Quantity) From  TIRE_IN WHERE CONDITION='RETREAD' ", Connection);
                        BalanceTireRetread = int.Parse(Command.ExecuteScalar().ToString());
                    }
                    catch { BalanceTireRetread = 0; }
                    try
                    {
                        Command = new SqlCeCommand("SELECT SUM(Quantity) From  TIRE_OUT WHERE CONDITION='RETREAD' ", Connection);
                        DistributedRetread = int.Parse(Command.ExecuteScalar().ToString());
                    }
                    catch { DistributedRetread = 0; }
                    BalanceRetread = BalanceTireRetread - (DistributedRetread + Quantity);
                }
                else
                {
                    // A NEW record leaves the retread balance as stored in TIRE_IN, read the same
                    // way as the new-tire balance above.
                    Command = new SqlCeCommand("SELECT DISTINCT(Balance_tire_retread) FROM  TIRE_IN  ", Connection);
                    try
                    {
                        BalanceRetread = int.Parse(Command.ExecuteScalar().ToString());
                    }
                    catch (Exception ex)
                    {
                        BalanceRetread = 0;
                    }

                }

                // Insert path: the record is written with both balances, and the same balances are
                // then spread to all rows of both tables.
                if (EditTireOut == false)
                {
                    // When MainWindow.AllertTrial returns true for TIRE_OUT, nothing is inserted
                    // and the form keeps its contents.
                    if (MainWindow.AllertTrial("TIRE_OUT") == true) { return; } 
                    Command = new SqlCeCommand("INSERT INTO TIRE_OUT VALUES(@EntryNumber,@Date,@Description,@Brand,@Condition,@Quantity,@BalanceTireNew,@BalanceTireRetread,@Vehicle,@Type)", Connection);
                    // Numbers are passed as text, in the same way as the text fields.
                    Command.Parameters.AddWithValue("@EntryNumber", EntryNumber.ToString());
                    Command.Parameters.AddWithValue("@Date", Date);
                    Command.Parameters.AddWithValue("@Description", Description);
                    Command.Parameters.AddWithValue("@Brand", Brand);
                    Command.Parameters.AddWithValue("@Condition", Condition);
                    Command.Parameters.AddWithValue("@Quantity", Quantity.ToString());
                    Command.Parameters.AddWithValue("@BalanceTireNew", BalanceTireNew.ToString());
                    Command.Parameters.AddWithValue("@BalanceTireRetread", BalanceRetread.ToString());
                    Command.Parameters.AddWithValue("@Vehicle", Vehicle);
                    Command.Parameters.AddWithValue("@Type", Type);
                    Command.ExecuteNonQuery();
                    // These updates have no WHERE clause, so every row of TIRE_OUT and of TIRE_IN
                    // ends up with the same two balances.
                    Command = new SqlCeCommand("UPDATE TIRE_OUT SET Balance_tire_new='" + BalanceTireNew + "', Balance_tire_retread='" + BalanceRetread + "'", Connection);
                    Command.ExecuteNonQuery();
                    Command = new SqlCeCommand("UPDATE TIRE_IN  SET Balance_tire_new='" + BalanceTireNew + "', Balance_tire_retread='" + BalanceRetread + "'", Connection);
                    Command.ExecuteNonQuery();


                }
                if (EditTireOut == true)
                {
                    // Edit path: the current balances are read from TIRE_OUT, where every row
                    // holds the same pair, and are then moved by the difference between the loaded
                    // record and the form.
                    Command = new SqlCeCommand("SELECT DISTINCT(Balance_tire_new) FROM  TIRE_OUT ", Connection);
                    OldBalanceTireNew = int.Parse(Command.ExecuteScalar().ToString());
                    Command = new SqlCeCommand("SELECT DISTINCT(Balance_tire_retread) FROM  TIRE_OUT ", Connection);
                    OldBalanceTireRetread = int.Parse(Command.ExecuteScalar().ToString());

                    // A changed condition gives the old quantity back to the old condition's
                    // balance and takes it from the new one's, so that the change in quantity
                    // below leaves the new one lowered by the whole new quantity.
                    if (Condition != OldCondition)
                    {
                        if (OldCondition == "NEW") { OldBalanceTireNew += OldQuantity; OldBalanceTireRetread -= OldQuantity; }
                        else { OldBalanceTireRetread += OldQuantity; OldBalanceTireNew -= OldQuantity; }
                    }

                    // Only the balance of the saved condition moves, by the change in quantity.
                    // For example, a stored NEW balance of 25 with the quantity raised from 5 to 8
                    // gives 22, and with it lowered to 2 gives 28.
                    if (Condition == "NEW")
                    {
                        if (NewQuantity == OldQuantity)
                        {
                            NewBalanceTireNew = OldBalanceTireNew;
                        }
                        else
                        {
                            if (NewQuantity > OldQuantity)
                            {

                                NewBalanceTireNew = OldBalanceTireNew - (NewQuantity - OldQuantity);
                            }
                            else
                            {
                                if (NewQuantity < OldQuantity)
                                {
                                    NewBalanceTireNew = OldBalanceTireNew + (OldQuantity - NewQuantity);
                                }
                                else { NewBalanceTireNew = 0; }

                            }
                        }
                    }
                    else
                    {
                        NewBalanceTireNew = OldBalanceTireNew;
                    }
                    // If the condition changes from NEW to RETREAD with quantity 4 kept, the block
                    // above gives 4 back to NEW and takes 4 from RETREAD. Here the equal
                    // quantities leave the retread balance there, 4 lower in total.
                    if (Condition == "RETREAD")
                    {
                        if (NewQuantity == OldQuantity)
                        {
                            NewBalanceTireRetread = OldBalanceTireRetread;
                        }
                        else
                        {
                            if (NewQuantity > OldQuantity)
                            {

                                NewBalanceTireRetread = OldBalanceTireRetread - (NewQuantity - OldQuantity);
                            }
                            else
                            {
                                if (NewQuantity < OldQuantity)
                                {
                                    NewBalanceTireRetread = OldBalanceTireRetread + (OldQuantity - NewQuantity);
                                }
                                else { NewBalanceTireRetread = 0; }

                            }
                        }
                    }
                    else
                    {
                        NewBalanceTireRetread = OldBalanceTireRetread;
                    }
                
                // Entry_number is both set and matched from the same EditedValue, so the record
                // keeps its number. The balance columns are left out here because the next two
                // updates rewrite them on all rows.
                Command = new SqlCeCommand("UPDATE TIRE_OUT SET Entry_number =@EntryNumber,Date=@Date,Description=@Description,Brand=@Brand,Condition=@Condition,Quantity=@Quantity, Vehicle=@Vehicle,Type=@Type  WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", EditedValue);
                Command.Parameters.AddWithValue("@Date", Date);
                Command.Parameters.AddWithValue("@Description", Description);
                Command.Parameters.AddWithValue("@Brand", Brand);
                Command.Parameters.AddWithValue("@Condition", Condition);
                Command.Parameters.AddWithValue("@Quantity", Quantity.ToString());
                Command.Parameters.AddWithValue("@Vehicle", Vehicle);
                Command.Parameters.AddWithValue("@Type", Type);
                Command.ExecuteNonQuery();
                Command = new SqlCeCommand("UPDATE TIRE_OUT SET Balance_tire_new='" + NewBalanceTireNew + "', Balance_tire_retread='" + NewBalanceTireRetread + "'", Connection);
                Command.ExecuteNonQuery();
                Command = new SqlCeCommand("UPDATE TIRE_IN  SET Balance_tire_new='" + NewBalanceTireNew + "', Balance_tire_retread='" + NewBalanceTireRetread + "'", Connection);
                    Command.ExecuteNonQuery(); 
                
                }
                // The connection closes before LoadTireOut opens its own connection in the same
                // shared field.
                Connection.Close();
                ClearAll();
                LoadTireOut();
                if (EditTireOut == false) { MainWindow.AddHistory("Added new record in Tire out list"); }
                if (EditTireOut == true) { MainWindow.AddHistory("Edited existing record in Tire out  list"); }

                // Returning to insert mode and clearing the selection means the next Save adds a
                // new record unless Edit is used again.
                EditTireOut = false;
                SelectedValue = null;

            }
            catch (Exception ex)
            {
                // A failed edit keeps edit mode and the selection so the same record can be saved
                // again; a failed insert clears the selection instead.
                if (EditTireOut == true)
                {
                    EditTireOut = true;

                }
                else
                {

                    EditTireOut = false;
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
            #endregion
        }
        /// <summary>
        /// Creates a ReportPage and calls ShowTireOutReport on it; this page does not navigate
        /// anywhere.
        /// </summary>
        private void ReportButton_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowTireOutReport();
        }
        /// <summary>
        /// Copies each field of the picked record into the form, one query per column, and only
        /// after every read succeeds does it switch Save into edit mode on that record.
        /// </summary>
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {

            #region
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                

                // The check comes after the connection opens; returning here still runs the
                // finally block, which closes it.
                if (SelectedValue == null)
                {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN CLICK EDIT");
                    return;
                }
                Command = new SqlCeCommand("SELECT Date FROM TIRE_OUT WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", SelectedValue);
                // Date is stored as text, either the picker's display text or "N/D", and is handed
                // back to the picker as text.
                TireOutDatePicker.Text = Command.ExecuteScalar().ToString();
                Command = new SqlCeCommand("SELECT Description FROM TIRE_OUT WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", SelectedValue);
                DescriptionComboBox.Text = Command.ExecuteScalar().ToString();
                Command = new SqlCeCommand("SELECT Brand FROM TIRE_OUT WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", SelectedValue);
                BrandComboBox.Text = Command.ExecuteScalar().ToString();
                Command = new SqlCeCommand("SELECT Condition FROM TIRE_OUT WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", SelectedValue);
                ConditionComboBox.Text = Command.ExecuteScalar().ToString();
                // Saved so Save can tell whether the condition changed and which balance must get
                // the old quantity back.
                OldCondition = ConditionComboBox.Text;
                Command = new SqlCeCommand("SELECT Quantity FROM TIRE_OUT WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", SelectedValue);
                QuantityTextBox.Text = Command.ExecuteScalar().ToString();
                Command = new SqlCeCommand("SELECT Quantity FROM TIRE_OUT WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", SelectedValue);
                // Read again as a number; a stored quantity that does not parse sends control to
                // the catch, which leaves edit mode off.
                OldQuantity  = int.Parse(Command.ExecuteScalar().ToString());
                Command = new SqlCeCommand("SELECT Vehicle FROM TIRE_OUT WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", SelectedValue);
                VehilceTextBox.Text = Command.ExecuteScalar().ToString();
                Command = new SqlCeCommand("SELECT Type FROM TIRE_OUT WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", SelectedValue);
                TypeComboBox.Text = Command.ExecuteScalar().ToString();
                Connection.Close();
                // Both are set last, so any failed read above leaves Save in insert mode.
                EditTireOut = true;
                EditedValue = SelectedValue;
            }
            catch (Exception ex)
            {
                EditTireOut = false;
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
            #endregion
        }
        /// <summary>
        /// Removes the picked record and returns its quantity to the balance of its condition on
        /// every row of both tables; afterwards it logs the delete, clears the form and reloads the
        /// list.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            #region
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                if (SelectedValue == null)
                {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN CLICK DELETE");
                    return;
                }

                // The deleted quantity goes back onto the balance of its condition, which every
                // row of TIRE_OUT and TIRE_IN holds.
                Command = new SqlCeCommand("SELECT Condition FROM TIRE_OUT WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", SelectedValue);
                string DeletedCondition = Command.ExecuteScalar().ToString();
                Command = new SqlCeCommand("SELECT Quantity FROM TIRE_OUT WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", SelectedValue);
                int DeletedQuantity = int.Parse(Command.ExecuteScalar().ToString());
                // Condition and quantity must be read before the row is deleted, because they come
                // from that row.
                Command = new SqlCeCommand("DELETE FROM TIRE_OUT WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", SelectedValue);
                Command.ExecuteNonQuery();
                Command = new SqlCeCommand("UPDATE TIRE_OUT SET Balance_tire_new=Balance_tire_new+@New, Balance_tire_retread=Balance_tire_retread+@Retread", Connection);
                // Only the matching balance moves. For example, deleting a NEW record of 3 adds 3
                // to every Balance_tire_new and 0 to every Balance_tire_retread, and a condition
                // that is neither NEW nor RETREAD adds 0 to both.
                Command.Parameters.AddWithValue("@New", DeletedCondition == "NEW" ? DeletedQuantity : 0);
                Command.Parameters.AddWithValue("@Retread", DeletedCondition == "RETREAD" ? DeletedQuantity : 0);
                Command.ExecuteNonQuery();
                Command = new SqlCeCommand("UPDATE TIRE_IN SET Balance_tire_new=Balance_tire_new+@New, Balance_tire_retread=Balance_tire_retread+@Retread", Connection);
                Command.Parameters.AddWithValue("@New", DeletedCondition == "NEW" ? DeletedQuantity : 0);
                Command.Parameters.AddWithValue("@Retread", DeletedCondition == "RETREAD" ? DeletedQuantity : 0);
                Command.ExecuteNonQuery();
                MainWindow.AddHistory("Deleted record in Tire out list");
                ClearAll();
                Connection.Close();
                LoadTireOut();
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
                // Runs on success, failure and the early return, so a delete always ends any
                // pending edit and clears the selection.
                EditTireOut = false;
                SelectedValue = null;
            }
            #endregion
        }
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            // If either search box is empty or the column name is rejected, the full list is shown
            // again. A failed query inside the try is reported, then falls back to the full list.
            if (SearchComboBox.Text != "" && SearchTextBox.Text != "" && IsColumnName(SearchComboBox.Text))
            {
                #region
                try
                {
                    Connection = new SqlCeConnection(ConnectionString);
                    Connection.Open();

                    // The column name goes into the query text in square brackets and is limited
                    // by IsColumnName, while the search text goes in as a parameter wrapped in %
                    // signs, so any value containing it matches.
                    Command = new SqlCeCommand("SELECT * FROM TIRE_OUT WHERE [" + SearchComboBox.Text + "] LIKE  @Search", Connection);
                    Command.Parameters.AddWithValue("@Search", "%" + SearchTextBox.Text + "%");
                    Adapter = new SqlCeDataAdapter(Command);
                    DataSet Data = new DataSet();
                    Adapter.Fill(Data, "TIRE_OUT");
                    ListView.DataContext = Data;
                    Connection.Close();
                }
                catch (Exception ex)
                {
                    // The connection is closed before LoadTireOut replaces the shared field with a
                    // new one.
                    Connection.Close();
                    MainWindow.Msg(ex.Message);
                    LoadTireOut();

                }
                finally
                {
                    if (Connection.State == ConnectionState.Open) Connection.Close();
                }
                #endregion
            }
            else
            {
                LoadTireOut();
            }
        }
        /// <summary>
        /// Navigates away to the vehicles page; nothing in the form is saved.
        /// </summary>
        private void HomeImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.NavigationService.Navigate(new VehiclesPage());

        }
    }
   }
