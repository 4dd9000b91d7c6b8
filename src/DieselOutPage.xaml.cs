/*
 * Records diesel issued to vehicles in a SQL Server Compact database. It lists, adds, edits,
 * deletes and searches DIESEL_OUT rows. Each handler opens a new connection in the shared static
 * Connection field, runs its commands and closes it in finally. Picking a list row stores its
 * first column in SelectedValue. Edit loads that record into the form and switches Save into
 * update mode, and Delete removes it. Save and Delete keep a single stock figure in the Balance
 * column of every row of both DIESEL_OUT and DIESEL_IN, then reload the list.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;using System.Windows.Automation.Peers;using System.Windows.Automation.Provider;using System.Data.SqlServerCe;using System.Data;using System;

namespace DRAVOBEX
{
    /// <summary>
    /// Interaction logic for DieselOutPage.xaml
    /// </summary>
    public partial class DieselOutPage : Page
    {
        /// <summary>
        /// Litres_out of the record that Edit loaded; Save leaves it out of the issued total and
        /// uses it to shift the balance.
        /// </summary>
        private float OldLitresOut=0;
        /// <summary>
        /// Litres entered at Save time, compared with OldLitresOut only in edit mode.
        /// </summary>
        private float NewLitresOut = 0;
        /// <summary>
        /// Balance read from DIESEL_OUT during an edit save, and the figure derived from it that is
        /// written back.
        /// </summary>
        private float OldBalance=0;
        private float NewBalance=0;
        /// <summary>
        /// True from a successful Edit until Save succeeds or Delete runs; it picks update instead
        /// of insert in Save.
        /// </summary>
        private bool EditDieselOut = false;
        /// <summary>
        /// Entry_number of the selected list row, as text; null when nothing usable is selected.
        /// </summary>
        private string SelectedValue = null;
        // Entry_number of the record that Edit loaded, which Save updates whatever row is picked
        // since.
        private string EditedValue = null;

        /// <summary>
        /// Static members are shared by every instance of the page, and each handler replaces
        /// Connection, Command and Adapter with its own.
        /// </summary>
        private static string ConnectionString = "Data Source=Data\\DataBases\\MainData.sdf;PWD=YOUR_DATABASE_PASSWORD";
        private static SqlCeDataAdapter Adapter = null;
        private static SqlCeConnection Connection = null;
        private static SqlCeCommand Command = null;
        private static DataTable Table = null;

        public DieselOutPage()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Empties the entry and search inputs only; callers reset EditDieselOut and SelectedValue
        /// themselves where needed.
        /// </summary>
        private void ClearAll()
        {
            this.TruckAndTrailerComboBox.Text = "";
            this.LitresOutTextBox.Clear();
            this.DatePicker.SelectedDate = null;
            this.SearchComboBox.Text = "";
            this.SearchTextBox.Clear();
        }

        /// <summary>
        /// Fills a fresh DataSet with all DIESEL_OUT rows under the table name DIESEL_OUT, the same
        /// name the search uses, and makes it the list's DataContext. On error the message is shown
        /// and the list keeps its old data.
        /// </summary>
        private void LoadDiselOut()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                Command = new SqlCeCommand("SELECT * FROM DIESEL_OUT", Connection);

                DataSet DataSet = new DataSet();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(DataSet, "DIESEL_OUT");
                this.ListView.DataContext = DataSet;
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
        /// Rebuilds the truck and trailer choices from VEHICLES. Items are cleared first so a
        /// reload does not add duplicates.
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
                this.TruckAndTrailerComboBox.Items.Clear();

                foreach (DataRow Row in Table.Rows)
                {
  
                    // The query selects one column, so this inner loop adds exactly one item per
                    // vehicle row.
                    foreach (DataColumn Column in Table.Columns)
                    {
                        this.TruckAndTrailerComboBox.Items.Add(Row[Column].ToString());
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
        /// ClearAll runs last so the combo box text is blank after its items have been filled.
        /// </summary>
        private void DieselOutPage__Loaded(object sender, RoutedEventArgs e)
        {
            this.LoadDiselOut();
            this.LoadVehicles();
            this.ClearAll();
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A cleared selection makes the cast or row access throw; the catch then leaves no
                // SelectedValue, so Edit and Delete ask for a row.
                DataRowView SelectedDataRowView = (DataRowView)this.ListView.SelectedValue;
                this.SelectedValue = SelectedDataRowView.Row[0].ToString();
            }
            catch (Exception)
            {
                this.SelectedValue = null;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Validates the form, checks that the stock cannot go below zero, then inserts a new
        /// record or updates the edited one. It also rewrites the shared balance, and on success
        /// clears the form, reloads the list and logs the action. The early returns happen with the
        /// connection open; the finally block closes it.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                // The next number is the current maximum plus one, e.g. a maximum of 7 gives 8. On
                // an empty table MAX yields DBNull, whose text is empty, so int.Parse throws and
                // numbering starts at 1.
                int Entry_num = 0;
                Command = new SqlCeCommand("SELECT MAX(Entry_number) FROM DIESEL_OUT", Connection);
                try
                {
                    Entry_num = int.Parse(Command.ExecuteScalar().ToString());
                    Entry_num++;
                }
                catch (Exception ex1)
                {
                    Entry_num = 1;
                }

                if (this.TruckAndTrailerComboBox.Text == "")
                {
                    MainWindow.Msg("TRUCK AND TRAILER CAN NOT BE EMPTY");
                    return;
                }
                string TruckAndTrailer = this.TruckAndTrailerComboBox.Text;

                float LitresOut = 0;
                // A blank litres field counts as 0 litres rather than being refused.
                if (this.LitresOutTextBox.Text == "")
                {
                    LitresOut = 0;
                    this.NewLitresOut = 0;
                }
                else
                {
                    try
                    {
                        // float.Parse uses the current culture, so the decimal separator must
                        // match the system settings.
                        LitresOut = float.Parse(this.LitresOutTextBox.Text);
                        this.NewLitresOut = float.Parse(this.LitresOutTextBox.Text);
                    }
                    catch (Exception ex3)
                    {
                        MainWindow.Msg("ONLY NUMERIC VALUES ARE ALLOWED IN LITRES OUT");
                        return;
                    }
                }

                string Date;
                // With no date picked the text "N/D" is stored; otherwise the picker's displayed
                // text is stored, so the saved format follows the picker.
                if (!this.DatePicker.SelectedDate.HasValue)
                {
                    Date = "N/D";
                }
                else
                {
                    Date = this.DatePicker.Text;
                }

                // SUM over an empty table gives null, the parse fails and the total is taken as 0.
                float TotalReceived = 0;
                try
                {
                    Command = new SqlCeCommand("SELECT SUM(Litres_received) From  DIESEL_IN", Connection);

                    TotalReceived = float.Parse(Command.ExecuteScalar().ToString());
                }
                catch (Exception ex4)
                {
                    TotalReceived = 0;
                }

                float TotalOut = 0;
                try
                {
                    Command = new SqlCeCommand("SELECT SUM(Litres_out) From  DIESEL_OUT", Connection);

                    TotalOut = float.Parse(Command.ExecuteScalar().ToString());
                }
                catch
                {
                    TotalOut = 0;
                }

                // Balance is everything received minus everything already issued minus this entry.
                // Example: 1000 received, 600 issued, 450 entered gives -50, which is refused. In
                // edit mode the edited row's old litres are inside TotalOut, so they are left out.
                float Balance = TotalReceived - (TotalOut - (this.EditDieselOut ? this.OldLitresOut : 0) + LitresOut);
                if (Balance < 0)
                {

                    MainWindow.Msg("THIS ENTRY WILL CAUSE BALANCE(LITRES) TO BE NEGATIVE");
                    return;
                }

                if (!this.EditDieselOut)
                {
                    // When MainWindow.AllertTrial returns true the insert is abandoned; edits do
                    // not pass through this check.
                    if (MainWindow.AllertTrial("DIESEL_OUT"))
                    {
                        return;
                    }



                    // Values are given by position, so their order must match the column order of
                    // DIESEL_OUT.
                    Command = new SqlCeCommand("INSERT INTO DIESEL_OUT VALUES(@EntryNumber,@TruckTrailer,@LitresOut,@Date,@Balance)", Connection);
                    Command.Parameters.AddWithValue("@EntryNumber", Entry_num);
                    Command.Parameters.AddWithValue("@TruckTrailer", TruckAndTrailer);
                    Command.Parameters.AddWithValue("@LitresOut", LitresOut);
                    Command.Parameters.AddWithValue("@Date", Date);
                    Command.Parameters.AddWithValue("@Balance", Balance);

                    Command.ExecuteNonQuery();

                    // Writing the same figure to every row of both tables, the new row included,
                    // means any row's Balance holds the current stock.
                    Command = new SqlCeCommand("UPDATE DIESEL_OUT SET Balance=@Balance", Connection);
                    Command.Parameters.AddWithValue("@Balance", Balance);

                    Command.ExecuteNonQuery();

                    Command = new SqlCeCommand("UPDATE DIESEL_IN SET Balance=@Balance", Connection);
                    Command.Parameters.AddWithValue("@Balance", Balance);

                    Command.ExecuteNonQuery();

                }

                if (this.EditDieselOut)
                {
                    // ExecuteScalar returns the first value found, which is the shared balance as
                    // long as every row holds the same one.
                    Command = new SqlCeCommand("SELECT DISTINCT(Balance) FROM  DIESEL_OUT ", Connection);

                    this.OldBalance = float.Parse(Command.ExecuteScalar().ToString());

                    // Each branch amounts to OldBalance minus (NewLitresOut minus OldLitresOut).
                    // Example: balance 500, record changed from 200 to 150 litres gives 550;
                    // changed to 250 gives 450.
                    if (this.NewLitresOut == this.OldLitresOut) { NewBalance = this.OldBalance; }
                    else if (this.NewLitresOut > this.OldLitresOut)
                    {
                        this.NewBalance = this.OldBalance - (this.NewLitresOut - this.OldLitresOut);
                    }
                    else if (this.NewLitresOut < this.OldLitresOut)
                    {
                        this.NewBalance = this.OldBalance + (this.OldLitresOut - this.NewLitresOut);
                    }
                    else { this.NewBalance = 0; }




                    // Entry_number is written back with the edited record's value, so editing never
                    // changes a record's number.
                    Command = new SqlCeCommand("UPDATE DIESEL_OUT SET Entry_number=@EntryNumber,Truck_trailer=@TruckTrailer,Litres_out=@LitresOut,Date=@Date  WHERE Entry_number=@SelectedEntry", Connection);
                    Command.Parameters.AddWithValue("@EntryNumber", EditedValue);
                    Command.Parameters.AddWithValue("@TruckTrailer", TruckAndTrailer);
                    Command.Parameters.AddWithValue("@LitresOut", LitresOut);
                    Command.Parameters.AddWithValue("@Date", Date);
                    Command.Parameters.AddWithValue("@SelectedEntry", EditedValue);

                    Command.ExecuteNonQuery();

                    Command = new SqlCeCommand("UPDATE DIESEL_OUT SET Balance=@Balance", Connection);
                    Command.Parameters.AddWithValue("@Balance", NewBalance);

                    Command.ExecuteNonQuery();

                    Command = new SqlCeCommand("UPDATE DIESEL_IN SET Balance=@Balance", Connection);
                    Command.Parameters.AddWithValue("@Balance", NewBalance);

                    Command.ExecuteNonQuery();
                }

                // The mode flag is still read for the history entry here, so it is reset only
                // after logging.
                Connection.Close();

                this.ClearAll();

                this.LoadDiselOut();

                if (!this.EditDieselOut)
                {
                    MainWindow.AddHistory("Added new record in Diesel out list");
                }

                if (this.EditDieselOut)
                {
                    MainWindow.AddHistory("Edited existing record in Diesel out list");
                }

                this.EditDieselOut = false;
                this.SelectedValue = null;

            }
            catch (Exception ex)
            {
                // The edit mode is kept as it was, so after a database error a retry of Save still
                // updates the same record.
                if (EditDieselOut)
                {
                    this.EditDieselOut = true;
                }
                else { this.EditDieselOut = false; }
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
        /// Creates a ReportPage and calls ShowDieselOutReport on it; this page is not navigated
        /// away from.
        /// </summary>
        private void ReportButton_Click(object sender, RoutedEventArgs e)
        {
            ReportPage Report = new ReportPage();
            Report.ShowDieselOutReport();
        }

        /// <summary>
        /// Reads each field of the selected record with its own query and puts it into the form.
        /// Edit mode and EditedValue are set only after every read succeeds; any failure cancels
        /// edit mode and clears the selection. The early return leaves the connection open until
        /// the finally block closes it.
        /// </summary>
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                if (this.SelectedValue == null)
                {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN CLICK EDIT");
                    return;
                }

                Command = new SqlCeCommand("SELECT Truck_trailer FROM DIESEL_OUT WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", this.SelectedValue);
                // If the record is gone, ExecuteScalar returns null and ToString throws, which
                // ends in the catch.
                this.TruckAndTrailerComboBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Litres_out FROM DIESEL_OUT WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", this.SelectedValue);
                this.LitresOutTextBox.Text = Command.ExecuteScalar().ToString();


                // Litres_out is read a second time and parsed so that Save can remove the old
                // amount from the issued total and shift the balance.
                Command = new SqlCeCommand("SELECT Litres_out FROM DIESEL_OUT WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", this.SelectedValue);
                this.OldLitresOut = float.Parse(Command.ExecuteScalar().ToString());

                Command = new SqlCeCommand("SELECT Date FROM DIESEL_OUT WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", this.SelectedValue);
                this.DatePicker.Text = Command.ExecuteScalar().ToString();


                Connection.Close();

                this.EditDieselOut = true;
                this.EditedValue = this.SelectedValue;


            }
            catch (Exception ex)
            {
                this.EditDieselOut = false;
                this.SelectedValue = null;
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
        /// Removes the selected record and gives its litres back to the stock. The finally block
        /// always leaves edit mode and clears the selection, even when nothing was selected.
        /// </summary>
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

                // The deleted litres go back onto the balance that every row of both tables holds.
                Command = new SqlCeCommand("SELECT Litres_out FROM DIESEL_OUT WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", this.SelectedValue);
                // The litres must be read before the DELETE, because the row is gone afterwards.
                float DeletedLitres = float.Parse(Command.ExecuteScalar().ToString());

                Command = new SqlCeCommand("DELETE FROM DIESEL_OUT WHERE Entry_number=@EntryNumber", Connection);
                Command.Parameters.AddWithValue("@EntryNumber", this.SelectedValue);

                Command.ExecuteNonQuery();

                // Example: a stored balance of 400 and a deleted record of 50 litres leave 450 in
                // every row.
                Command = new SqlCeCommand("UPDATE DIESEL_OUT SET Balance=Balance+@Litres", Connection);
                Command.Parameters.AddWithValue("@Litres", DeletedLitres);

                Command.ExecuteNonQuery();

                Command = new SqlCeCommand("UPDATE DIESEL_IN SET Balance=Balance+@Litres", Connection);
                Command.Parameters.AddWithValue("@Litres", DeletedLitres);

                Command.ExecuteNonQuery();

                MainWindow.AddHistory("Deleted record from DieseL out list");

                this.ClearAll();
                Connection.Close();

                this.LoadDiselOut();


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
                this.EditDieselOut = false;
                this.SelectedValue = null;
            }
        }

        /// <summary>
        /// Searches only when both a column and a text are given; otherwise the full list is shown
        /// again.
        /// </summary>
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            if ((this.SearchComboBox.Text != "") && (this.SearchTextBox.Text != ""))
            {
                try
                {
                    Connection = new SqlCeConnection(ConnectionString);
                    Connection.Open();

                    // The column name from the combo box is put inside brackets with any closing
                    // bracket doubled. The search text goes through a parameter wrapped in %
                    // signs, so "12" matches "A12B".
                    Command = new SqlCeCommand("SELECT * FROM DIESEL_OUT WHERE [" + this.SearchComboBox.Text.Replace("]", "]]") + "] LIKE  @Search", Connection);
                    Command.Parameters.AddWithValue("@Search", "%" + this.SearchTextBox.Text + "%");

                    Adapter=new SqlCeDataAdapter(Command);

                    DataSet DataSet = new DataSet();

                    Adapter.Fill(DataSet, "DIESEL_OUT");

                    this.ListView.DataContext = DataSet;

                    Connection.Close();


                }
                catch (Exception ex)
                {
                    // If the search fails, for example on an unknown column, the error is shown and
                    // the full list is shown again.
                    Connection.Close();
                    MainWindow.Msg(ex.Message);
                    this.LoadDiselOut();
                }
                finally { if (Connection.State == ConnectionState.Open) Connection.Close(); }
            }
            else
            {
                this.LoadDiselOut();
            }
        }

        /// <summary>
        /// Clicking the home image opens the vehicles page.
        /// </summary>
        private void HomeImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.NavigationService.Navigate(new VehiclesPage());
        }
    }
}
