/*
 * Code-behind for a page whose constructor only builds the XAML-defined interface; it reads and
 * writes no data itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Data.SqlServerCe;

namespace DRAVOBEX
{
    /// <summary>
    /// Interaction logic for ContactsPage.xaml
    /// </summary>
    public partial class ContactsPage : Page
    {
        public ContactsPage()
        {
            InitializeComponent();
        }
    }
}
