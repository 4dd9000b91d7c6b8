/*
 * Keeps the spare parts issued out, stored in the SPARE_OUT table of a local SQL Server Compact
 * database, and lets the user add, edit, delete and search those records. When the page loads, it
 * fills the list from SPARE_OUT and fills the description, category and unit combo boxes with
 * distinct values taken from SPARE_IN. Every operation opens its own connection through the shared
 * static fields, so those fields only ever hold the objects from the most recent call. Editing
 * takes three steps: selecting a row stores its Entry_number in SelectedValue, EDIT copies that
 * record into the form and sets EditSpareOut and EditedValue, and SAVE then updates that record
 * instead of inserting a new one. DELETE and a successful SAVE both reset this state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Data.SqlServerCe;
using System.Data;

namespace DRAVOBEX
{
    /// <summary>
    /// Interaction logic for SpareOutPage.xaml
    /// </summary>
    public partial class SpareOutPage : Page
    {
        private static string ConnectionString = @"Data Source=Data\DataBases\MainData.sdf;PWD=YOUR_DATABASE_PASSWORD";
        /// <summary>
        /// These fields are static, so every instance of the page shares them. Each method assigns
        /// new objects to them before using them, and nothing is carried over between calls.
        /// </summary>
        private static SqlCeDataAdapter Adapter = null;
        private static SqlCeConnection Connection = null;
        private static SqlCeCommand Command = null;
        private static DataTable Table = null;
        /// <summary>
        /// True only between a successful EDIT load and the next save or delete; it decides whether
        /// SAVE inserts a new row or updates the edited one.
        /// </summary>
        private bool EditSpareOut = false;
        /// <summary>
        /// Holds the Entry_number of the row currently selected in the list, as text, or null when
        /// no usable row is selected. EDIT and DELETE refuse to run while it is null.
        /// </summary>
        private string SelectedValue = null;
        /// <summary>
        /// Entry_number of the record that EDIT loaded, which SAVE updates whatever row is picked
        /// since.
        /// </summary>
        private string EditedValue = null;

        public SpareOutPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Empties the entry fields and the search fields. UnitsComboBox keeps its text.
        /// </summary>
        private void ClearAll()
        {
            SpareOutDatePicker.SelectedDate = null;
            DescriptionComboBox.Text = "";
            CategoryComboBox.Text = "";
            QuantityTextBox.Clear();
            VehilceTextBox.Clear();
         
            SearchComboBox.Text = "";
            SearchTextBox.Clear();
        }

        /// <summary>
        /// Fills a DataSet table named SPARE_OUT with every record and makes it the list's
        /// DataContext. If a step fails before that assignment, the message goes to MainWindow.Msg
        /// and the list keeps whatever it showed before.
        /// </summary>
        private void LoadSpareOut()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT * FROM SPARE_OUT",Connection);
                DataSet ds = new DataSet();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(ds, "SPARE_OUT");

                ListView.DataContext = ds;

                Connection.Close();
            }
            catch (Exception e)
            {
                MainWindow.Msg(e.Message);
            }
            finally
            {
                // Closes the connection when an exception skipped the Close call inside the try
                // block.
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
        }

        /// <summary>
        /// Suggests categories taken from SPARE_IN, not from SPARE_OUT. The item list is cleared
        /// before it is refilled, so loading it again adds no duplicates.
        /// </summary>
        private void LoadCategories()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT DISTINCT(Category) FROM SPARE_IN", Connection);
                Table = new DataTable();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(Table);
                CategoryComboBox.Items.Clear();

                foreach (DataRow row in Table.Rows)
                {
                    // The query returns a single column, so this adds one item per row. A NULL
                    // category becomes an empty string through DBNull.ToString.
                    foreach (DataColumn dc in Table.Columns)
                    {
                        CategoryComboBox.Items.Add(row[dc].ToString());
                    }
                }

                Connection.Close();
            }
            catch (Exception e)
            {
                MainWindow.Msg(e.Message);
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
        /// Follows the same pattern as LoadCategories, but fills the description suggestions from
        /// the distinct Description values in SPARE_IN.
        /// </summary>
        private void LoadDescriptions()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT DISTINCT(Description) FROM SPARE_IN", Connection);
                Table = new DataTable();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(Table);
                DescriptionComboBox.Items.Clear();

                foreach (DataRow row in Table.Rows)
                {
                    foreach (DataColumn dc in Table.Columns)
                    {
                        DescriptionComboBox.Items.Add(row[dc].ToString());
                    }
                }

                Connection.Close();
            }
            catch (Exception e)
            {
                MainWindow.Msg(e.Message);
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
        /// Follows the same pattern again and fills the unit suggestions from the distinct Units
        /// values in SPARE_IN.
        /// </summary>
        private void LoadUnits()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                Command = new SqlCeCommand("SELECT DISTINCT(Units) FROM SPARE_IN", Connection);
                Table = new DataTable();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(Table);
                UnitsComboBox.Items.Clear();

                foreach (DataRow row in Table.Rows)
                {
                    foreach (DataColumn dc in Table.Columns)
                    {
                        UnitsComboBox.Items.Add(row[dc].ToString());
                    }
                }

                Connection.Close();
            }
            catch (Exception e)
            {
                MainWindow.Msg(e.Message);
            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
        }

        private void SpareOutPage__Loaded(object sender, RoutedEventArgs e)
        {
            LoadSpareOut();
            LoadCategories();
            LoadDescriptions();
            LoadUnits();
            // ClearAll runs last, so the combo boxes start with empty text after their item lists
            // are filled.
            ClearAll();
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Column 0 of the bound row is Entry_number; a cast failure when the selection is
                // cleared leaves SelectedValue null.
                DataRowView dataRowView = (DataRowView)ListView.SelectedValue;
                SelectedValue = dataRowView.Row[0].ToString();
            }
            catch (Exception)
            {
                SelectedValue = null;
            }
            finally { }
        }

        /// <summary>
        /// Inserts a new record, or updates the edited one when EditSpareOut is set; empty text
        /// fields are stored as "N/D" and an empty quantity as 0.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                // ID is worked out even in edit mode, but only the INSERT uses it.
                int ID = 0;

                try
                {
                    // The next Entry_number is MAX plus 1, so existing numbers 1, 2 and 7 give 8.
                    // On an empty table MAX returns NULL, its text is empty, int.Parse throws, and
                    // ID falls back to 1.
                    Command = new SqlCeCommand("SELECT MAX(Entry_number) FROM SPARE_OUT", Connection);
                    ID = int.Parse(Command.ExecuteScalar().ToString());
                    ID++;
                }
                catch (Exception)
                {
                    ID = 1;
                }

                string Date;
                // The date is stored as the picker's displayed text, so the stored format follows
                // how the picker formats dates. With no date picked, "N/D" is stored instead.
                if (SpareOutDatePicker.SelectedDate == null)
                {
                    Date = "N/D";
                }
                else
                {
                    Date = SpareOutDatePicker.Text;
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

                string Category;
                if (CategoryComboBox.Text == "")
                {
                    Category = "N/D";
                }
                else
                {
                    Category = CategoryComboBox.Text;
                }

                int Quantity;
                if (QuantityTextBox.Text == "")
                {
                    Quantity = 0;
                }
                else
                {
                    // For example, "12" is stored as 12, while "1.5" or "abc" stops the save
                    // before anything is written. The finally block still closes the connection.
                    try
                    {
                        Quantity = int.Parse(QuantityTextBox.Text);
                    }
                    catch (Exception)
                    {
                        MainWindow.Msg("ONLY NUMERIC VALUES ARE ALLOWED IN QUANTITY");
                        return;
                    }
                }

                string Unit;
                if (UnitsComboBox.Text == "")
                {
                    Unit = "N/D";
                }
                else
                {
                    Unit = UnitsComboBox.Text;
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


                //INSERT
                if (!EditSpareOut)
                {
                    // When MainWindow.AllertTrial returns true, the insert stops and nothing is
                    // written. Edits do not go through this check.
                    if(MainWindow.AllertTrial("SPARE_OUT"))
                    {
                        return;
                    }
                    Command = new SqlCeCommand("INSERT INTO  SPARE_OUT VALUES(@Entry,@Date,@Description,@Category,@Quantity,@Units,@Vehicle)", Connection);
                    Command.Parameters.AddWithValue("@Entry", ID.ToString());
                    Command.Parameters.AddWithValue("@Date", Date);
                    Command.Parameters.AddWithValue("@Description", Description);
                    Command.Parameters.AddWithValue("@Category", Category);
                    Command.Parameters.AddWithValue("@Quantity", Quantity.ToString());
                    Command.Parameters.AddWithValue("@Units", Unit);
                    Command.Parameters.AddWithValue("@Vehicle", Vehicle);
                    Command.ExecuteNonQuery();
                }
                //EDIT
                if (EditSpareOut)
                {
                    // Entry_number is set to the same EditedValue it is matched on, so an edit
                    // never renumbers a record.
                    Command = new SqlCeCommand("UPDATE SPARE_OUT SET Entry_number =@NewEntry,Date=@Date,Description=@Description,Category=@Category,Quantity=@Quantity, Units=@Units, Vehicle=@Vehicle WHERE Entry_number=@Entry", Connection);
                    Command.Parameters.AddWithValue("@NewEntry", EditedValue);
                    Command.Parameters.AddWithValue("@Date", Date);
                    Command.Parameters.AddWithValue("@Description", Description);
                    Command.Parameters.AddWithValue("@Category", Category);
                    Command.Parameters.AddWithValue("@Quantity", Quantity.ToString());
                    Command.Parameters.AddWithValue("@Units", Unit);
                    Command.Parameters.AddWithValue("@Vehicle", Vehicle);
                    Command.Parameters.AddWithValue("@Entry", EditedValue);
                    Command.ExecuteNonQuery();
                }

                // The connection is closed before LoadSpareOut because that method opens its own
                // connection and replaces the shared Connection field, which the finally block
                // then checks.
                Connection.Close();
                ClearAll();
                LoadSpareOut();

                // EditSpareOut still reflects the mode used for this save, so the history entry
                // names the right operation. It is reset only after the entry is written.
                if (!EditSpareOut)
                {
                    MainWindow.AddHistory("Added new record in spare out list");
                }
                if (EditSpareOut)
                {
                    MainWindow.AddHistory("Edited existing record in spare out list");
                }
                EditSpareOut = false;
                SelectedValue = null;
            }
            catch (Exception X)
            {
                // A failed edit stays in edit mode, so SAVE can be retried against the same
                // EditedValue. A failed insert just drops the selection.
                if (EditSpareOut)
                {
                    EditSpareOut = true;
                }
                else
                {
                    EditSpareOut = false;
                    SelectedValue = null;
                }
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

        private void ReportButton_Click(object sender, RoutedEventArgs e)
        {
            // The ReportPage is created only to call ShowSpareOutReport; this handler does not
            // navigate to it.
            ReportPage rpage = new ReportPage();
            rpage.ShowSpareOutReport();
        }

        /// <summary>
        /// Copies each column of the selected record into the form, one query per column, all using
        /// the same Entry_number parameter. The connection opens before SelectedValue is checked,
        /// and the early return still passes through finally, which closes it. If the row no longer
        /// exists, ExecuteScalar returns null, ToString throws, and the catch turns edit mode off.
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

                Command = new SqlCeCommand("SELECT Date FROM SPARE_OUT WHERE Entry_number=@Entry", Connection);
                Command.Parameters.AddWithValue("@Entry", SelectedValue);
                SpareOutDatePicker.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Description FROM SPARE_OUT WHERE Entry_number=@Entry", Connection);
                Command.Parameters.AddWithValue("@Entry", SelectedValue);
                DescriptionComboBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Category FROM SPARE_OUT WHERE Entry_number=@Entry", Connection);
                Command.Parameters.AddWithValue("@Entry", SelectedValue);
                CategoryComboBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Quantity FROM SPARE_OUT WHERE Entry_number=@Entry", Connection);
                Command.Parameters.AddWithValue("@Entry", SelectedValue);
                QuantityTextBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Units FROM SPARE_OUT WHERE Entry_number=@Entry", Connection);
                Command.Parameters.AddWithValue("@Entry", SelectedValue);
                UnitsComboBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT Vehicle FROM SPARE_OUT WHERE Entry_number=@Entry", Connection);
                Command.Parameters.AddWithValue("@Entry", SelectedValue);
                VehilceTextBox.Text = Command.ExecuteScalar().ToString();

                Connection.Close();

                // Edit mode is set only after every field has loaded, so a load that fails partway
                // never leaves it on.
                EditSpareOut = true;
                EditedValue = SelectedValue;
            }
            catch (Exception X)
            {
                // A failure here also cancels any edit that was started earlier.
                EditSpareOut = false;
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

        /// <summary>
        /// Deletes the selected record without asking for confirmation. The finally block resets
        /// edit mode and the selection on every path, including the early return when nothing is
        /// selected, so any pending edit is cancelled.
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

                Command = new SqlCeCommand("DELETE FROM SPARE_OUT WHERE Entry_number=@Entry", Connection);
                Command.Parameters.AddWithValue("@Entry", SelectedValue);
                Command.ExecuteNonQuery();
                MainWindow.AddHistory("Deleted record from spare out List");
                ClearAll();
                // As in SAVE, the connection is closed before LoadSpareOut replaces the shared
                // Connection field.
                Connection.Close();
                LoadSpareOut();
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

                EditSpareOut = false;
                SelectedValue = null;
            }
        }

        /// <summary>
        /// Filters only when both a column name and a search text are given; otherwise it reloads
        /// the full list. A column name cannot be passed as a parameter, so it is placed in square
        /// brackets with any "]" doubled. The search text is passed as a parameter wrapped in %
        /// wildcards, so column Vehicle with text AB matches every Vehicle value containing AB.
        /// </summary>
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            if (SearchComboBox.Text != "" && SearchTextBox.Text != "")
            {
                try
                {
                    Connection = new SqlCeConnection(ConnectionString);
                    Connection.Open();

                    Command = new SqlCeCommand("SELECT * FROM SPARE_OUT WHERE [" + SearchComboBox.Text.Replace("]", "]]") + "] LIKE  @Search", Connection);
                    Command.Parameters.AddWithValue("@Search", "%" + SearchTextBox.Text + "%");
                    Adapter = new SqlCeDataAdapter(Command);
                    DataSet ds = new DataSet();
                    Adapter.Fill(ds, "SPARE_OUT");

                    ListView.DataContext = ds;
                    Connection.Close();
                }
                catch (Exception X)
                {
                    // An invalid column name or other failure is reported and falls back to showing
                    // the full list.
                    Connection.Close();
                    MainWindow.Msg(X.Message);
                    LoadSpareOut();
                }
                finally
                {
                    if (Connection.State == ConnectionState.Open)
                        Connection.Close();
                }
            }
            else
            {
                LoadSpareOut();
            }
        }

        private void HomeImage_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Leaves this page for VehiclesPage through the page's own NavigationService.
            NavigationService.Navigate(new VehiclesPage());
        }
    }
}
