/*
 * Keeps vehicle document records in a SQL Server Compact table. Each record links a
 * truck-and-trailer value to ten document groups, and each group has an issue date, an expire
 * date, a cost, a status and an attached image file. DocumentGroups, DocumentColumns and the
 * control-array helpers share one index order, so the SQL text, the parameters and the form reads
 * are all built by looping over the same index i. Picking a row sets SelectedValue. Edit copies
 * that record into the form and sets the edit flag, and Save then inserts a new record or updates
 * the edited one. Document buttons store chosen paths in the P fields; Save copies those files
 * into the photos folder and writes the resulting file names through the D fields into the D
 * columns. Every event handler that queries the database opens its own connection into the shared
 * static fields and closes it in finally.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DRAVOBEX {

    public partial class VehiclesDetailsPage : Page {

        /// <summary>
        /// Set by a successful Edit and read by Save to choose update over insert. It is cleared
        /// after a successful save, a failed Edit and every delete.
        /// </summary>
        private bool EditVehiclesDetails;
        private string Default;
        /// <summary>
        /// File names for the ten document columns, in DocumentColumns order (D1 to D11, with no
        /// D8). Save assigns them just before AddDetailParameters reads them.
        /// </summary>
        private string D1;
        private string D2;
        private string D3;
        private string D4;
        private string D5;
        private string D6;
        private string D7;
        private string D9;
        private string D10;
        private string D11;
        /// <summary>
        /// Source paths picked with the document buttons. Each holds an empty string after a
        /// cancelled dialog and null after Save's finally resets it.
        /// </summary>
        private string P1;
        private string P2;
        private string P3;
        private string P4;
        private string P5;
        private string P6;
        private string P7;
        private string P9;
        private string P10;
        private string P11;
        /// <summary>
        /// True when the matching path is non-empty. Only an edit-save reads them, through
        /// ReplaceDocument.
        /// </summary>
        private bool P1WasSpecified;
        private bool P2WasSpecified;
        private bool P3WasSpecified;
        private bool P4WasSpecified;
        private bool P5WasSpecified;
        private bool P6WasSpecified;
        private bool P7WasSpecified;
        private bool P9WasSpecified;
        private bool P10WasSpecified;
        private bool P11WasSpecified;
        /// <summary>
        /// Detail number of the row picked in the list, as text, or null. ReadDetail and Delete use
        /// it as the key.
        /// </summary>
        private string SelectedValue = null;
        /// <summary>
        /// The detail number of the record that Edit loaded, which Save updates whatever row is
        /// picked since.
        /// </summary>
        private string EditedValue = null;
        private System.Windows.Forms.OpenFileDialog DocumentDialog = null;

        private static string ConnectionString = "Data Source=Data\\DataBases\\MainData.sdf;PWD=DATABASE_PASSWORD_PLACEHOLDER";
        /// <summary>
        /// These are static, so they are shared by all instances and replaced on each handler call.
        /// ReadDetail relies on Connection being the one its caller has just opened.
        /// </summary>
        private static SqlCeDataAdapter Adapter = null;
        private static SqlCeConnection Connection = null;
        private static SqlCeCommand Command = null;
        private static DataTable Table = null;

        /// <summary>
        /// Relative folder for stored document copies. Column values hold names relative to it,
        /// such as SUMATRA_TRUCK_8.jpg.
        /// </summary>
        private const string PhotosFolder = "Data\\DataBases\\Photos\\";

        /// <summary>
        /// Column-name prefixes of the ten groups, as in Sumatra_truck_issue_date. Index i must
        /// mean the same group here, in DocumentColumns, in every control-array helper and in the
        /// info page arrays.
        /// </summary>
        private static readonly string[] DocumentGroups = {
            "Sumatra_truck", "Sumatra_trailer", "Motor_vehicle_truck", "Motor_vehicle_trailer",
            "Cover_note_truck", "Cover_note_trailer", "Calibration", "Registration_card",
            "Calibration_chart", "C32"
        };
        /// <summary>
        /// Index of Calibration in DocumentGroups. On insert its cost placeholder has no CAST, and
        /// AddDetailParameters binds its cost without the dollar prefix the other groups get.
        /// </summary>
        private const int CalibrationGroup = 6;
        /// <summary>
        /// The ten file-name columns. They close both the insert value list and the update SET
        /// list.
        /// </summary>
        private static readonly string[] DocumentColumns = { "D1", "D2", "D3", "D4", "D5", "D6", "D7", "D9", "D10", "D11" };

        public VehiclesDetailsPage() {
            InitializeComponent();
        }

        /// <summary>
        /// Returns a new array on each call. It and the four helpers below list their controls in
        /// DocumentGroups order.
        /// </summary>
        private DatePicker[] IssueDatePickers() {
            return new DatePicker[] {
                SumatraTruckIssueDatePicker, SumatraTrailerIssueDatePicker, MotorVehicleTruckIssueDatePicker,
                MotorVehicleTrailerIssueDatePicker, CoverNoteTruckIssueDatePicker, CoverNoteTrailerIssueDatePicker,
                CalibrationIssueDatePicker, RegistrationCardIssueDatePicker, CalibrationChartIssueDatePicker, C32IssueDatePicker
            };
        }

        private DatePicker[] ExpireDatePickers() {
            return new DatePicker[] {
                SumatraTruckExpireDatePicker, SumatraTrailerExpireDatePicker, MotorVehicleTruckExpireDatePicker,
                MotorVehicleTrailerExpireDatePicker, CoverNoteTruckExpireDatePicker, CoverNoteTrailerExpireDatePicker,
                CalibrationExpireDatePicker, RegistrationCardExpireDatePicker, CalibrationChartExpireDatePicker, C32ExpireDatePicker
            };
        }

        private TextBox[] CostTextBoxes() {
            return new TextBox[] {
                SumatraTruckCostTextBox, SumatraTrailerCostTextBox, MotorVehicleTruckCostTextBox,
                MotorVehicleTrailerCostTextBox, CoverNoteTruckCostTextBox, CoverNoteTrailerCostTextBox,
                CalibrationCostTextBox, RegistrationCardCostTextBox, CalibrationChartCostTextBox, C32CostTextBox
            };
        }

        private ComboBox[] StatusComboBoxes() {
            return new ComboBox[] {
                SumatraTruckStatusComboBox, SumatraTrailerStatusComboBox, MotorVehicleTruckStatusComboBox,
                MotorVehicleTrailerStatusComboBox, CoverNoteTruckStatusComboBox, CoverNoteTrailerStatusComboBox,
                CalibrationStatusComboBox, RegistrationCardStatusComboBox, CalibrationChartStatusComboBox, C32StatusComboBox
            };
        }

        private Button[] DocumentButtons() {
            return new Button[] {
                SumatraTruckDocumentButton, SumatraTrailerDocumentButton, MotorVehicleTruckDocumentButton,
                MotorVehicleTrailerDocumentButton, CoverNoteTruckDocumentButton, CoverNoteTrailerDocumentButton,
                CalibartionDocumentButton, RegistrationCardDocumentButton, CalibrationChartDocumentButton, C32DocumentButton
            };
        }

        /// <summary>
        /// Empties every form field and resets the button captions. The P paths, WasSpecified
        /// flags, SelectedValue and edit flag are left as they are; callers reset those themselves.
        /// </summary>
        private void ClearAll() {
            TruckAndTrailerComboBox.Text = "";
            DatePicker[] issueDatePickers = IssueDatePickers();
            DatePicker[] expireDatePickers = ExpireDatePickers();
            TextBox[] costTextBoxes = CostTextBoxes();
            ComboBox[] statusComboBoxes = StatusComboBoxes();
            for (int i = 0; i < DocumentGroups.Length; i++) {
                issueDatePickers[i].SelectedDate = null;
                expireDatePickers[i].SelectedDate = null;
                costTextBoxes[i].Clear();
                statusComboBoxes[i].Text = "";
            }
            SearchComboBox.Text = "";
            SearchTextBox.Clear();
            foreach (Button documentButton in DocumentButtons()) {
                documentButton.Content = "Attach document";
            }
        }

        /// <summary>
        /// Runs one scalar query for a single column of the row keyed by SelectedValue, on the
        /// already open Connection, so callers must open it first. Callers pass only the fixed
        /// names built from DocumentGroups and DocumentColumns, plus Truck_trailer. A SQL NULL
        /// comes back as an empty string, because DBNull's text is empty. If no row matches,
        /// ExecuteScalar returns null, ToString throws, and the caller's catch reports the error.
        /// </summary>
        private string ReadDetail(string Column) {
            Command = new SqlCeCommand("SELECT " + Column + " FROM VEHICLES_DETAILS WHERE Detail_number=@DetailNumber", Connection);
            Command.Parameters.AddWithValue("@DetailNumber", SelectedValue);
            return Command.ExecuteScalar().ToString();
        }

        /// <summary>
        /// Fills a DataSet table named VEHICLES_DETAILS with every record and makes the DataSet the
        /// list's DataContext. This replaces any search result that was shown.
        /// </summary>
        private void LoadVehiclesDetails() {
            try {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                Command = new SqlCeCommand("SELECT * FROM VEHICLES_DETAILS", Connection);
                DataSet dataSet = new DataSet();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(dataSet, "VEHICLES_DETAILS");
                ListView.DataContext = dataSet;
                Connection.Close();
            } catch (Exception ex) {
                MainWindow.Msg(ex.Message);
            } finally {
                if (Connection.State == ConnectionState.Open) {
                    Connection.Close();
                }
            }
        }

        /// <summary>
        /// Adds one combo item per VEHICLES row. The query returns a single column, so the inner
        /// loop runs once per row: three vehicles give three items. Items are cleared first, so
        /// repeated page loads do not duplicate entries.
        /// </summary>
        private void LoadVehicles() {
            try {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                Command = new SqlCeCommand("SELECT Truck_trailer FROM VEHICLES", Connection);
                Table = new DataTable();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(Table);
                TruckAndTrailerComboBox.Items.Clear();
                foreach (DataRow row in Table.Rows) {
                    foreach (DataColumn column in Table.Columns) {
                        TruckAndTrailerComboBox.Items.Add(row[column].ToString());
                    }
                }
                Connection.Close();
            } catch (Exception ex) {
                MainWindow.Msg(ex.Message);
            } finally {
                if (Connection.State == ConnectionState.Open) {
                    Connection.Close();
                }
            }
        }

        /// <summary>
        /// Both lists are filled first, then ClearAll empties the form, so the page starts with no
        /// record loaded for editing.
        /// </summary>
        private void VehiclesDetailsPage__Loaded(object sender, RoutedEventArgs e) {
            LoadVehiclesDetails();
            LoadVehicles();
            ClearAll();
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            try {
                // Row[0] is taken as the detail number, so the key relies on Detail_number being
                // the first table column. When the selection is cleared, SelectedValue is null,
                // the cast or access throws, and the catch leaves no key, so Edit and Delete ask
                // for a row.
                DataRowView row = (DataRowView)ListView.SelectedValue;
                SelectedValue = row.Row[0].ToString();
            } catch (Exception) {
                SelectedValue = null;
            }
        }

        /// <summary>
        /// Builds a positional INSERT with no column list, so the placeholder order must follow the
        /// table's column order: Detail_number, Truck_trailer, then issue date, expire date, cost
        /// and status for each group, then the ten D columns. That makes 2 + 40 + 10 = 52 values.
        /// </summary>
        private static string InsertCommandText() {
            StringBuilder text = new StringBuilder("INSERT INTO VEHICLES_DETAILS VALUES(@Detail_number,@Truck_trailer");
            for (int i = 0; i < DocumentGroups.Length; i++) {
                string group = DocumentGroups[i];
                text.Append(",@" + group + "_issue_date,@" + group + "_expire_date,");
                text.Append(i == CalibrationGroup ? "@" + group + "_cost" : "CAST(@" + group + "_cost AS MONEY)");
                text.Append(",@" + group + "_status");
            }
            foreach (string column in DocumentColumns) {
                text.Append(",@" + column);
            }
            text.Append(")");
            return text.ToString();
        }

        private static string UpdateCommandText() {
            StringBuilder text = new StringBuilder("UPDATE VEHICLES_DETAILS SET Detail_number=@Detail_number,Truck_trailer=@Truck_trailer");
            foreach (string group in DocumentGroups) {
                text.Append("," + group + "_issue_date=@" + group + "_issue_date");
                text.Append("," + group + "_expire_date=@" + group + "_expire_date");
                text.Append("," + group + "_cost=CAST(@" + group + "_cost AS MONEY)");
                text.Append("," + group + "_status=@" + group + "_status");
            }
            foreach (string column in DocumentColumns) {
                text.Append("," + column + "=@" + column);
            }
            text.Append(" WHERE Detail_number=@Key");
            return text.ToString();
        }

        private void AddDetailParameters(SqlCeCommand TargetCommand, string DetailNumber, string TruckAndTrailer, string[] IssueDates, string[] ExpireDates, string[] Costs, string[] Statuses) {
            TargetCommand.Parameters.AddWithValue("@Detail_number", DetailNumber ?? "");
            TargetCommand.Parameters.AddWithValue("@Truck_trailer", TruckAndTrailer);
            for (int i = 0; i < DocumentGroups.Length; i++) {
                string group = DocumentGroups[i];
                TargetCommand.Parameters.AddWithValue("@" + group + "_issue_date", IssueDates[i]);
                TargetCommand.Parameters.AddWithValue("@" + group + "_expire_date", ExpireDates[i]);
                // A non-calibration cost of "120" is bound as "$120". Save has already turned a
                // blank cost into "0", so this gives "$0".
                TargetCommand.Parameters.AddWithValue("@" + group + "_cost", i == CalibrationGroup ? Costs[i] : "$" + Costs[i]);
                TargetCommand.Parameters.AddWithValue("@" + group + "_status", Statuses[i]);
            }
            // The D fields are read here, so Save must assign them before calling this method. A
            // null name or detail number is bound as an empty string.
            string[] documents = { D1, D2, D3, D4, D5, D6, D7, D9, D10, D11 };
            for (int i = 0; i < DocumentColumns.Length; i++) {
                TargetCommand.Parameters.AddWithValue("@" + DocumentColumns[i], documents[i] ?? "");
            }
        }

        /// <summary>
        /// Used only by an edit-save. When a new path was chosen, it deletes the file named in the
        /// stored column, copies the new file under DocumentName and returns the new name.
        /// Otherwise it returns the stored name, so the update writes it back unchanged. A stored
        /// name can be Default.png, so this can delete that shared file.
        /// </summary>
        private string ReplaceDocument(string Column, bool WasSpecified, string DocumentName, string Path) {
            if (WasSpecified) {
                System.IO.File.Delete(PhotosFolder + ReadDetail(Column));
                return CopyDocumentToDataBase(DocumentName, Path);
            }
            return ReadDetail(Column);
        }

        /// <summary>
        /// Validates the truck-and-trailer field, reads the form into four arrays, then inserts or
        /// updates depending on the edit flag. The field check runs after the MAX query but before
        /// any file is copied.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e) {
            int detailNumber;
            try {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                Command = new SqlCeCommand("SELECT MAX(Detail_number) FROM VEHICLES_DETAILS", Connection);
                try {
                    // A MAX of 7 gives 8. On an empty table MAX is NULL, whose text is empty, so
                    // Parse throws and the catch picks 1.
                    detailNumber = int.Parse(Command.ExecuteScalar().ToString());
                    detailNumber++;
                } catch (Exception) {
                    detailNumber = 1;
                }
                if (TruckAndTrailerComboBox.Text == "") {
                    MainWindow.Msg("TRUCK AND TRAILER CAN NOT BE EMPTY");
                    return;
                }
                string truckAndTrailer = TruckAndTrailerComboBox.Text;
                DatePicker[] issueDatePickers = IssueDatePickers();
                DatePicker[] expireDatePickers = ExpireDatePickers();
                TextBox[] costTextBoxes = CostTextBoxes();
                ComboBox[] statusComboBoxes = StatusComboBoxes();
                string[] issueDates = new string[DocumentGroups.Length];
                string[] expireDates = new string[DocumentGroups.Length];
                string[] costs = new string[DocumentGroups.Length];
                string[] statuses = new string[DocumentGroups.Length];
                for (int i = 0; i < DocumentGroups.Length; i++) {
                    // A date's text is taken only when the picker has a date, else N/D. A blank
                    // cost becomes 0 and a blank status becomes N/D, so none of these four arrays
                    // holds an empty string.
                    issueDates[i] = issueDatePickers[i].SelectedDate.HasValue ? issueDatePickers[i].Text : "N/D";
                    expireDates[i] = expireDatePickers[i].SelectedDate.HasValue ? expireDatePickers[i].Text : "N/D";
                    costs[i] = costTextBoxes[i].Text != "" ? costTextBoxes[i].Text : "0";
                    statuses[i] = statusComboBoxes[i].Text != "" ? statusComboBoxes[i].Text : "N/D";
                }
                if (!EditVehiclesDetails) {
                    // If AllertTrial returns true, nothing is copied or inserted. The finally
                    // still resets the chosen paths and flags.
                    if (MainWindow.AllertTrial("VEHICLES_DETAILS")) {
                        return;
                    }
                    Default = CopyDocumentToDataBase("SUMATRA_TRUCK_" + detailNumber, P1);
                    // Names are built from the new number, so number 8 with a chosen file gives
                    // SUMATRA_TRUCK_8.jpg. With no file chosen the path is null or empty, the copy
                    // throws, and the stored name is Default.png.
                    D1 = CopyDocumentToDataBase("SUMATRA_TRUCK_" + detailNumber, P1);
                    D2 = CopyDocumentToDataBase("SUMATRA_TRAILER_" + detailNumber, P2);
                    D3 = CopyDocumentToDataBase("MOTOR_VEHICLE_TRUCK_" + detailNumber, P3);
                    D4 = CopyDocumentToDataBase("MOTOR_VEHICLE_TRAILER_" + detailNumber, P4);
                    D5 = CopyDocumentToDataBase("COVER_NOTE_TRUCK_" + detailNumber, P5);
                    D6 = CopyDocumentToDataBase("COVER_NOTE_TRAILER_" + detailNumber, P6);
                    D7 = CopyDocumentToDataBase("CALIBRATION_" + detailNumber, P7);
                    D9 = CopyDocumentToDataBase("REGISTRATION_CARD_" + detailNumber, P9);
                    D10 = CopyDocumentToDataBase("CALIBRATION_CHART_" + detailNumber, P10);
                    D11 = CopyDocumentToDataBase("C32_" + detailNumber, P11);
                    // The insert text and its parameters both iterate DocumentGroups and
                    // DocumentColumns, so placeholders and bound values line up.
                    Command = new SqlCeCommand(InsertCommandText(), Connection);
                    AddDetailParameters(Command, detailNumber.ToString(), truckAndTrailer, issueDates, expireDates, costs, statuses);
                    Command.ExecuteNonQuery();
                }
                if (EditVehiclesDetails) {
                    // ReadDetail and the update act on the record that Edit loaded, whatever row
                    // was picked since.
                    SelectedValue = EditedValue;
                    // Documents attached during an edit are named with the edited row's number.
                    detailNumber = int.Parse(SelectedValue);
                    // Unlike an insert, a group without a new file keeps its stored name, so
                    // existing attachments survive an edit.
                    D1 = ReplaceDocument("D1", P1WasSpecified, "SUMATRA_TRUCK_" + detailNumber, P1);
                    D2 = ReplaceDocument("D2", P2WasSpecified, "SUMATRA_TRAILER_" + detailNumber, P2);
                    D3 = ReplaceDocument("D3", P3WasSpecified, "MOTOR_VEHICLE_TRUCK_" + detailNumber, P3);
                    D4 = ReplaceDocument("D4", P4WasSpecified, "MOTOR_VEHICLE_TRAILER_" + detailNumber, P4);
                    D5 = ReplaceDocument("D5", P5WasSpecified, "COVER_NOTE_TRUCK_" + detailNumber, P5);
                    D6 = ReplaceDocument("D6", P6WasSpecified, "COVER_NOTE_TRAILER_" + detailNumber, P6);
                    D7 = ReplaceDocument("D7", P7WasSpecified, "CALIBRATION_" + detailNumber, P7);
                    D9 = ReplaceDocument("D9", P9WasSpecified, "REGISTRATION_CARD_" + detailNumber, P9);
                    D10 = ReplaceDocument("D10", P10WasSpecified, "CALIBRATION_CHART_" + detailNumber, P10);
                    D11 = ReplaceDocument("D11", P11WasSpecified, "C32_" + detailNumber, P11);
                    // Recopies the placeholder image, which ReplaceDocument deletes whenever a
                    // replaced column held Default.png.
                    System.IO.File.Copy("Data\\Reports\\Default.png", PhotosFolder + "Default.png", true);
                    Command = new SqlCeCommand(UpdateCommandText(), Connection);
                    AddDetailParameters(Command, SelectedValue, truckAndTrailer, issueDates, expireDates, costs, statuses);
                    // @Key and @Detail_number carry the same edited number, so the record keeps
                    // its key.
                    Command.Parameters.AddWithValue("@Key", SelectedValue ?? "");
                    Command.ExecuteNonQuery();
                }
                // The list is reloaded after the form is cleared, so a new or edited record shows
                // at once.
                Connection.Close();
                ClearAll();
                LoadVehiclesDetails();
                if (!EditVehiclesDetails) {
                    MainWindow.AddHistory("Added new Vehicle details");
                }
                if (EditVehiclesDetails) {
                    MainWindow.AddHistory("Edited existing vehicle Details");
                }
                // The edit flag and the selection are reset only after a successful save. On an
                // exception they stay set, an edit's selection on the edited record, but the chosen
                // paths are still cleared in finally.
                EditVehiclesDetails = false;
                SelectedValue = null;
            } catch (Exception ex) {
                MainWindow.Msg(ex.Message);
            } finally {
                if (Connection.State == ConnectionState.Open) {
                    Connection.Close();
                }
                // This runs on every exit, including the early returns, so a later save does not
                // reuse an old file choice.
                SetToNull();
                MakePsFalse();
            }
        }

        /// <summary>
        /// Loads the selected record into the form with one ReadDetail query per field: 1 + 10 × 4
        /// = 41 queries. Only then does it mark the page as editing and record EditedValue.
        /// </summary>
        private void EditButton_Click(object sender, RoutedEventArgs e) {
            try {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                // The connection is opened before this check, but the early return still passes
                // through finally, which closes it. Delete and the double-click handler follow the
                // same pattern.
                if (SelectedValue == null) {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN  CLICK EDIT");
                    return;
                }
                TruckAndTrailerComboBox.Text = ReadDetail("Truck_trailer");
                DatePicker[] issueDatePickers = IssueDatePickers();
                DatePicker[] expireDatePickers = ExpireDatePickers();
                TextBox[] costTextBoxes = CostTextBoxes();
                ComboBox[] statusComboBoxes = StatusComboBoxes();
                for (int i = 0; i < DocumentGroups.Length; i++) {
                    string group = DocumentGroups[i];
                    issueDatePickers[i].Text = ReadDetail(group + "_issue_date");
                    expireDatePickers[i].Text = ReadDetail(group + "_expire_date");
                    costTextBoxes[i].Text = ReadDetail(group + "_cost");
                    statusComboBoxes[i].Text = ReadDetail(group + "_status");
                }
                Connection.Close();
                EditVehiclesDetails = true;
                // Save later restores SelectedValue from EditedValue, so picking another row after
                // Edit does not change which record is updated.
                EditedValue = SelectedValue;
            } catch (Exception ex) {
                EditVehiclesDetails = false;
                SelectedValue = null;
                MainWindow.Msg(ex.Message);
                MessageBox.Show(ex.Message);
            } finally {
                if (Connection.State == ConnectionState.Open) {
                    Connection.Close();
                }
                // Only the flags are cleared here, not the P paths. A path picked before Edit
                // stays set, but its group keeps the stored file on an edit-save unless the button
                // is used again.
                MakePsFalse();
            }
        }

        /// <summary>
        /// Deletes the record's ten stored files, then the row, then refreshes the list.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e) {
            try {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                if (SelectedValue == null) {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN CLICK DELETE");
                    return;
                }
                // Any exception in this loop is swallowed and ends it, so the remaining files stay
                // on disk while the row is still deleted.
                try {
                    foreach (string column in DocumentColumns) {
                        System.IO.File.Delete(PhotosFolder + ReadDetail(column));
                    }
                } catch (Exception) {
                }
                Command = new SqlCeCommand("DELETE FROM VEHICLES_DETAILS WHERE Detail_number=@DetailNumber", Connection);
                Command.Parameters.AddWithValue("@DetailNumber", SelectedValue);
                Command.ExecuteNonQuery();
                MainWindow.AddHistory("Deleted Vehicle details");
                ClearAll();
                Connection.Close();
                LoadVehiclesDetails();
            } catch (Exception ex) {
                MainWindow.Msg(ex.Message);
            } finally {
                if (Connection.State == ConnectionState.Open) {
                    Connection.Close();
                }
                EditVehiclesDetails = false;
                SelectedValue = null;
                // Restores the placeholder image, which the file loop deletes when any column held
                // Default.png. It runs even when no row was selected.
                System.IO.File.Copy("Data\\Reports\\Default.png", PhotosFolder + "Default.png", true);
            }
        }

        /// <summary>
        /// Both search fields must be filled, or the full list is reloaded. The text is wrapped in
        /// %, so "AB" matches any value containing AB, and a % or _ typed by the user acts as a
        /// LIKE wildcard.
        /// </summary>
        private void SearchButton_Click(object sender, RoutedEventArgs e) {
            if (SearchComboBox.Text != "" && SearchTextBox.Text != "") {
                try {
                    Connection = new SqlCeConnection(ConnectionString);
                    Connection.Open();
                    // The search column comes from an editable combo box, so it is bracket-quoted
                    // with any "]" doubled. Any SQL error, such as an unknown column, is reported
                    // and falls back to listing every row.
                    Command = new SqlCeCommand("SELECT * FROM VEHICLES_DETAILS WHERE [" + SearchComboBox.Text.Replace("]", "]]") + "] LIKE @Search", Connection);
                    Command.Parameters.AddWithValue("@Search", "%" + SearchTextBox.Text + "%");
                    Adapter = new SqlCeDataAdapter(Command);
                    DataSet dataSet = new DataSet();
                    Adapter.Fill(dataSet, "VEHICLES_DETAILS");
                    ListView.DataContext = dataSet;
                    Connection.Close();
                } catch (Exception ex) {
                    Connection.Close();
                    MainWindow.Msg(ex.Message);
                    // LoadVehiclesDetails replaces the static Connection, so the finally then
                    // checks the new connection, which is already closed.
                    LoadVehiclesDetails();
                } finally {
                    if (Connection.State == ConnectionState.Open) {
                        Connection.Close();
                    }
                }
            } else {
                LoadVehiclesDetails();
            }
        }

        private void HomeImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            NavigationService.Navigate(new VehiclesPage());
        }

        /// <summary>
        /// Shows the selected record in a new VehiclesDetailsInfoPage as a modal dialog. It runs
        /// one ReadDetail per field and per document column, 1 + 40 + 10 = 51 queries, all on one
        /// open connection.
        /// </summary>
        private void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            try {
                VehiclesDetailsInfoPage infoPage = new VehiclesDetailsInfoPage();
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                if (SelectedValue == null) {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN  DOUBLE CLICK THE ROW ");
                    return;
                }
                infoPage.T.Content = ReadDetail("Truck_trailer");
                // Each array lists the dialog's controls in DocumentGroups order, skipping the 8
                // suffix as the D fields do.
                ContentControl[] issueLabels = { infoPage.I1, infoPage.I2, infoPage.I3, infoPage.I4, infoPage.I5, infoPage.I6, infoPage.I7, infoPage.I9, infoPage.I10, infoPage.I11 };
                ContentControl[] expireLabels = { infoPage.E1, infoPage.E2, infoPage.E3, infoPage.E4, infoPage.E5, infoPage.E6, infoPage.E7, infoPage.E9, infoPage.E10, infoPage.E11 };
                ContentControl[] costLabels = { infoPage.C1, infoPage.C2, infoPage.C3, infoPage.C4, infoPage.C5, infoPage.C6, infoPage.C7, infoPage.C9, infoPage.C10, infoPage.C11 };
                ContentControl[] statusLabels = { infoPage.S1, infoPage.S2, infoPage.S3, infoPage.S4, infoPage.S5, infoPage.S6, infoPage.S7, infoPage.S9, infoPage.S10, infoPage.S11 };
                Image[] documentImages = {
                    infoPage.SumatraTruckImage, infoPage.SumatraTrailerImage, infoPage.MotorVehicleTruckImage,
                    infoPage.MotorVehicleTrailerImage, infoPage.CoverNoteTruckImage, infoPage.CoverNoteTrailerImage,
                    infoPage.CalibrationImage, infoPage.RegistrationCardImage, infoPage.CalibrationChartImage, infoPage.C32Image
                };
                for (int i = 0; i < DocumentGroups.Length; i++) {
                    string group = DocumentGroups[i];
                    issueLabels[i].Content = ReadDetail(group + "_issue_date");
                    expireLabels[i].Content = ReadDetail(group + "_expire_date");
                    costLabels[i].Content = ReadDetail(group + "_cost");
                    statusLabels[i].Content = ReadDetail(group + "_status");
                }
                for (int i = 0; i < DocumentColumns.Length; i++) {
                    // LoadDocumentImageFromDataBase swallows its own errors, so a missing file
                    // leaves that image empty instead of stopping the dialog.
                    LoadDocumentImageFromDataBase(ReadDetail(DocumentColumns[i]), documentImages[i]);
                }
                Connection.Close();
                // Only a status exactly equal to NOT RECEIVED is shaded IndianRed, since the
                // comparison is case-sensitive. Any other status, N/D included, gets white.
                foreach (ContentControl statusLabel in statusLabels) {
                    statusLabel.Background = statusLabel.Content.ToString() == "NOT RECEIVED" ? Brushes.IndianRed : Brushes.White;
                }
                // The connection is closed before this call, so it is not held open while the
                // modal dialog is up.
                infoPage.ShowDialog();
            } catch (Exception ex) {
                SelectedValue = null;
                MainWindow.Msg(ex.Message);
            } finally {
                if (Connection.State == ConnectionState.Open) {
                    Connection.Close();
                }
            }
        }

        /// <summary>
        /// Each button fills its own path and flag pair. Cancelling a second pick discards the
        /// earlier choice, because the path becomes empty and the flag false.
        /// </summary>
        private void SumatraTruckDocumentButton_Click(object sender, RoutedEventArgs e) {
            P1 = GetDocumentPath(SumatraTruckDocumentButton);
            P1WasSpecified = P1 != "";
        }

        private void SumatraTrailerDocumentButton_Click(object sender, RoutedEventArgs e) {
            P2 = GetDocumentPath(SumatraTrailerDocumentButton);
            P2WasSpecified = P2 != "";
        }

        private void MotorVehicleTruckDocumentButton_Click(object sender, RoutedEventArgs e) {
            P3 = GetDocumentPath(MotorVehicleTruckDocumentButton);
            P3WasSpecified = P3 != "";
        }

        private void MotorVehicleTrailerDocumentButton_Click(object sender, RoutedEventArgs e) {
            P4 = GetDocumentPath(MotorVehicleTrailerDocumentButton);
            P4WasSpecified = P4 != "";
        }

        private void CoverNoteTruckDocumentButton_Click(object sender, RoutedEventArgs e) {
            P5 = GetDocumentPath(CoverNoteTruckDocumentButton);
            P5WasSpecified = P5 != "";
        }

        private void CoverNoteTrailerDocumentButton_Click(object sender, RoutedEventArgs e) {
            P6 = GetDocumentPath(CoverNoteTrailerDocumentButton);
            P6WasSpecified = P6 != "";
        }

        private void CalibartionDocumentButton_Click(object sender, RoutedEventArgs e) {
            P7 = GetDocumentPath(CalibartionDocumentButton);
            P7WasSpecified = P7 != "";
        }

        private void RegistrationCardDocumentButton_Click(object sender, RoutedEventArgs e) {
            P9 = GetDocumentPath(RegistrationCardDocumentButton);
            P9WasSpecified = P9 != "";
        }

        private void CalibrationChartDocumentButton_Click(object sender, RoutedEventArgs e) {
            P10 = GetDocumentPath(CalibrationChartDocumentButton);
            P10WasSpecified = P10 != "";
        }

        private void C32DocumentButton_Click(object sender, RoutedEventArgs e) {
            P11 = GetDocumentPath(C32DocumentButton);
            P11WasSpecified = P11 != "";
        }

        /// <summary>
        /// Shows the file dialog filtered to image types and returns the chosen full path, or an
        /// empty string on cancel or error. It also sets the caption of the button that called it.
        /// </summary>
        private string GetDocumentPath(Button Caller) {
            try {
                DocumentDialog = new System.Windows.Forms.OpenFileDialog();
                DocumentDialog.RestoreDirectory = true;
                DocumentDialog.Title = "Please loacate Document image";
                DocumentDialog.Filter = "Image File (*.jpg;*.bmp;*.gif;*.png;*.ico)|*.jpg;*.bmp;*.gif;*.png;*.ico";
                System.Windows.Forms.DialogResult result = DocumentDialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK) {
                    Caller.Content = "Document attached";
                    return DocumentDialog.FileName;
                }
                Caller.Content = "Attach documnet";
                return "";
            } catch (Exception) {
                Caller.Content = "Attach documnet";
                return "";
            }
        }

        /// <summary>
        /// Copies the file into PhotosFolder as DocumentName.jpg, overwriting any file of that
        /// name, and returns the name to store. The bytes are copied unchanged whatever the source
        /// type: a PNG chosen for C32 on record 4 is stored as C32_4.jpg. Any failure, including a
        /// null or empty path, returns Default.png.
        /// </summary>
        private string CopyDocumentToDataBase(string DocumentName, string Path) {
            try {
                string fileName = DocumentName + ".jpg";
                System.IO.File.Copy(Path, PhotosFolder + fileName, true);
                return fileName;
            } catch (Exception) {
                return "Default.png";
            }
        }

        /// <summary>
        /// Returns the directory part of the executing assembly's CodeBase, or an empty string if
        /// that lookup throws.
        /// </summary>
        public string GetApplicationFolder() {
            try {
                return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
            } catch (Exception) {
                return "";
            }
        }

        /// <summary>
        /// Builds an absolute Uri from the application folder, PhotosFolder and the stored name.
        /// IgnoreImageCache skips WPF's image cache, so a file replaced under the same name, such
        /// as SUMATRA_TRUCK_8.jpg after an edit, shows its new content. OnLoad reads the whole file
        /// during EndInit, so the file is not kept open. DecodePixelWidth 780 decodes at that width
        /// and scales the height to keep the aspect ratio. Any error leaves the image unchanged.
        /// </summary>
        private void LoadDocumentImageFromDataBase(string DocumentName, Image Image) {
            try {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.UriSource = new Uri(GetApplicationFolder() + "\\" + PhotosFolder + DocumentName);
                bitmap.DecodePixelWidth = 780;
                bitmap.EndInit();
                Image.Source = bitmap;
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Resets the ten chosen paths. Only Save's finally calls it, together with MakePsFalse.
        /// </summary>
        private void SetToNull() {
            P1 = null;
            P2 = null;
            P3 = null;
            P4 = null;
            P5 = null;
            P6 = null;
            P7 = null;
            P9 = null;
            P10 = null;
            P11 = null;
        }

        /// <summary>
        /// Clears the ten WasSpecified flags. Edit calls it alone, while Save calls it together
        /// with SetToNull.
        /// </summary>
        private void MakePsFalse() {
            P1WasSpecified = false;
            P2WasSpecified = false;
            P3WasSpecified = false;
            P4WasSpecified = false;
            P5WasSpecified = false;
            P6WasSpecified = false;
            P7WasSpecified = false;
            P9WasSpecified = false;
            P10WasSpecified = false;
            P11WasSpecified = false;
        }
    }
}
