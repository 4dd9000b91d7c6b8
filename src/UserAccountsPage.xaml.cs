/*
 * Manages login accounts stored in the PASSWORDS table: it lists user names, creates accounts with
 * a hashed password and deletes accounts by name. Like the expense page, it shares static
 * Connection, Command, Adapter and Table fields that each action reassigns, opens a connection per
 * action and closes it in finally. After a create or delete, the user-name list is reloaded so the
 * drop-down matches the table.
 */
namespace DRAVOBEX
{
    using System;
    using System.Data;
    using System.Data.SqlServerCe;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for UserAccountsPage.xaml
    /// </summary>
    public partial class UserAccountsPage : Page
    {
        private static SqlCeDataAdapter Adapter = null;
        private static SqlCeConnection Connection = null;
        private static SqlCeCommand Command = null;
        private static DataTable Table = null;
        /// <summary>
        /// Unlike the data-access fields above, this connection string is an instance field.
        /// </summary>
        private string Accounts = "Data Source=Data\\DataBases\\MainData.sdf;PWD=YOUR_DATABASE_PASSWORD";

        public UserAccountsPage()
        {
            this.InitializeComponent();
        }

        // This function clears all controls 
        private void ClearAll()
        {
            this.UserNameTextBox.Clear();
            this.UserNameComboBox.Text = "";
            this.AccountTypeComboBox.Text = "";
            this.PassWordTextBox.Clear();
        }

        // This function loads user names to the combo box on the screen 
        private void LoadUserNames()
        {
            try
            {
                Connection = new SqlCeConnection(Accounts);
                Connection.Open();
                // Only the USER_NAME column is read, so each row adds one name to the box.
                Command = new SqlCeCommand("SELECT USER_NAME FROM PASSWORDS", Connection);
                Adapter = new SqlCeDataAdapter(Command);

                Table = new DataTable();
                Adapter.Fill(Table);
                this.UserNameComboBox.Items.Clear();
                foreach (DataRow item in Table.Rows)
                {
                    foreach (DataColumn item2 in Table.Columns)
                    {
                        this.UserNameComboBox.Items.Add(item[item2]);
                    }
                }
                Connection.Close();
                // After filling, the first name returned is dropped from the list. If the table
                // has no rows, RemoveAt throws and the error message is shown.
                this.UserNameComboBox.Items.RemoveAt(0);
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

        // This function creates account but make sure that the user is not exists 
        // IF THE USER CHECK THE USER EXISTANCE YOU CAN NOT DUPLICATE THE USER NAME
        // BUT REMEMBER THE USER IS NOT ENTERED YET SO WE SHOULD USE TRY CATCH 
        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            // The user name, password and account type are all required; when any is empty the
            // click does nothing and shows no message.
            if (this.UserNameTextBox.Text.Length > 0 && this.PassWordTextBox.Password.Length > 0 && this.AccountTypeComboBox.Text.Length > 0)
            {
                try
                {
                    Connection = new SqlCeConnection(Accounts);
                    Connection.Open();
                    // The INSERT names no columns, so the values must follow the table's order:
                    // name, password hash, account type, creator, creation time.
                    Command = new SqlCeCommand("INSERT INTO PASSWORDS VALUES(@UserName,@Password,@AccountType,@CreatedBy,@CreatedOn)", Connection);
                    Command.Parameters.AddWithValue("@UserName", this.UserNameTextBox.Text.Trim());
                    // Only a salted hash of the password is stored; the login hashes what is typed.
                    Command.Parameters.AddWithValue("@Password", LogInPage.HashPassword(this.PassWordTextBox.Password.Trim(), null));
                    Command.Parameters.AddWithValue("@AccountType", this.AccountTypeComboBox.Text.Trim());
                    // The string concatenation turns a null LogInPage.UserName into empty text, so
                    // the parameter is never null.
                    Command.Parameters.AddWithValue("@CreatedBy", "" + LogInPage.UserName);
                    // The creation time is stored as local time text in the current culture's
                    // format.
                    Command.Parameters.AddWithValue("@CreatedOn", DateTime.Now.ToString());
                    Command.ExecuteNonQuery();
                    Connection.Close();
                    this.UserNameTextBox.Clear();
                    this.PassWordTextBox.Clear();
                    this.AccountTypeComboBox.Text = "";
                    this.LoadUserNames();
                    MainWindow.AddHistory("Created Account");
                }
                catch (Exception  f)
                {
                    // A duplicate user name is recognised only by the provider's message text. The
                    // form fields are cleared whatever the error was.
                    MainWindow.Msg(f.Message.Contains("A duplicate value") ? "USER NAME ALREADY EXISTS" : f.Message);
                    this.UserNameTextBox.Clear();
                    this.PassWordTextBox.Clear();
                    this.AccountTypeComboBox.Text = "";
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
            this.ClearAll();
        }

        // This function deletes selected user from the drop down menu 
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // The name comes from the combo box text, so a typed name that is not in the list is
            // also sent to the DELETE.
            if (this.UserNameComboBox.Text.Length > 0)
            {
                try
                {
                    Connection = new SqlCeConnection(Accounts);
                    Connection.Open();
                    Command = new SqlCeCommand("DELETE FROM PASSWORDS WHERE USER_NAME=@UserName", Connection);
                    Command.Parameters.AddWithValue("@UserName", this.UserNameComboBox.Text.Trim());
                    Command.ExecuteNonQuery();
                    Connection.Close();
                    // The list is reloaded before ClearAll runs, so the box shows the remaining
                    // names and has empty text.
                    this.LoadUserNames();
                    this.ClearAll();
                    MainWindow.AddHistory("Deleted Account");                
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
        }

        private void UserAccountsPage__Loaded(object sender, RoutedEventArgs e)
        {
            this.LoadUserNames();
        }

        private void CreateAccountClearButton_Click(object sender, RoutedEventArgs e)
        {
            this.ClearAll();
        }
    }
}
