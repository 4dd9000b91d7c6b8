/*
 * Login window backed by a SQL Server Compact database, whose PASSWORDS table holds each account's
 * name, salted password hash and type. When the window loads, the name combo box is filled from
 * that table. The log-in button reads the stored "salt:hash" for the chosen name, hashes the typed
 * password with that salt, and looks for a row matching both name and hash. On success it opens
 * MainWindow and leaves the user name and type in static fields. Both handlers share the static
 * connection and command fields, and each opens and closes the connection itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Data.SqlServerCe;
using System.Data;
using System.Security.Cryptography;

namespace DRAVOBEX
{
    /// <summary>
    /// Interaction logic for LogInPage.xaml
    /// </summary>
    public partial class LogInPage : Window
    {
        /// <summary>
        /// These fields are static and rebuilt by every handler call, so all instances of this
        /// window share and overwrite them.
        /// </summary>
        private static SqlCeDataAdapter Adapter=null;
        private static SqlCeConnection Connection = null;
        private static SqlCeCommand Command = null;
        private static DataTable Table = null;
        string Accounts = @"Data Source=Data\DataBases\MainData.sdf;PWD=YOUR_DATABASE_PASSWORD";
        /// <summary>
        /// UserName and Type are static so that code outside this window can read them after it
        /// closes. They are assigned only by a login that gets as far as those queries.
        /// </summary>
        public static string UserName;
        public static string Type;
        public string Password;
        
        private void LogInPage__Loaded(object sender, RoutedEventArgs e)
        {
            LoadUserNames();
        }

        private void LoadUserNames()
        {
            try {
                Connection = new SqlCeConnection(Accounts);
                Connection.Open();
                // Only one column is selected, so the inner loop below adds exactly one item per
                // row.
                Command = new SqlCeCommand("SELECT USER_NAME FROM PASSWORDS", Connection);
                Adapter = new SqlCeDataAdapter(Command);
                Table = new DataTable();
                Adapter.Fill(Table);
                UserNameComboBox.Items.Clear();
                foreach (DataRow Row in Table.Rows)
                {
                    foreach (DataColumn Column in Table.Columns)
                    {
                        UserNameComboBox.Items.Add(Row[Column]);
                    }
                }
                Connection.Close();
                // Drops the first name read, so that row never shows in the list. With an empty
                // table this throws, and the catch shows the message.
                UserNameComboBox.Items.RemoveAt(0);
            } catch (Exception ex) {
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

        public LogInPage()
        {
            InitializeComponent();
        }

        private void LogInButton_Click(object sender, RoutedEventArgs e)
        {
            // Empty fields are rejected before any database work is done.
            if (UserNameComboBox.Text==""||PassWordTextBox.Password=="") {
                MainWindow.Msg("USER NAME AND PASSWORD CAN NOT BE EMPTY");
                return;
            }
            try {
                Connection = new SqlCeConnection(Accounts);
                Connection.Open();
                // The stored password is a salted hash: the typed one is hashed with the same salt
                // and the two hashes are compared. An unknown user name gives null, which throws.
                Command=new SqlCeCommand("SELECT PASSWORD FROM PASSWORDS WHERE USER_NAME=@UserName",Connection);
                Command.Parameters.AddWithValue("@UserName", UserNameComboBox.Text.Trim());
                string StoredPassword = Command.ExecuteScalar().ToString();
                Command=new SqlCeCommand("SELECT USER_NAME FROM  PASSWORDS WHERE USER_NAME=@UserName AND PASSWORD=@Password",Connection);
                Command.Parameters.AddWithValue("@UserName", UserNameComboBox.Text.Trim());
                // Split(':')[0] keeps only the salt part of the stored value. HashPassword returns
                // the same "salt:hash" form, so the query matches only when the whole new string
                // equals the stored one.
                Command.Parameters.AddWithValue("@Password", HashPassword(PassWordTextBox.Password.Trim(), StoredPassword.Split(':')[0]));
                // For a wrong password no row matches, and ExecuteScalar gives null, so ToString
                // throws and the catch reports Access Denied.
                UserName=Command.ExecuteScalar().ToString();
                if (UserName!=null) {
                    if (UserNameComboBox.Text=="jsmith") {
                        MainWindow.Msg("welcome John Smith");
                    }
                    // The main window is shown before the TYPE query below runs on the still-open
                    // connection, so Type is filled in only after the window is already visible.
                    MainWindow UserPage=new MainWindow();
                    UserPage.YouAreLoggedInAsTextBlock.Text = "You are logged in as " + LogInPage.UserName;
                    this.Close();
                    UserPage.Show();
                    Password=PassWordTextBox.Password;
                            Command = new SqlCeCommand("SELECT TYPE FROM PASSWORDS WHERE USER_NAME=@UserName", Connection);
                            Command.Parameters.AddWithValue("@UserName", UserName);
                            Type = Command.ExecuteScalar().ToString();
                }
            } catch(Exception) {
                // Every failure gives this same message, whether the name is unknown, the password
                // is wrong or the database fails.
                MainWindow.Msg("Access Denied");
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

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Hashes a password with PBKDF2 (SHA-256, 100000 rounds) and returns "salt:hash" in
        /// Base64, the form stored in the PASSWORD columns. A null salt makes a new random one for
        /// a new account; the login passes the salt of the stored hash.
        /// </summary>
        public static string HashPassword(string Password, string Salt)
        {
            // A new salt is 16 bytes. A given salt replaces this array with its decoded bytes,
            // whatever their length.
            byte[] SaltBytes = new byte[16];
            if (Salt == null)
            {
                using (RandomNumberGenerator Random = RandomNumberGenerator.Create()) { Random.GetBytes(SaltBytes); }
            }
            else
            {
                SaltBytes = Convert.FromBase64String(Salt);
            }
            // The round count and SHA-256 must stay as they are, or stored hashes will no longer
            // match.
            using (Rfc2898DeriveBytes Hash = new Rfc2898DeriveBytes(Password, SaltBytes, 100000, HashAlgorithmName.SHA256))
            {
                // With a 16-byte salt and a 32-byte hash, the result is 24 Base64 characters, a
                // colon and 44 more: 69 in all.
                return Convert.ToBase64String(SaltBytes) + ":" + Convert.ToBase64String(Hash.GetBytes(32));
            }
        }
    }
}
