using System.Windows;

namespace DRAVOBEX
{
    /// <summary>
    /// Shows a message with an OK button; MainWindow.Msg fills MessageTextBlock.
    /// </summary>
    public partial class DratevanInfo : Window
    {
        public DratevanInfo()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
