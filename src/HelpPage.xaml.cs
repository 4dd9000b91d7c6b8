/*
 * Builds the page from its markup in the constructor and defines nothing else.
 */
using System.Windows.Controls;

namespace DRAVOBEX
{
    public partial class HelpPage : System.Windows.Controls.Page
    {        
        public HelpPage()
        {
            InitializeComponent();
        }
    }
}
