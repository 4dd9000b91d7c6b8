/*
 * Runs the main window of a school records program backed by a local SQL Server Compact database
 * file. It manages login accounts, student and teacher records with photos, searches, summary
 * counts, and backup and restore of the database folder, and it opens report and detail windows.
 * Every database method opens its own connection into the shared static Connection, Command,
 * Adapter and Table fields and closes it in a finally block. Records are edited in three steps:
 * selecting a list row stores its Id, Edit copies that row into the form and switches the panel
 * into update mode, and Save writes the form back as an insert or as an update keyed by the Id
 * Edit loaded. Photos are files named from a prefix and the record Id, and Save keeps them in step
 * with Id changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Data;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using System.IO;

namespace DRAVOBEX
{
    public partial class HomePage : Window
    {
        /// <summary>
        /// Set by the two search radio buttons and read by both search handlers. Being static, the
        /// choice is shared by every HomePage instance. When neither flag is true, the searches
        /// fall back to an exact match.
        /// </summary>
        public static bool ShowExactResult;
        public static bool ShowRelatedResult;

        /// <summary>
        /// Shared by every database method of the window, and each call replaces them. A method
        /// must be done with them before it calls another method that touches the database, as Save
        /// is when it closes the connection before calling LoadStudents.
        /// </summary>
        static SqlCeDataAdapter Adapter = null;
        static SqlCeConnection Connection = null;
        static SqlCeCommand Command = null;
        static DataTable Table = null;
        ///////////////////    
        OpenFileDialog PhotoDialog = null;
        /// <summary>
        /// Used to open a fresh connection for every single operation.
        /// </summary>
        string ConnectionString = "Data Source=" + "DATA\\DATABASE\\SCHOOL_DATABASE.sdf" + ";PWD=YOUR_DATABASE_PASSWORD";
        /// <summary>
        /// Id from the first column of the highlighted student row, or null when nothing is
        /// selected. Edit and Delete both refuse to run while it is null.
        /// </summary>
        string SelectedStudent = null;
        /// <summary>
        /// True from a successful Edit until the next successful Save or confirmed delete. While it
        /// is true, Save runs an UPDATE keyed by EditedStudent instead of an INSERT.
        /// </summary>
        bool EditStudent = false;
        // The Ids of the records that Edit loaded, which Save updates whatever row is picked since
        string EditedStudent = null;
        /// <summary>
        /// Teacher counterpart of SelectedStudent, kept by TeachersListView_SelectionChanged.
        /// </summary>
        string SelectedTeacher = null;
        /// <summary>
        /// Switches TeachersSaveButton_Click from insert to update.
        /// </summary>
        bool EditTeacher = false;
        /// <summary>
        /// Id that TeachersEditButton_Click loaded. Both the UPDATE's WHERE clause and the photo
        /// rename use it, even if the user has changed the Id box.
        /// </summary>
        string EditedTeacher = null;
        /// <summary>
        /// File name written to the PhotoName column, as built by CopyPhotoToDataBase. It is always
        /// the record prefix and Id plus .jpg, whether or not a photo file was copied.
        /// </summary>
        string PhotoFileNameToDataBase = null;
        /// <summary>
        /// True only after the user picked a file in LoadPhotoFromFolder. One flag serves both
        /// forms. It is cleared by a successful save, by either Edit and by cancelling the file
        /// dialog.
        /// </summary>
        bool NewPhotoWasSpecified = false;
        /// <summary>
        /// Stored PhotoName of the record the last Edit loaded.
        /// </summary>
        public static string PhotoFileNameFromDataBase = null;

        public HomePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the window once it has loaded: the account list, the summary counts and both
        /// record lists. Each step uses its own connection, which is closed before the next step
        /// starts.
        /// </summary>
        private void HomePage__Loaded(object sender, RoutedEventArgs e)
        {
            LoadUserNames();
            DisplaySummary();
            LoadStudents();
            LoadTeachers();
        }

        ////////////////////////////////////////////////////////////////////
        private void ShowExactResultRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Each radio handler sets one flag and clears the other, so at most one search mode is
            // active at a time.
            ShowExactResult = true;
            ShowRelatedResult = false;
        }

        private void ShowAnyRelatedResultRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            ShowRelatedResult = true;
            ShowExactResult = false;
        }

        /// <summary>
        /// Copies the database file and every photo into a folder named Your Backup Files inside
        /// the chosen location. This happens only after the user confirms the alert and picks a
        /// folder; cancelling either dialog does nothing.
        /// </summary>
        private void BackupYourDataMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DratevanAlert Alert = new DratevanAlert();
                Alert.MessageTextBlock.Text = "This Operation will Copy Your Existing Database files. \nDo you want to continue ?";
                FolderBrowserDialog FileDialog = new FolderBrowserDialog();
                FileDialog.Description = "Please Select Location to Store your Backup Files";
                if (Alert.ShowDialog() == true)
                {
                    if (FileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // The source paths are relative, so they resolve against the process's
                        // current directory.
                        DirectoryInfo SourceDirectory = new DirectoryInfo("DATA\\DATABASE");
                        DirectoryInfo DestinationDirectory = new DirectoryInfo(FileDialog.SelectedPath);

                        // CreateDirectory does nothing when the folder already exists, and CopyTo
                        // with overwrite true replaces older files of the same name. A backup can
                        // therefore be repeated into the same place.
                        Directory.CreateDirectory(DestinationDirectory.ToString() + "\\Your Backup Files");
                        FileInfo[] Files = SourceDirectory.GetFiles();

                        for (int i = 0; i < Files.Length; i++)
                        {
                            FileInfo File = Files[i];

                            // Only the database file itself is copied from the database folder;
                            // any other file there is skipped.
                            if (File.Name == "SCHOOL_DATABASE.sdf")
                            {
                                File.CopyTo(Path.Combine(DestinationDirectory.ToString() + "\\Your Backup Files", File.Name), true);
                            }
                        }

                        // Photos go into a Photos subfolder, which is the layout
                        // RestoreYourDataMenu_Click reads back.
                        Directory.CreateDirectory(DestinationDirectory.ToString() + "\\Your Backup Files\\Photos");

                        SourceDirectory = new DirectoryInfo("DATA\\DATABASE\\PHOTOS");
                        Files = SourceDirectory.GetFiles();

                        for (int i = 0; i < Files.Length; i++)
                        {
                            FileInfo File = Files[i];
                            File.CopyTo(Path.Combine(DestinationDirectory.ToString() + "\\Your Backup Files\\Photos", File.Name), true);
                        }
                        // Logged only after both copy loops have finished. Any failure lands in
                        // the catch, which shows the exception message and leaves whatever files
                        // were already copied.
                        DatabaseHistory.AddDatabaseHistory("Created Backup");
                        MainWindow.Msg("Backup completed successfully\nKeep these backup files for future use");
                    }
                }
            }
            catch (Exception error)
            {
                MainWindow.Msg(error.Message);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Expects the chosen folder to be a backup folder laid out as above. It copies
        /// SCHOOL_DATABASE.sdf from that folder over the live file, then copies every file from its
        /// Photos subfolder into the live photo folder.
        /// </summary>
        private void RestoreYourDataMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DratevanAlert Alert = new DratevanAlert();
                Alert.MessageTextBlock.Text = "This Operation will Replace Your Existing Database files. \nDo you want to continue ?";
                FolderBrowserDialog FileDialog = new FolderBrowserDialog();
                FileDialog.Description = "Please Select Location of Your Backup Folder";
                if (Alert.ShowDialog() == true)
                {
                    if (FileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        DirectoryInfo SourceDirectory = new DirectoryInfo(FileDialog.SelectedPath);
                        DirectoryInfo DestinationDirectory = new DirectoryInfo("DATA\\DATABASE");

                        FileInfo[] Files = SourceDirectory.GetFiles();

                        for (int i = 0; i < Files.Length; i++)
                        {
                            FileInfo File = Files[i];

                            // Any other file in the chosen folder is ignored. If the folder has no
                            // database file, the live database stays as it is and only photos are
                            // copied.
                            if (File.Name == "SCHOOL_DATABASE.sdf")
                            {
                                File.CopyTo(Path.Combine(DestinationDirectory.ToString(), File.Name), true);
                            }
                        }

                        // A missing Photos subfolder makes GetFiles throw after the database file
                        // has already been replaced, and the catch reports it.
                        SourceDirectory = new DirectoryInfo(FileDialog.SelectedPath + "\\Photos");
                        DestinationDirectory = new DirectoryInfo("DATA\\DATABASE\\PHOTOS");
                        Files = SourceDirectory.GetFiles();

                        for (int i = 0; i < Files.Length; i++)
                        {
                            FileInfo File = Files[i];
                            // Photos are overwritten by name; live photos that the backup lacks
                            // stay in place.
                            File.CopyTo(Path.Combine(DestinationDirectory.ToString(), File.Name), true);
                        }

                        DatabaseHistory.AddDatabaseHistory("Restored Data");
                        MainWindow.Msg("Database restore completed successfully");
                    }
                }
            }
            catch (Exception error)
            {
                MainWindow.Msg(error.Message);
            }
            finally
            { }
        }

        private void StudentsReportMenu_Click(object sender, RoutedEventArgs e)
        {
            // Each report menu builds a new ReportPage and asks it for one report.
            ReportPage SR = new ReportPage();
            SR.ShowStudentsReport();
        }

        private void TeachersReportMenu_Click(object sender, RoutedEventArgs e)
        {
            ReportPage TR = new ReportPage();
            TR.ShowTeachersReport();
        }

        private void ViewHistoryMenu_Click(object sender, RoutedEventArgs e)
        {
            ReportPage DH = new ReportPage();
            DH.ShowDataBaseHistory();
        }

        private void ClearHistoryMenu_Click(object sender, RoutedEventArgs e)
        {
            // Clears the log kept by DatabaseHistory straight away, with no confirmation here.
            DatabaseHistory.ClearDataBaseHistory();
        }

        ///////////////////////////////////////                USERS     ACCOUNTS
        void ClearAllUserAccountFields()
        {
            // Resets the account creation and deletion fields together, since both Clear buttons
            // share this helper.
            UserNameTextBox.Clear();
            UserNameComboBox.Text = "";
            AccountTypeComboBox.Text = "";
            PassWordTextBox.Clear();
        }

        /// <summary>
        /// Reloads the deletion combo box with every USER_NAME row. The query returns a single
        /// column, so the nested loop adds one item per user.
        /// </summary>
        void LoadUserNames()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                Command = new SqlCeCommand("SELECT USER_NAME FROM USERS_INFORMATION",Connection);
                Adapter = new SqlCeDataAdapter(Command);
                Table = new DataTable();
                Adapter.Fill(Table);
                UserNameComboBox.Items.Clear();

                foreach (DataRow Rows in Table.Rows)
                {
                    foreach (DataColumn Column in Table.Columns)
                    {
                        UserNameComboBox.Items.Add(Rows[Column]);
                    }
                }
                Connection.Close();
                // Drops the first name the query returned from the list. With no users at all,
                // RemoveAt throws and the catch shows the message.
                UserNameComboBox.Items.RemoveAt(0);
            }
            catch (Exception error)
            {
                MainWindow.Msg(error.Message);
            }
            finally
            {
            // Closes the connection only when an exception left it open.
            if (Connection.State == ConnectionState.Open) { Connection.Close(); }
            }
        }

        /// <summary>
        /// Creates an account only when user name, password and account type are all filled;
        /// otherwise the click does nothing.
        /// </summary>
        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            // Lengths are tested before trimming, so a value of only spaces passes the check and
            // is then stored trimmed to empty.
            if (UserNameTextBox.Text.Length > 0 && PassWordTextBox.Password.Length > 0 && AccountTypeComboBox.Text.Length > 0)
            {
                try
                {
                    Connection = new SqlCeConnection(ConnectionString);
                    Connection.Open();
                    Command = new SqlCeCommand("INSERT INTO USERS_INFORMATION VALUES(@UserName,@PassWord,@AccountType,@CreatedBy,@CreatedOn)", Connection);
                    Command.Parameters.AddWithValue("@UserName", UserNameTextBox.Text.Trim());
                    // Only a salted hash of the password is stored.
                    Command.Parameters.AddWithValue("@PassWord", LogInPage.HashPassword(PassWordTextBox.Password.Trim(), null));
                    Command.Parameters.AddWithValue("@AccountType", AccountTypeComboBox.Text.Trim());
                    // Records who created the account, or an empty string when LogInPage has no
                    // user name set.
                    Command.Parameters.AddWithValue("@CreatedBy", LogInPage.UserName ?? "");
                    // Stored as text in the current culture's date and time format.
                    Command.Parameters.AddWithValue("@CreatedOn", DateTime.Now.ToString());
                    Command.ExecuteNonQuery();
                    Connection.Close();
                    UserNameTextBox.Clear();
                    PassWordTextBox.Clear();
                    AccountTypeComboBox.Text = "";
                    // Refreshes the deletion list so the new name appears at once.
                    LoadUserNames();
                    DatabaseHistory.AddDatabaseHistory("Created Account");
                }
                catch (Exception error)
                {
                    // A unique-key violation is recognised by its message text and shown as a
                    // plain duplicate-name notice. The fields are cleared in either case.
                    MainWindow.Msg(error.Message.Contains("A duplicate value") ? "USER NAME ALREADY EXISTS" : error.Message);
                    UserNameTextBox.Clear();
                    PassWordTextBox.Clear();
                    AccountTypeComboBox.Text = "";
                    return;
                }
                finally
                {
                    if (Connection.State == ConnectionState.Open)
                    {
                        Connection.Close();
                    }
                }
            }
        }

        private void DeleteAccountClearButton_Click(object sender, RoutedEventArgs e)
        {
            ClearAllUserAccountFields();
        }

        /// <summary>
        /// Deletes the account whose name is in the combo box, whether typed or picked; an empty
        /// box does nothing.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (UserNameComboBox.Text.Length > 0)
            {
                try
                {
                    Connection = new SqlCeConnection(ConnectionString);
                    Connection.Open();
                    Command = new SqlCeCommand("DELETE FROM USERS_INFORMATION WHERE USER_NAME=@UserName", Connection);
                    Command.Parameters.AddWithValue("@UserName", UserNameComboBox.Text.Trim());
                    Command.ExecuteNonQuery();
                    Connection.Close();
                    // Names are reloaded before the form is cleared, so the deleted name no longer
                    // appears in the list.
                    LoadUserNames();
                    ClearAllUserAccountFields();
                    DatabaseHistory.AddDatabaseHistory("Deleted Account");
                }
                catch (Exception error)
                {
                    MainWindow.Msg(error.Message);
                }
                finally
                {
                    if (Connection.State == ConnectionState.Open)
                    {
                        Connection.Close();
                    }
                }
            }
            else { }
        }

        private void CreateAccountClearButton_Click(object sender, RoutedEventArgs e)
        {
            ClearAllUserAccountFields();
        }

        ////////////////////////////////////////////////////////             STUDENTS //////////////////////////////
        private void DisplaySummary()
        {
            // Runs six COUNT queries on one connection and writes the results into the student and
            // teacher summary blocks. Both Save handlers call it from finally and both Delete
            // handlers call it after deleting, so the counts follow every change.
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                //count males students
                Command = new SqlCeCommand("SELECT COUNT(*) FROM STUDENTS WHERE GENDER='MALE' ", Connection);
                // COUNT returns a single number, which is read through its text. The gender
                // filters match the stored text exactly.
                int IntMaleStudents = int.Parse(Command.ExecuteScalar().ToString());
                //Count females students
                Command = new SqlCeCommand("SELECT COUNT(*) FROM STUDENTS WHERE GENDER='FEMALE' ", Connection);
                int IntFemaleStudents = int.Parse(Command.ExecuteScalar().ToString());
                /////////////////////////////////////////////////////////////////////////////////////
                ///count males teachers
                Command = new SqlCeCommand("SELECT COUNT(*) FROM TEACHERS WHERE GENDER='MALE' ", Connection);
                int IntMaleTeachers = int.Parse(Command.ExecuteScalar().ToString());
                //Count females teachers
                Command = new SqlCeCommand("SELECT COUNT(*) FROM TEACHERS WHERE GENDER='FEMALE' ", Connection);
                int IntFemaleTeachers = int.Parse(Command.ExecuteScalar().ToString());
                //Totals count every record, also those saved with no gender
                Command = new SqlCeCommand("SELECT COUNT(*) FROM STUDENTS", Connection);
                int IntStudents = int.Parse(Command.ExecuteScalar().ToString());
                Command = new SqlCeCommand("SELECT COUNT(*) FROM TEACHERS", Connection);
                int IntTeachers = int.Parse(Command.ExecuteScalar().ToString());

                //Teachers
                MaleTeachersTextBlock.Text = "Male:" + IntMaleTeachers;
                FemaleTeachersTextBlock.Text = "Female:" + IntFemaleTeachers;
                TotalTeachersTextBlock.Text = "Total:" + IntTeachers;
                ///////////////////////////////////////////////////////////////////////
                //Students
                MaleStudentsTextBlock.Text = "Male:" + IntMaleStudents;
                FemaleStudentsTextBlock.Text = "Female:" + IntFemaleStudents;
                // With 3 MALE rows, 2 FEMALE rows and 1 row of any other gender, the block reads
                // Male:3, Female:2, Total:6. The parts therefore need not add up to the total.
                TotalStudentsTextBlock.Text = "Total:" + IntStudents;
                Connection.Close();
            }
            catch (Exception error)
            {
                MainWindow.Msg(error.Message);
            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                    Connection.Close();
            }
        }
        ////////////////////////////////FUNCTIONS FOR STUDENTS CONTROLS///////////
         void ClearAllStudentFields()
        {
            // Empties the student form and its photo preview. The edit flags and the selection are
            // left to the callers.
            StudentIdTextBox.Clear();
            StudentNameTextBox.Clear();
            StudentGenderComboBox.Text = "";
            StudentEmailTextBox.Clear();
            StudentPhoneTextBox.Clear();
            StudentImage.Source = null;
        }

        /// <summary>
        /// Shows every student. The rows are filled into a DataSet table named STUDENTS and the set
        /// becomes the list's DataContext. The student search fills the same table name, so both
        /// feed the list the same way.
        /// </summary>
        void LoadStudents()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                Command = new SqlCeCommand("SELECT * FROM STUDENTS ", Connection);
                DataSet DSS = new DataSet();

                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(DSS, "STUDENTS");
                StudentsListView.DataContext = DSS;
                Connection.Close();
            }
            catch (Exception error)
            {

                MainWindow.Msg(error.Message);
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
        /// Validates the form, then either inserts a new student or updates the one Edit loaded,
        /// keeping the photo file named after the Id. On success it clears the form, reloads the
        /// list, logs the change and leaves edit mode. The finally block always refreshes the
        /// summary, even after an early return.
        /// </summary>
        private void StudentsSaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The preview is cleared first, so it is empty after the click whatever the
                // outcome.
                StudentImage.Source = null;
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                string StudentID;
                // Only an Id and a name are required. The test is against the untrimmed text, so
                // spaces alone pass and become an empty Id after Trim.
                if (StudentIdTextBox.Text == "")
                {
                    MainWindow.Msg("STUDENT ID CAN NOT BE EMPTY");
                    return;
                }
                else
                {
                    StudentID = StudentIdTextBox.Text.Trim();
                }

                string StudentName;
                if (StudentNameTextBox.Text == "")
                {
                    MainWindow.Msg("STUDENT'S NAME CAN NOT BE EMPTY");
                    return;
                }
                else
                {
                    StudentName = StudentNameTextBox.Text.Trim();
                }

                // Every empty optional field is stored as the same fixed filler string, so the
                // column is never empty. Edit loads that text back into the box, and since it is
                // not empty, a later save keeps it.
                string StudentGender;
                if (StudentGenderComboBox.Text == "")
                {
                    StudentGender = "----#####------";
                }
                else
                {
                    StudentGender = StudentGenderComboBox.Text.Trim();
                }

                string StudentEmail;
                if (StudentEmailTextBox.Text == "")
                {
                    StudentEmail = "----#####------";
                }
                else
                {
                    StudentEmail = StudentEmailTextBox.Text.Trim();
                }

                string StudentPhone;
                if (StudentPhoneTextBox.Text == "")
                {
                    StudentPhone = "----#####------";
                }
                else
                {
                    StudentPhone = StudentPhoneTextBox.Text.Trim();
                }
                //////start of add or save
                if (EditStudent == false)
                {
                    try
                    {
                        // When no row has this Id, ExecuteScalar gives null, ToString throws and
                        // the empty catch lets the insert go ahead. A matching Id returns before
                        // any file is copied.
                        Command = new SqlCeCommand("SELECT Id FROM STUDENTS WHERE Id=@Id", Connection);
                        Command.Parameters.AddWithValue("@Id", StudentID);
                        if (StudentID == Command.ExecuteScalar().ToString())
                        {
                            MainWindow.Msg("THIS STUDENT ID ALREADY EXISTS");
                            return;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Sets PhotoFileNameToDataBase to STD plus the Id plus .jpg, and copies the
                    // picked file there only if one was picked. A student saved without a photo
                    // still gets that name in PhotoName. A failed copy throws out of
                    // CopyPhotoToDataBase, so the insert never runs.
                    CopyPhotoToDataBase("STD" + StudentID.ToString());
                    Command = new SqlCeCommand("INSERT INTO STUDENTS VALUES(@Id,@Name,@Gender,@Email,@Phone,@PhotoName)"
                            , Connection);
                    Command.Parameters.AddWithValue("@Id", StudentID);
                    Command.Parameters.AddWithValue("@Name", StudentName);
                    Command.Parameters.AddWithValue("@Gender", StudentGender);
                    Command.Parameters.AddWithValue("@Email", StudentEmail);
                    Command.Parameters.AddWithValue("@Phone", StudentPhone);
                    Command.Parameters.AddWithValue("@PhotoName", PhotoFileNameToDataBase);
                    // If the insert reports a duplicate value, the outer catch shows the same
                    // duplicate notice.
                    Command.ExecuteNonQuery();
                }
                if (EditStudent == true)
                {
                    // An Id that another student has is refused before any photo file is touched
                    Command = new SqlCeCommand("SELECT COUNT(*) FROM STUDENTS WHERE Id=@Id AND Id<>@SelectedId", Connection);
                    Command.Parameters.AddWithValue("@Id", StudentID);
                    Command.Parameters.AddWithValue("@SelectedId", EditedStudent);
                    // Editing Id 12 and typing 15 counts rows with Id 15 other than 12. Keeping 12
                    // counts nothing, because Id<>@SelectedId excludes the record itself.
                    if (int.Parse(Command.ExecuteScalar().ToString()) > 0)
                    {
                        MainWindow.Msg("THIS STUDENT ID ALREADY EXISTS");
                        return;
                    }
                    // A newly picked photo is written under the new Id before the old file is
                    // dealt with. So when the Id is unchanged, the new photo simply overwrites the
                    // old file of the same name.
                    CopyPhotoToDataBase("STD" + StudentID.ToString());
                    // Photo files follow an Id change. For 12 changed to 15 with no new photo,
                    // STD12.jpg is copied to STD15.jpg when it exists and is then removed. With a
                    // new photo, STD15.jpg already holds it and STD12.jpg is just removed. With
                    // the Id unchanged, nothing is deleted.
                    if (EditedStudent != StudentID)
                    {
                        if (NewPhotoWasSpecified == false)
                        {
                            // A student saved without a photo has no file to move
                            if (File.Exists("DATA\\DATABASE\\PHOTOS\\STD" + EditedStudent.ToString() + ".jpg"))
                            {
                                File.Copy("DATA\\DATABASE\\PHOTOS\\STD" + EditedStudent.ToString() + ".jpg", "DATA\\DATABASE\\PHOTOS\\STD" + StudentID.ToString() + ".jpg", true);
                            }
                            // File.Delete does not throw for a missing file, so this also runs for
                            // a student who had no photo.
                            File.Delete("DATA\\DATABASE\\PHOTOS\\STD" + EditedStudent.ToString() + ".jpg");
                        }
                        else
                        {
                            File.Delete("DATA\\DATABASE\\PHOTOS\\STD" + EditedStudent.ToString() + ".jpg");
                        }
                    }
                    // Updates by the Id Edit loaded, so the row is found even while its Id is
                    // being changed. PhotoName is rewritten to the name for the new Id.
                    Command = new SqlCeCommand("UPDATE STUDENTS SET Id=@Id,Name=@Name,Gender=@Gender,Email=@Email,Phone=@Phone,PhotoName=@PhotoName" +
                            " WHERE ID=@SelectedId", Connection);
                    Command.Parameters.AddWithValue("@Id", StudentID);
                    Command.Parameters.AddWithValue("@Name", StudentName);
                    Command.Parameters.AddWithValue("@Gender", StudentGender);
                    Command.Parameters.AddWithValue("@Email", StudentEmail);
                    Command.Parameters.AddWithValue("@Phone", StudentPhone);
                    Command.Parameters.AddWithValue("@PhotoName", PhotoFileNameToDataBase);
                    Command.Parameters.AddWithValue("@SelectedId", EditedStudent);
                    Command.ExecuteNonQuery();
                }
                // Closed before LoadStudents, which replaces the shared Connection with a new one.
                Connection.Close();
                ClearAllStudentFields();
                LoadStudents();

                // The history entry depends on the mode the save ran in, which is why the flags
                // are reset only afterwards.
                if (EditStudent == false)
                {
                    DatabaseHistory.AddDatabaseHistory("Added new student record");
                }
                if (EditStudent == true)
                {
                    DatabaseHistory.AddDatabaseHistory("Edited existing student record");

                }
                // Leaving edit mode here means the next Save inserts again, until Edit is clicked.
                EditStudent = false;
                SelectedStudent = null;
                NewPhotoWasSpecified = false;
            }
            catch (Exception error)
            {
                // On failure, a new-record save also drops the selection. An edit keeps edit mode
                // on, so the user can correct the form and save again.
                if (EditStudent == false)
                {
                    EditStudent = false;
                    SelectedStudent = null;
                }
                else
                {
                    EditStudent = true;
                }

                // The unique-key error is recognised by its message text, as it is for accounts.
                if (error.Message.Contains("A duplicate value"))
                {
                    MainWindow.Msg("THIS STUDENT ID ALREADY EXISTS");
                    return;
                }

                MainWindow.Msg(error.Message);
            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
                // Runs on every path, including the early returns for missing fields, so the
                // counts are refreshed after any click.
                DisplaySummary();
            }
        }

        /// <summary>
        /// Loads the selected student into the form with one scalar query per column and switches
        /// Save into update mode. If the row no longer exists, ExecuteScalar gives null, the
        /// ToString call throws, and the catch clears edit mode and the selection.
        /// </summary>
        private void StudentsEditButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                //////////////
                if (SelectedStudent == null)
                {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN CLICK EDIT");
                    return;
                }
                // id
                Command = new SqlCeCommand("SELECT Id FROM STUDENTS WHERE Id=@Id", Connection);
                Command.Parameters.AddWithValue("@Id", SelectedStudent);
                StudentIdTextBox.Text = Command.ExecuteScalar().ToString();
                //name
                Command = new SqlCeCommand("SELECT Name FROM STUDENTS WHERE Id=@Id", Connection);
                Command.Parameters.AddWithValue("@Id", SelectedStudent);
                StudentNameTextBox.Text = Command.ExecuteScalar().ToString();
                //gender
                Command = new SqlCeCommand("SELECT Gender FROM STUDENTS WHERE Id=@Id", Connection);
                Command.Parameters.AddWithValue("@Id", SelectedStudent);
                StudentGenderComboBox.Text = Command.ExecuteScalar().ToString();
                //email
                Command = new SqlCeCommand("SELECT Email FROM STUDENTS WHERE Id=@Id", Connection);
                Command.Parameters.AddWithValue("@Id", SelectedStudent);
                StudentEmailTextBox.Text = Command.ExecuteScalar().ToString();
                //phone
                Command = new SqlCeCommand("SELECT Phone FROM STUDENTS WHERE Id=@Id", Connection);
                Command.Parameters.AddWithValue("@Id", SelectedStudent);
                StudentPhoneTextBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT PhotoName FROM STUDENTS WHERE Id=@Id", Connection);
                Command.Parameters.AddWithValue("@Id", SelectedStudent);
                PhotoFileNameFromDataBase = Command.ExecuteScalar().ToString();
                // A missing or unreadable photo yields null, which leaves the preview empty
                // without failing the edit.
                StudentImage.Source = LoadPhotoFromDataBase(PhotoFileNameFromDataBase);
                Connection.Close();
                EditStudent = true;
                // Kept separate from SelectedStudent, which changes as soon as another row is
                // clicked.
                EditedStudent = SelectedStudent;
            }
            catch (Exception error)
            {
                EditStudent = false;
                SelectedStudent = null;
                MainWindow.Msg(error.Message);
            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
                // Any photo picked before Edit is discarded. To be saved, a new photo must be
                // chosen after clicking Edit.
                NewPhotoWasSpecified = false;
            }
        }

        /// <summary>
        /// Deletes the selected student after confirmation. It removes the photo file first, then
        /// the row, then refreshes the form, the list and the summary.
        /// </summary>
        private void StudentsDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SelectedStudent == null)
                {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN CLICK DELETE");
                    return;
                }

                DratevanAlert Alert = new DratevanAlert();
                Alert.MessageTextBlock.Text = "Are you sure you want to delete this record ?";
                if (Alert.ShowDialog() == true)
                {
                    // Only a confirmed delete ends an edit in progress
                    EditStudent = false;
                    EditTeacher = false;
                    Connection = new SqlCeConnection(ConnectionString);
                    Connection.Open();

                    try
                    {
                        // The photo is found through the stored PhotoName. Any failure here, such
                        // as a missing row, is ignored so that the row delete still runs.
                        Command = new SqlCeCommand("SELECT PhotoName FROM STUDENTS WHERE Id=@Id", Connection);
                        Command.Parameters.AddWithValue("@Id", SelectedStudent);
                        File.Delete("DATA\\DATABASE\\PHOTOS\\" + Command.ExecuteScalar().ToString());
                    }
                    catch (Exception)
                    {
                    }

                    Command = new SqlCeCommand("DELETE FROM STUDENTS WHERE Id=@Id", Connection);
                    Command.Parameters.AddWithValue("@Id", SelectedStudent);
                    Command.ExecuteNonQuery();
                    ClearAllStudentFields();
                    DatabaseHistory.AddDatabaseHistory("Deleted student entry");
                    Connection.Close();
                    LoadStudents();
                    DisplaySummary();
                    // Both selections are cleared, matching the reset of both edit flags above.
                    SelectedStudent = null;
                    SelectedTeacher = null;
                }
                else
                {
                    return;
                }
            }
            catch (Exception error)
            {
                MainWindow.Msg(error.Message);
            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
        }

        private void StudentsViewReportButton_Click(object sender, RoutedEventArgs e)
        {
            ReportPage RP = new ReportPage();
            RP.ShowStudentsReport();
        }

        /// <summary>
        /// Filters the student list by the column chosen in the first combo box and the value in
        /// the second. If either box is empty, it shows all students instead.
        /// </summary>
        private void StudentsSearchButton_Click(object sender, RoutedEventArgs e)
        {
            if (StudentsSearchComboBox.Text != "" && StudentsValueComboBox.Text != "")
            {
                try
                {
                    Connection = new SqlCeConnection(ConnectionString);
                    Connection.Open();
                    // Date columns arrive as d/M/yyyy, the format StudentsLoadValues uses, and are
                    // reordered to month/day/year for the query. For 7/3/2021, position1 is 1 and
                    // position2 is 3, so day is 7 and year is 2021. Temp is 7/3, so month is 3,
                    // giving 3/7/2021.
                    if (StudentsSearchComboBox.Text.ToLower().Contains("date"))
                    {
                        // A value without two slashes makes one of the Remove calls throw, and the
                        // catch then reloads the full list.
                        int position1 = StudentsValueComboBox.Text.IndexOf("/");
                        int position2 = StudentsValueComboBox.Text.IndexOf("/", position1 + 1);
                        string day = StudentsValueComboBox.Text.Remove(position1);
                        string year = StudentsValueComboBox.Text.Remove(0, position2 + 1);
                        string temp = StudentsValueComboBox.Text.Remove(position2);
                        int position4 = temp.IndexOf("/");
                        string month = temp.Remove(0, position4 + 1);
                        string date = month + "/" + day + "/" + year;
                        // The column name comes from combo box text, so it passes through
                        // ColumnForQuery, which brackets it; the value itself goes in as a
                        // parameter.
                        Command = new SqlCeCommand("SELECT * FROM STUDENTS WHERE " + ColumnForQuery(StudentsSearchComboBox.Text) + "=@Value ", Connection);
                        Command.Parameters.AddWithValue("@Value", date);
                    }
                    else
                    {
                        if (ShowExactResult == true)
                        {
                            Command = new SqlCeCommand("SELECT * FROM STUDENTS WHERE " + ColumnForQuery(StudentsSearchComboBox.Text) +
                                                    " =  @Value", Connection);
                            Command.Parameters.AddWithValue("@Value", StudentsValueComboBox.Text);
                        }
                        else if (ShowRelatedResult == true)
                        {
                            Command = new SqlCeCommand("SELECT * FROM STUDENTS WHERE " + ColumnForQuery(StudentsSearchComboBox.Text) +
                                                    " LIKE  @Value", Connection);
                            // The value is wrapped in % on both sides, so ja matches any row whose
                            // column contains ja anywhere, such as Maja.
                            Command.Parameters.AddWithValue("@Value", "%" + StudentsValueComboBox.Text + "%");
                        }
                        else
                        {
                            // With no mode chosen, the search behaves like an exact match.
                            Command = new SqlCeCommand("SELECT * FROM STUDENTS WHERE " + ColumnForQuery(StudentsSearchComboBox.Text) +
                                                    " =@Value", Connection);
                            Command.Parameters.AddWithValue("@Value", StudentsValueComboBox.Text);
                        }
                    }
                    Adapter = new SqlCeDataAdapter(Command);
                    DataSet DSS = new DataSet();
                    Adapter.Fill(DSS, "STUDENTS");
                    // Replacing the DataContext swaps the whole list for the results, using the
                    // same table name as LoadStudents.
                    StudentsListView.DataContext = DSS;
                    Connection.Close();
                }
                catch (Exception error)
                {
                    // Any failure, such as an unknown column, shows the message and restores the
                    // full list.
                    Connection.Close();
                    MainWindow.Msg(error.Message);
                    LoadStudents();
                }
                finally
                {
                    if (Connection.State == ConnectionState.Open)
                        Connection.Close();
                }
            }
            else
            {
                LoadStudents();
            }
        }

        private void StudentsSearchComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // Once a column is picked, the value box is refilled with that column's distinct
            // values.
            StudentsLoadValues(StudentsSearchComboBox.Text);
        }

        private void LoadStudentPhotoButton_Click(object sender, RoutedEventArgs e)
        {
            // Only previews the picked photo; the file is copied when the student is saved.
            StudentImage.Source = LoadPhotoFromFolder();
        }

        /// <summary>
        /// Fills the value combo box with the distinct values of the named student column. Values
        /// of a column whose name contains date are parsed and shown as d/M/yyyy, the format the
        /// search expects. All other values are shown as text.
        /// </summary>
        void StudentsLoadValues(string ColumnName)
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                Command = new SqlCeCommand("SELECT DISTINCT(" + ColumnForQuery(ColumnName) + ") FROM STUDENTS", Connection);
                Table = new DataTable();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(Table);
                StudentsValueComboBox.Items.Clear();
                if (ColumnName.ToLower().Contains("date"))
                {
                    // A value that does not parse as a date throws, and the empty catch ends the
                    // fill. The box then keeps only the items added before it.
                    foreach (DataRow Rows in Table.Rows)
                        foreach (DataColumn Column in Table.Columns)
                            StudentsValueComboBox.Items.Add(DateTime.Parse(Rows[Column].ToString()).ToString("d/M/yyyy"));
                }
                else
                {
                    foreach (DataRow Rows in Table.Rows)
                        foreach (DataColumn Column in Table.Columns)
                            StudentsValueComboBox.Items.Add(Rows[Column].ToString());
                }
                Connection.Close();
            }
            catch (Exception)
            {

            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                    Connection.Close();
                // These two entries are removed in finally, so they are dropped even when the fill
                // stopped early.
                StudentsValueComboBox.Items.Remove("N/D");

                StudentsValueComboBox.Items.Remove("1/1/1900");
            }
        }

        private void StudentsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                DataRowView DRV = (DataRowView)StudentsListView.SelectedValue;
                // The first column of the selected row is taken as the student Id, so Edit and
                // Delete rely on Id being the first column the STUDENTS query returns.
                SelectedStudent = DRV.Row[0].ToString();
            }
            catch (Exception)
            {
                // Nothing is selected, so Edit and Delete have no record to act on
                SelectedStudent = null;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Opens an InfoPage for the double-clicked student, then clears the selection.
        /// </summary>
        private void StudentsListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string SpecifiedID = null;
                try
                {
                    DataRowView DRV = (DataRowView)StudentsListView.SelectedValue;
                    SpecifiedID = DRV.Row[0].ToString();
                }
                catch (Exception)
                {
                    // Double-clicking with no row selected does nothing.
                    return;
                }
                InfoPage Info = new InfoPage();
                Info.ShowInfoReport(SpecifiedID, "STUDENTS");
            }
            catch (Exception)
            {
            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
                // Clearing the selection raises SelectionChanged with no row, which sets
                // SelectedStudent to null. Edit or Delete then need a fresh click on a row.
                StudentsListView.SelectedItem = null;
            }
        }

        /////////////////functions for TEACHERS/////////////////
        void ClearAllTeacherFields()
        {
            // Empties the teacher form and its preview.
            TeacherIdTextBox.Clear();
            TeacherNameTextBox.Clear();
            TeacherGenderComboBox.Text = "";
            TeacherEmailTextBox.Clear();
            TeacherPhoneTextBox.Clear();
            TeacherImage.Source = null;
        }

        /// <summary>
        /// Shows every teacher through a DataSet table named TEACHERS, the same name the teacher
        /// search fills.
        /// </summary>
        void LoadTeachers()
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                Command = new SqlCeCommand("SELECT * FROM TEACHERS ", Connection);
                DataSet DSS = new DataSet();

                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(DSS, "TEACHERS");
                TeachersListView.DataContext = DSS;
                Connection.Close();
            }
            catch (Exception error)
            {

                MainWindow.Msg(error.Message);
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
        /// Follows the same flow as the student save, but with the TEA prefix for photo files and
        /// TEACHERS as the table. It inserts when EditTeacher is false, and otherwise updates the
        /// row TeachersEditButton_Click loaded.
        /// </summary>
        private void TeachersSaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TeacherImage.Source = null;
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                string TeacherID;
                // The Id and name are required. An empty box stops the save, and the finally block
                // still refreshes the summary.
                if (TeacherIdTextBox.Text == "")
                {
                    MainWindow.Msg("TEACHER ID CAN NOT BE EMPTY");
                    return;
                }
                else
                {
                    TeacherID = TeacherIdTextBox.Text.Trim();
                }

                string TeacherName;
                if (TeacherNameTextBox.Text == "")
                {
                    MainWindow.Msg("TEACHER'S NAME CAN NOT BE EMPTY");
                    return;
                }
                else
                {
                    TeacherName = TeacherNameTextBox.Text.Trim();
                }

                string TeacherGender;
                if (TeacherGenderComboBox.Text == "")
                {
                    // Empty optional fields get the same filler string as they do for students.
                    TeacherGender = "----#####------";
                }
                else
                {
                    TeacherGender = TeacherGenderComboBox.Text.Trim();
                }

                string TeacherEmail;
                if (TeacherEmailTextBox.Text == "")
                {
                    TeacherEmail = "----#####------";
                }
                else
                {
                    TeacherEmail = TeacherEmailTextBox.Text.Trim();
                }

                string TeacherPhone;
                if (TeacherPhoneTextBox.Text == "")
                {
                    TeacherPhone = "----#####------";
                }
                else
                {
                    TeacherPhone = TeacherPhoneTextBox.Text.Trim();
                }
                //////start of add or save
                if (EditTeacher == false)
                {
                    try
                    {
                        Command = new SqlCeCommand("SELECT Id FROM TEACHERS WHERE Id=@Id", Connection);
                        Command.Parameters.AddWithValue("@Id", TeacherID);
                        // When no row has this Id, ExecuteScalar gives null and ToString throws,
                        // so the empty catch lets the insert proceed.
                        if (TeacherID == Command.ExecuteScalar().ToString())
                        {
                            MainWindow.Msg("THIS TEACHER ID ALREADY EXISTS");
                            return;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Names the photo TEA plus the Id plus .jpg. It copies the picked file only if
                    // NewPhotoWasSpecified is set, and that flag is set by picking a photo in
                    // either form.
                    CopyPhotoToDataBase("TEA" + TeacherID.ToString());
                    Command = new SqlCeCommand("INSERT INTO TEACHERS VALUES(@Id,@Name,@Gender,@Email,@Phone,@PhotoName)"
                            , Connection);
                    Command.Parameters.AddWithValue("@Id", TeacherID);
                    Command.Parameters.AddWithValue("@Name", TeacherName);
                    Command.Parameters.AddWithValue("@Gender", TeacherGender);
                    Command.Parameters.AddWithValue("@Email", TeacherEmail);
                    Command.Parameters.AddWithValue("@Phone", TeacherPhone);
                    Command.Parameters.AddWithValue("@PhotoName", PhotoFileNameToDataBase);
                    Command.ExecuteNonQuery();
                }
                if (EditTeacher == true)
                {
                    // An Id that another teacher has is refused before any photo file is touched
                    Command = new SqlCeCommand("SELECT COUNT(*) FROM TEACHERS WHERE Id=@Id AND Id<>@SelectedId", Connection);
                    Command.Parameters.AddWithValue("@Id", TeacherID);
                    Command.Parameters.AddWithValue("@SelectedId", EditedTeacher);
                    // For example, with EditedTeacher 4 and the box holding 9, any other row with
                    // Id 9 stops the save here.
                    if (int.Parse(Command.ExecuteScalar().ToString()) > 0)
                    {
                        MainWindow.Msg("THIS TEACHER ID ALREADY EXISTS");
                        return;
                    }
                    CopyPhotoToDataBase("TEA" + TeacherID.ToString());

                    // When the Id changed, the old TEA file is moved to the new name, or simply
                    // removed if a new photo was just written. When the Id did not change, any
                    // copied photo has already overwritten the old file in place.
                    if (EditedTeacher != TeacherID)
                    {
                        if (NewPhotoWasSpecified == false)
                        {
                            // A teacher saved without a photo has no file to move
                            if (File.Exists("DATA\\DATABASE\\PHOTOS\\TEA" + EditedTeacher.ToString() + ".jpg"))
                            {
                                File.Copy("DATA\\DATABASE\\PHOTOS\\TEA" + EditedTeacher.ToString() + ".jpg", "DATA\\DATABASE\\PHOTOS\\TEA" + TeacherID.ToString() + ".jpg", true);
                            }
                            File.Delete("DATA\\DATABASE\\PHOTOS\\TEA" + EditedTeacher.ToString() + ".jpg");
                        }
                        else
                        {
                            File.Delete("DATA\\DATABASE\\PHOTOS\\TEA" + EditedTeacher.ToString() + ".jpg");
                        }
                    }
                    // The WHERE clause uses the Id loaded by Edit, so changing the Id box renames
                    // the record rather than adding one.
                    Command = new SqlCeCommand("UPDATE TEACHERS SET Id=@Id,Name=@Name,Gender=@Gender,Email=@Email,Phone=@Phone,PhotoName=@PhotoName"
                            + " WHERE ID=@SelectedId", Connection);
                    Command.Parameters.AddWithValue("@Id", TeacherID);
                    Command.Parameters.AddWithValue("@Name", TeacherName);
                    Command.Parameters.AddWithValue("@Gender", TeacherGender);
                    Command.Parameters.AddWithValue("@Email", TeacherEmail);
                    Command.Parameters.AddWithValue("@Phone", TeacherPhone);
                    Command.Parameters.AddWithValue("@PhotoName", PhotoFileNameToDataBase);
                    Command.Parameters.AddWithValue("@SelectedId", EditedTeacher);
                    Command.ExecuteNonQuery();
                }
                // Closed before LoadTeachers reuses the shared Connection field.
                Connection.Close();
                ClearAllTeacherFields();
                LoadTeachers();

                if (EditTeacher == false)
                {
                    DatabaseHistory.AddDatabaseHistory("Added new Teacher record");
                }
                if (EditTeacher == true)
                {
                    DatabaseHistory.AddDatabaseHistory("Edited existing Teacher record");
                }
                EditTeacher = false;
                SelectedTeacher = null;
                NewPhotoWasSpecified = false;
            }
            catch (Exception error)
            {
                // A failed insert drops the selection. A failed update keeps edit mode, so the
                // form can be corrected and saved again.
                if (EditTeacher == false)
                {
                    EditTeacher = false;
                    SelectedTeacher = null;
                }
                else
                {
                    EditTeacher = true;
                }

                if (error.Message.Contains("A duplicate value"))
                {
                    MainWindow.Msg("THIS TEACHER ID ALREADY EXISTS");
                    return;
                }
                MainWindow.Msg(error.Message);
            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
                // Refreshes the counts on every path, early returns included.
                DisplaySummary();
            }
        }

        /// <summary>
        /// Copies the selected teacher into the form column by column and turns on edit mode. Any
        /// failure, such as the row having gone, leaves edit mode off and the selection cleared.
        /// </summary>
        private void TeachersEditButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();

                // Checked after the connection is opened; returning here still closes it in
                // finally.
                if (SelectedTeacher == null)
                {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN CLICK EDIT");
                    return;
                }
                // id
                Command = new SqlCeCommand("SELECT Id FROM TEACHERS WHERE Id=@Id", Connection);
                Command.Parameters.AddWithValue("@Id", SelectedTeacher);
                TeacherIdTextBox.Text = Command.ExecuteScalar().ToString();
                //name
                Command = new SqlCeCommand("SELECT Name FROM TEACHERS WHERE Id=@Id", Connection);
                Command.Parameters.AddWithValue("@Id", SelectedTeacher);
                TeacherNameTextBox.Text = Command.ExecuteScalar().ToString();
                //gender
                Command = new SqlCeCommand("SELECT Gender FROM TEACHERS WHERE Id=@Id", Connection);
                Command.Parameters.AddWithValue("@Id", SelectedTeacher);
                TeacherGenderComboBox.Text = Command.ExecuteScalar().ToString();
                //email
                Command = new SqlCeCommand("SELECT Email FROM TEACHERS WHERE Id=@Id", Connection);
                Command.Parameters.AddWithValue("@Id", SelectedTeacher);
                TeacherEmailTextBox.Text = Command.ExecuteScalar().ToString();
                //phone
                Command = new SqlCeCommand("SELECT Phone FROM TEACHERS WHERE Id=@Id", Connection);
                Command.Parameters.AddWithValue("@Id", SelectedTeacher);
                TeacherPhoneTextBox.Text = Command.ExecuteScalar().ToString();

                Command = new SqlCeCommand("SELECT PhotoName FROM TEACHERS WHERE Id=@Id", Connection);
                Command.Parameters.AddWithValue("@Id", SelectedTeacher);
                PhotoFileNameFromDataBase = Command.ExecuteScalar().ToString();
                // The preview is loaded from a path under the application folder; a missing file
                // leaves it empty.
                TeacherImage.Source = LoadPhotoFromDataBase(PhotoFileNameFromDataBase);
                Connection.Close();
                EditTeacher = true;
                // Save updates this Id even if another row is selected in between.
                EditedTeacher = SelectedTeacher;
            }
            catch (Exception error)
            {
                EditTeacher = false;
                SelectedTeacher = null;
                MainWindow.Msg(error.Message);
            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
                // A photo picked before Edit is forgotten; it must be picked after Edit for Save
                // to copy it.
                NewPhotoWasSpecified = false;
            }
        }

        /// <summary>
        /// Deletes the selected teacher after confirmation, removing the stored photo file first
        /// and then the row.
        /// </summary>
        private void TeachersDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SelectedTeacher == null)
                {
                    MainWindow.Msg("SELECT RECORD FROM THE LIST THEN CLICK DELETE");
                    return;
                }

                DratevanAlert Alert = new DratevanAlert();
                Alert.MessageTextBlock.Text = "Are you sure you want to delete this record ?";
                if (Alert.ShowDialog() == true)
                {
                    // Only a confirmed delete ends an edit in progress
                    EditStudent = false;
                    EditTeacher = false;
                    Connection = new SqlCeConnection(ConnectionString);
                    Connection.Open();

                    try
                    {
                        Command = new SqlCeCommand("SELECT PhotoName FROM TEACHERS WHERE Id=@Id", Connection);
                        Command.Parameters.AddWithValue("@Id", SelectedTeacher);
                        // Errors reading PhotoName or deleting the file are ignored, so the row is
                        // still deleted.
                        File.Delete("DATA\\DATABASE\\PHOTOS\\" + Command.ExecuteScalar().ToString());
                    }
                    catch (Exception)
                    {
                    }

                    Command = new SqlCeCommand("DELETE FROM TEACHERS WHERE Id=@Id", Connection);
                    Command.Parameters.AddWithValue("@Id", SelectedTeacher);
                    Command.ExecuteNonQuery();
                    ClearAllTeacherFields();

                    DatabaseHistory.AddDatabaseHistory("Deleted teacher entry");

                    Connection.Close();
                    LoadTeachers();
                    DisplaySummary();
                    // Clears both selections, so neither panel can Edit or Delete until a row is
                    // picked again.
                    SelectedTeacher = null;
                    SelectedStudent = null;
                }
                else
                {
                    return;
                }
            }
            catch (Exception error)
            {
                MainWindow.Msg(error.Message);
            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
        }

        private void TeachersViewReportButton_Click(object sender, RoutedEventArgs e)
        {
            ReportPage RP = new ReportPage();
            RP.ShowTeachersReport();
        }

        private void LoadTeacherPhotoButton_Click(object sender, RoutedEventArgs e)
        {
            // Shows the chosen file only; it is written to the photo folder when Save runs.
            TeacherImage.Source = LoadPhotoFromFolder();

        }

        /// <summary>
        /// Filters teachers by the chosen column and value, or shows all of them when either combo
        /// box is empty.
        /// </summary>
        private void TeachersSearchButton_Click(object sender, RoutedEventArgs e)
        {
            if (TeachersSearchComboBox.Text != "" && TeachersValueComboBox.Text != "")
            {
                try
                {
                    Connection = new SqlCeConnection(ConnectionString);
                    Connection.Open();
                    // Uses the same d/M/yyyy to month/day/year reordering as the student search.
                    // For 25/12/2020 it finds day 25, year 2020 and month 12, so the query value
                    // is 12/25/2020.
                    if (TeachersSearchComboBox.Text.ToLower().Contains("date"))
                    {
                        int position1 = TeachersValueComboBox.Text.IndexOf("/");
                        int position2 = TeachersValueComboBox.Text.IndexOf("/", position1 + 1);
                        string day = TeachersValueComboBox.Text.Remove(position1);
                        string year = TeachersValueComboBox.Text.Remove(0, position2 + 1);
                        string temp = TeachersValueComboBox.Text.Remove(position2);
                        int position4 = temp.IndexOf("/");
                        string month = temp.Remove(0, position4 + 1);
                        string date = month + "/" + day + "/" + year;
                        // The column name is bracketed by ColumnForQuery; the value goes in as a
                        // parameter.
                        Command = new SqlCeCommand("SELECT * FROM TEACHERS WHERE " + ColumnForQuery(TeachersSearchComboBox.Text) + "=@Value ", Connection);
                        Command.Parameters.AddWithValue("@Value", date);
                    }
                    else
                    {
                        if (ShowExactResult == true)
                        {
                            Command = new SqlCeCommand("SELECT * FROM TEACHERS WHERE " + ColumnForQuery(TeachersSearchComboBox.Text) +
                                                    " =  @Value", Connection);
                            Command.Parameters.AddWithValue("@Value", TeachersValueComboBox.Text);
                        }
                        else if (ShowRelatedResult == true)
                        {
                            Command = new SqlCeCommand("SELECT * FROM TEACHERS WHERE " + ColumnForQuery(TeachersSearchComboBox.Text) +
                                                    " LIKE  @Value", Connection);
                            // The % on both sides lets the value match anywhere in the column.
                            Command.Parameters.AddWithValue("@Value", "%" + TeachersValueComboBox.Text + "%");
                        }
                        else
                        {
                            // With no mode chosen, the search falls back to an exact match.
                            Command = new SqlCeCommand("SELECT * FROM TEACHERS WHERE " + ColumnForQuery(TeachersSearchComboBox.Text) +
                                                    " =@Value", Connection);
                            Command.Parameters.AddWithValue("@Value", TeachersValueComboBox.Text);
                        }
                    }
                    Adapter = new SqlCeDataAdapter(Command);
                    DataSet DSS = new DataSet();
                    Adapter.Fill(DSS, "TEACHERS");
                    TeachersListView.DataContext = DSS;
                    Connection.Close();
                }
                catch (Exception error)
                {
                    // On any failure, the connection is closed, the message shown and the full
                    // list restored.
                    Connection.Close();
                    MainWindow.Msg(error.Message);
                    LoadTeachers();
                }
                finally
                {
                    if (Connection.State == ConnectionState.Open)
                        Connection.Close();
                }
            }
            else
            {
                LoadTeachers();
            }

        }

        private void TeachersSearchComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // Reloads the value choices whenever the column drop-down closes.
            TeachersLoadValues(TeachersSearchComboBox.Text);
        }

        /// <summary>
        /// Teacher version of StudentsLoadValues: it loads the distinct values of the named column
        /// and shows date columns as d/M/yyyy. Errors are swallowed, leaving the box filled as far
        /// as the loop got.
        /// </summary>
        void TeachersLoadValues(string ColumnName)
        {
            try
            {
                Connection = new SqlCeConnection(ConnectionString);
                Connection.Open();
                Command = new SqlCeCommand("SELECT DISTINCT(" + ColumnForQuery(ColumnName) + ") FROM TEACHERS", Connection);
                Table = new DataTable();
                Adapter = new SqlCeDataAdapter(Command);
                Adapter.Fill(Table);
                TeachersValueComboBox.Items.Clear();
                if (ColumnName.ToLower().Contains("date"))
                {
                    foreach (DataRow Rows in Table.Rows)
                        foreach (DataColumn Column in Table.Columns)
                            TeachersValueComboBox.Items.Add(DateTime.Parse(Rows[Column].ToString()).ToString("d/M/yyyy"));
                }
                else
                {
                    foreach (DataRow Rows in Table.Rows)
                        foreach (DataColumn Column in Table.Columns)
                            TeachersValueComboBox.Items.Add(Rows[Column].ToString());
                }
                Connection.Close();
            }
            catch (Exception)
            {

            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                    Connection.Close();
                // Removed even after a failed fill, since this runs in finally.
                TeachersValueComboBox.Items.Remove("N/D");
                TeachersValueComboBox.Items.Remove("1/1/1900");
            }
        }

        private void TeachersListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                DataRowView DRV = (DataRowView)TeachersListView.SelectedValue;
                // The first column of the row is taken as the teacher Id.
                SelectedTeacher = DRV.Row[0].ToString();
            }
            catch (Exception)
            {
                // Nothing is selected, so Edit and Delete have no record to act on
                SelectedTeacher = null;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Opens the InfoPage for the double-clicked teacher and clears the selection afterwards.
        /// </summary>
        private void TeachersListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string SpecifiedID = null;
                try
                {
                    DataRowView DRV = (DataRowView)TeachersListView.SelectedValue;
                    // ID                                          
                    SpecifiedID = DRV.Row[0].ToString();
                }
                catch (Exception)
                {
                    // With no row selected there is nothing to show.
                    return;
                }
                InfoPage Info = new InfoPage();
                Info.ShowInfoReport(SpecifiedID, "TEACHERS");
            }
            catch (Exception)
            {
            }
            finally
            {
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
                // Clearing the selection makes SelectionChanged set SelectedTeacher to null.
                TeachersListView.SelectedItem = null;
            }
        }

        ////////////////////////logout button///////////////////
        private void LogoutButton_Click(object sender, RoutedEventArgs e)
        {
            // Logs out by closing this window and showing a new login window; any form contents
            // that were not saved are dropped.
            LogInPage LP = new LogInPage();
            this.Close();
            LP.Show();
        }
        /// ////////////////////////////////////////////functions///////////////////////////////////////////////////////////
        void CopyPhotoToDataBase(string PhotoFileName)
        {
            // Sets PhotoFileNameToDataBase to the given name plus .jpg. Only when a photo was
            // picked does it copy the picked file over any file of that name in the photo folder.
            // The bytes are copied unchanged, whatever format the picked file has.
            try
            {
                PhotoFileNameToDataBase = PhotoFileName + ".jpg";
                if (NewPhotoWasSpecified)
                {
                    File.Copy(PhotoDialog.FileName, "DATA\\DATABASE\\PHOTOS\\" + PhotoFileNameToDataBase, true);
                }
            }
            catch (Exception)
            {
                // A photo that could not be copied stops the save, so no old photo is deleted
                throw;
            }
            finally
            { }
        }

        static string ColumnForQuery(string ColumnName)
        {
            // Wraps a column name in square brackets and doubles any closing bracket inside it, so
            // the whole text is read as one identifier. Gender becomes [Gender], and a]b becomes
            // [a]]b]. A name that matches no column then fails in the query instead of changing
            // it.
            return "[" + ColumnName.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Builds a preview of a stored photo from an absolute path under the application folder.
        /// Any failure, from a missing file to an empty name, returns null.
        /// </summary>
        BitmapImage LoadPhotoFromDataBase(string PhotoFileName)
        {
            try
            {
                BitmapImage NewStudentsPhoto = new BitmapImage();
                NewStudentsPhoto.BeginInit();
                // IgnoreImageCache makes a file rewritten under the same name load fresh. OnLoad
                // reads the whole file during EndInit and then releases it, so Save can later
                // overwrite or delete it.
                NewStudentsPhoto.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                NewStudentsPhoto.CacheOption = BitmapCacheOption.OnLoad;
                NewStudentsPhoto.UriSource = new Uri(GetApplicationFolder() + "\\DATA\\DATABASE\\PHOTOS\\" + PhotoFileName);
                // Decoding at 200 pixels wide keeps memory small, and the height follows the
                // image's aspect ratio.
                NewStudentsPhoto.DecodePixelWidth = 200;
                NewStudentsPhoto.EndInit();
                return NewStudentsPhoto;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Shows a file dialog and returns a preview of the chosen image, setting
        /// NewPhotoWasSpecified so the next Save copies it. PhotoDialog is kept in a field because
        /// CopyPhotoToDataBase reads its FileName later.
        /// </summary>
        BitmapImage LoadPhotoFromFolder()
        {
            try
            {
                PhotoDialog = new OpenFileDialog();
                PhotoDialog.RestoreDirectory = true;
                PhotoDialog.Title = "Please loacate  photo";
                PhotoDialog.Filter = "Image File (*.jpg;*.bmp;*.gif;*.png)|*.jpg;*.bmp;*.gif;*.png";
                DialogResult UserSelection = PhotoDialog.ShowDialog();
                if (UserSelection == System.Windows.Forms.DialogResult.OK)
                {
                    BitmapImage NewStudentsPhoto = new BitmapImage();
                    NewStudentsPhoto.BeginInit();
                    NewStudentsPhoto.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    NewStudentsPhoto.CacheOption = BitmapCacheOption.OnLoad;
                    NewStudentsPhoto.UriSource = new Uri(PhotoDialog.FileName);
                    NewStudentsPhoto.DecodePixelWidth = 200;
                    NewStudentsPhoto.EndInit();
                    NewPhotoWasSpecified = true;
                    return NewStudentsPhoto;
                }
                else
                {
                    // Cancelling also forgets any photo picked earlier, and the caller clears the
                    // preview with the null returned here.
                    NewPhotoWasSpecified = false;
                    return null;
                }
            }
            catch (Exception)
            {
                // A file that cannot be decoded returns null, so the preview goes empty.
                return null;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Returns the directory part of the running assembly's CodeBase, or an empty string if
        /// that lookup fails.
        /// </summary>
        public static string GetApplicationFolder()
        {
            string Results = "";
            try
            {
                Results = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
            }
            catch (Exception)
            {
                Results = "";
            }
            finally
            { }

            return Results;
        }

    }
}
