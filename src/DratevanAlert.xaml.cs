using System.Windows;

namespace DRAVOBEX
{
    /// <summary>
    /// Asks yes or no about the text in MessageTextBlock; ShowDialog returns true on Yes. No, and
    /// closing the window, give false.
    /// </summary>
    public partial class DratevanAlert : Window
    {
        public DratevanAlert()
        {
            InitializeComponent();
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
