/*
 * A WPF page that keeps a list of diesel deliveries in the DIESEL_IN table of a local SQL Server
 * Compact database, together with a fuel balance that is also stored on every DIESEL_OUT row. On
 * load it fills the list and the vendor choices, then empties the inputs. Picking a row stores its
 * entry number; Edit copies that record into the controls and puts Save into update mode, and
 * otherwise Save inserts a new row. Save writes one recomputed balance into every row of both
 * tables, while Delete subtracts the removed litres from every row's balance. Each database method
 * opens a new connection in the shared static fields and closes it in its finally block.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Data;
using System.Data.SqlServerCe;

namespace DRAVOBEX
{
    public partial class DieselInPage : Page
    {

        static string ConnectionString = "Data Source=Data\\DataBases\\MainData.sdf;PWD=DB_PASSWORD_PLACEHOLDER";
        /// <summary>
        /// These fields are static, so every instance of the page shares them and each database
        /// method overwrites them; the finally blocks check whichever Connection was assigned last.
        /// </summary>
        static SqlCeDataAdapter Adapter = null;
        static SqlCeConnection Connection = null;
        static SqlCeCommand Command = null;
        static DataTable Table = null;

        /// <summary>
        /// Null means no row is picked. Edit and Delete refuse to run while it is null, and a
        /// successful Save, any Delete and a failed Edit set it back to null.
        /// </summary>
        string SelectedValue = null;
        // Entry_number of the record that Edit loaded, which Save updates whatever row is picked
        // since.
        string EditedValue = null;

        /// <summary>
        /// OldLitresReceived comes from the row that Edit loaded; NewLitresReceived is parsed by
        /// Save. OldBalance and NewBalance are used only on the edit path of Save.
        /// </summary>
        float OldLitresReceived, NewLitresReceived, OldBalance, NewBalance;
        /// <summary>
        /// True from a successful Edit until a successful Save or any Delete. A failed Save leaves
        /// it as it was, so the edit can be retried.
        /// </summary>
        bool EditDieselIn;



        public DieselInPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Resets only the input controls. EditDieselIn and SelectedValue are left alone, so
        /// callers reset those themselves.
        /// </summary>
        void ClearAll()
        {
            VendorComboBox.Text = "";
            LitresReceivedTextBox.Clear();
            CostTextBox.Clear();
            DatePicker.SelectedDate = null;
            SearchComboBox.Text = "";
            SearchTextBox.Clear();
        }
        /// <summary>
        /// Reads the whole DIESEL_IN table into a DataSet table named DIESEL_IN and makes it the
        /// ListView's DataContext. Search builds its DataSet under the same name, so the list sees
        /// the same shape either way.
        /// </summary>
        void LoadDiselIn()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                Command = new SqlCeCommand("SELECT * FROM DIESEL_IN", Connection);
                DataSet DS = new DataSet();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(DS, "DIESEL_IN");
                ListView.DataContext = DS;
                Connection.Close();
            }
            catch (Exception ex)
            {
                MainWindow.Msg(ex.Message);
            }
            finally
            {
                // Closes the connection when an exception was thrown after Open and left it open.
                if (Connection.State == System.Data.ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
        }
        /// <summary>
        /// Every column of every row becomes one upper-cased item. The query selects only NAME, so
        /// this gives one item per vendor row, duplicates included. The items are cleared first so
        /// a reload does not add them twice.
        /// </summary>
        void LoadVendors()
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

                foreach (DataRow T in Table.Rows)
                {
                    foreach (DataColumn C in Table.Columns)
                    {
                        VendorComboBox.Items.Add(T[C].ToString().ToUpper());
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
                if (Connection.State == System.Data.ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
        }



        /// <summary>
        /// The vendors are loaded before ClearAll, so the combo box keeps its items while its text
        /// is emptied.
        /// </summary>
        private void DieselInPage__Loaded(object sender, RoutedEventArgs e)
        {
            LoadDiselIn();
            LoadVendors();
            ClearAll();
        }
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            try
            {
                // SelectedValue keeps the first column of the chosen row, which is Entry_number,
                // as text. Edit and Delete act on it. A cleared selection throws here and leaves
                // no value, so Edit and Delete ask for a row.
                DataRowView R = (DataRowView)ListView.SelectedValue;
                SelectedValue = R.Row[0].ToString();

            }
            catch (Exception ex) { SelectedValue = null; }
            finally { }
        }
        /// <summary>
        /// Reads the inputs, computes a stock balance from the totals of both tables, then inserts
        /// or updates according to EditDieselIn. The balance is written to all rows of both tables,
        /// and the list is reloaded afterwards.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();


                // The next entry number is worked out before the inputs are checked. An early
                // return below still reaches the finally block, which closes the connection.
                int MaxEntNumb;

                //UPDATE THE MAXIMUM ENTRY NUMBER FOR ADDING NEW PART
                try
                {
                    // MAX on an empty table returns DBNull, whose text is empty, so int.Parse
                    // throws and the catch starts numbering at 1. A highest number of 7 gives 8.
                    Command = new SqlCeCommand("SELECT MAX(Entry_number) FROM DIESEL_IN", Connection);
                    MaxEntNumb = int.Parse(Command.ExecuteScalar().ToString());
                    MaxEntNumb++;
                }
                catch (Exception ex) { MaxEntNumb = 1; }

                if (VendorComboBox.Text == "")
                {
                    MainWindow.Msg("VENDOR NAME CAN NOT BE EMPTY");
                    return;
                }
                string Vendor = VendorComboBox.Text;

                // An empty litres box counts as 0 litres. Text that float.Parse rejects stops the
                // save before anything is written.
                if (LitresReceivedTextBox.Text == "")
                {
                    NewLitresReceived = 0;
                }
                else
                {
                    try
                    {
                        NewLitresReceived = float.Parse(LitresReceivedTextBox.Text.ToUpper());
                    }
                    catch (Exception ex)
                    {
                        MainWindow.Msg("ONLY NUMERIC VALUES ARE ALLOWED IN LITRES RECEIVED");
                        return;
                    }
                }
                // Cost stays text. It gets a "$" prefix and is cast to MONEY in SQL, and a value
                // the cast rejects reaches the catch below.
                string Cost; if (CostTextBox.Text == "")
                {
                    Cost = "0";
                }
                else
                {
                    Cost = CostTextBox.Text;
                }

                // With no date picked the row stores the text "N/D". Otherwise it stores the
                // picker's displayed text.
                string Date; if (DatePicker.SelectedDate == null)
                {
                    Date = "N/D";
                }
                else
                {
                    Date = DatePicker.Text;
                }

                float NewBal;
                float TotalReceived, TotalOut;

                //GET TOTAL LITRES REC
                try
                {
                    // SUM over no rows gives DBNull, which fails to parse, so an empty table
                    // counts as 0.
                    Command = new SqlCeCommand("SELECT SUM(Litres_received) From  DIESEL_IN", Connection);
                    TotalReceived = float.Parse(Command.ExecuteScalar().ToString());
                }
                catch (Exception ex)
                {
                    TotalReceived = 0;
                }

                //GET TOTAL LITRES OUT
                try
                {
                    Command = new SqlCeCommand("SELECT SUM(Litres_out) From  DIESEL_OUT", Connection);
                    TotalOut = float.Parse(Command.ExecuteScalar().ToString());
                }
                catch
                {
                    TotalOut = 0;
                }

                // The new amount is added to the totals. With 500 received, 120 out and 50 new,
                // NewBal is 430.
                NewBal = TotalReceived + NewLitresReceived - TotalOut;



                // When MainWindow.AllertTrial returns true, the save stops here with nothing
                // written.
                if (!EditDieselIn) //IF NOT EDIT STATE
                {

                    //ALLERT IF TRIAL EXPIRED
                    if (MainWindow.AllertTrial("DIESEL_IN") == true)
                        return;


                    // No column list is given, so the values must follow the table's column order:
                    // entry number, vendor, litres, cost, date, balance. The numbers are
                    // concatenated into the SQL as text.
                    Command = new SqlCeCommand("INSERT INTO DIESEL_IN VALUES('" + MaxEntNumb
                        + "',@Vendor,'" + NewLitresReceived + "',CAST(@Cost AS MONEY),@Date,'" + NewBal +
                        "')", Connection);
                    Command.Parameters.AddWithValue("@Vendor", Vendor);
                    Command.Parameters.AddWithValue("@Cost", "$" + Cost);
                    Command.Parameters.AddWithValue("@Date", Date);
                    Command.ExecuteNonQuery();




                    //ADD NEW BALANCE TO ALL LOGS 
                    Command = new SqlCeCommand("UPDATE DIESEL_IN SET Balance='" + NewBal + "'", Connection);
                    Command.ExecuteNonQuery();

                    Command = new SqlCeCommand("UPDATE DIESEL_OUT SET Balance='" + NewBal + "'", Connection);
                    Command.ExecuteNonQuery();

                }

                if (EditDieselIn) //IF EDITTIN PART
                {

                    //GET OLD BAL
                    Command = new SqlCeCommand("SELECT DISTINCT(Balance) FROM  DIESEL_IN ", Connection);
                    // ExecuteScalar returns only the first row's value. This works because every
                    // write in this page gives all rows the same Balance.
                    OldBalance = float.Parse(Command.ExecuteScalar().ToString());

                    // With OldBalance 900 and old litres 200, new litres of 250 give 950 and 150
                    // give 850. The last branch is reached only when none of the comparisons hold,
                    // as with NaN.
                    if (NewLitresReceived == OldLitresReceived)
                    {
                        NewBalance = OldBalance;
                    }
                    else if (NewLitresReceived > OldLitresReceived)
                    {
                        NewBalance = OldBalance + (NewLitresReceived - OldLitresReceived);
                    }
                    else if (NewLitresReceived < OldLitresReceived)
                    {
                        NewBalance = OldBalance - (OldLitresReceived - NewLitresReceived);
                    }
                    else
                    {
                        NewBalance = 0;
                    }

                    // The row is found by EditedValue, not SelectedValue. Balance is not in this
                    // SET; it is written to all rows just below.
                    Command = new SqlCeCommand("UPDATE DIESEL_IN SET Entry_number='" + EditedValue + "',Vendor=@Vendor"
                        + ",Litres_received='" + NewLitresReceived + "', Cost=CAST(@Cost AS MONEY),Date=@Date" +
                        "  WHERE Entry_number='" + EditedValue + "'", Connection);
                    Command.Parameters.AddWithValue("@Vendor", Vendor);
                    Command.Parameters.AddWithValue("@Cost", "$" + Cost);
                    Command.Parameters.AddWithValue("@Date", Date);
                    Command.ExecuteNonQuery();



                    //ADD NEW BALANCE TO ALL LOGS 
                    Command = new SqlCeCommand("UPDATE DIESEL_IN SET Balance='" + NewBalance + "'", Connection);
                    Command.ExecuteNonQuery();

                    Command = new SqlCeCommand("UPDATE DIESEL_OUT SET Balance='" + NewBalance + "'", Connection);
                    Command.ExecuteNonQuery();
                }





                // Runs after a successful write. It closes the connection, empties and reloads the
                // page, logs by mode, then leaves edit mode and drops the selection.
                Connection.Close();
                ClearAll();
                LoadDiselIn();

                if (!EditDieselIn)
                {
                    MainWindow.AddHistory("Added new record in Diesel in list");
                }

                if (EditDieselIn)
                {
                    MainWindow.AddHistory("Edited existing record in Diesel in list");
                }

                EditDieselIn = false;
                SelectedValue = null;


            }
            catch (Exception ex)
            {

                // Keeps EditDieselIn unchanged, so a failed update stays in edit mode for the same
                // record.
                if (EditDieselIn)
                {
                    EditDieselIn = true;
                }
                else
                {
                    EditDieselIn = false;
                }

                // Any message containing "Expression" is shown as a cost error, since the MONEY
                // cast is the step that fails on bad cost text.
                if (ex.Message.Contains("Expression"))
                {
                    MainWindow.Msg("Incorrect Cost");
                }
                else
                {
                    MainWindow.Msg(ex.Message);
                }

            }
            finally
            {
                if (Connection.State == System.Data.ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
        }
        /// <summary>
        /// Creates a ReportPage only to call ShowDieselInReport; this page does not navigate to it.
        /// </summary>
        private void ReportButton_Click(object sender, RoutedEventArgs e)
        {
            ReportPage RP = new ReportPage();
            RP.ShowDieselInReport();
        }
        /// <summary>
        /// Copies the selected record into the controls one column per query and arms Save for an
        /// update. The connection is opened before the selection check, so the early return relies
        /// on finally to close it.
        /// </summary>
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();


                if (SelectedValue == null)
                {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN CLICK EDIT");
                    return;
                }

                //FETCH NECESSARY INFOS FROM DATABASE TO THE CONTROLS
                Command = new SqlCeCommand("SELECT Vendor FROM DIESEL_IN WHERE Entry_number='" + SelectedValue + "'", Connection);
                // If no row has this entry number, ExecuteScalar returns null and ToString throws.
                // The catch then leaves edit mode off.
                VendorComboBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Cost FROM DIESEL_IN WHERE Entry_number='" + SelectedValue + "'", Connection);
                CostTextBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Litres_received FROM DIESEL_IN WHERE Entry_number='" + SelectedValue + "'", Connection);
                LitresReceivedTextBox.Text = Command.ExecuteScalar().ToString();

                // Litres are read a second time as a number, so Save can compare the old amount
                // with the new one.
                Command = new SqlCeCommand("SELECT Litres_received FROM DIESEL_IN WHERE Entry_number='" + SelectedValue + "'", Connection);
                OldLitresReceived = float.Parse(Command.ExecuteScalar().ToString());

                Command = new SqlCeCommand("SELECT Date FROM DIESEL_IN WHERE Entry_number='" + SelectedValue + "'", Connection);
                DatePicker.Text = Command.ExecuteScalar().ToString();

                Connection.Close();

                // Edit mode is switched on only after every read has succeeded.
                EditDieselIn = true;
                EditedValue = SelectedValue;

            }
            catch (Exception ex)
            {
                EditDieselIn = false;
                SelectedValue = null;
                MainWindow.Msg(ex.Message);
            }
            finally
            {
                if (Connection.State == System.Data.ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
        }
        /// <summary>
        /// Deletes the selected row and takes its litres off the stored balances.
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

                // The deleted litres come off the balance that every row of both tables holds.
                Command = new SqlCeCommand("SELECT Litres_received FROM DIESEL_IN WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", SelectedValue);
                // A missing row makes ExecuteScalar return null, which throws before the DELETE
                // runs.
                float DeletedLitres = float.Parse(Command.ExecuteScalar().ToString());

                Command = new SqlCeCommand("DELETE FROM DIESEL_IN WHERE Entry_number='" + SelectedValue + "'", Connection);
                Command.ExecuteNonQuery();

                // With a balance of 900 and 200 litres deleted, every row of both tables ends at
                // 700.
                Command = new SqlCeCommand("UPDATE DIESEL_IN SET Balance=Balance-@Litres", Connection);
                Command.Parameters.AddWithValue("@Litres", DeletedLitres);
                Command.ExecuteNonQuery();

                Command = new SqlCeCommand("UPDATE DIESEL_OUT SET Balance=Balance-@Litres", Connection);
                Command.Parameters.AddWithValue("@Litres", DeletedLitres);
                Command.ExecuteNonQuery();

                MainWindow.AddHistory("Deleted record from Diesel_in list");

                ClearAll();

                Connection.Close();

                LoadDiselIn();
            }
            catch (Exception ex)
            {
                MainWindow.Msg(ex.Message);
            }
            finally
            {
                if (Connection.State == System.Data.ConnectionState.Open)
                {
                    Connection.Close();
                }
                // Runs even after the no-selection return or a failure, so any Delete also cancels
                // a pending edit.
                EditDieselIn = false;
                SelectedValue = null;
            }
        }
        /// <summary>
        /// Filters the list by the column named in SearchComboBox with a substring match.
        /// </summary>
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            if (SearchComboBox.Text != "" && SearchTextBox.Text != "")
            {
                try
                {
                    Connection = new SqlCeConnection(ConnectionString);
                    Connection.Open();

                    // The column name goes inside brackets with any "]" doubled, while the search
                    // text is passed as a parameter. Wrapping the text in % makes "DIE" match any
                    // value containing it.
                    Command = new SqlCeCommand("SELECT * FROM DIESEL_IN WHERE [" + SearchComboBox.Text.Replace("]", "]]") + "] LIKE  @Search", Connection);
                    Command.Parameters.AddWithValue("@Search", "%" + SearchTextBox.Text + "%");
                    Adapter = new SqlCeDataAdapter(Command);
                    DataSet DS = new DataSet();
                    Adapter.Fill(DS, "DIESEL_IN");

                    ListView.DataContext = DS;

                    Connection.Close();
                }
                catch (Exception ex)
                {
                    // A failed search is reported and the full list shown again. An empty field or
                    // column choice shows the full list too.
                    Connection.Close();
                    MainWindow.Msg(ex.Message);
                    LoadDiselIn();
                }
                finally
                {
                    if (Connection.State == System.Data.ConnectionState.Open)
                        Connection.Close();
                }
            }
            else
            {
                LoadDiselIn();
            }
        }
        /// <summary>
        /// Leaves this page for a new VehiclesPage.
        /// </summary>
        private void HomeImage_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            NavigationService.Navigate(new VehiclesPage());
        }
    }
}
