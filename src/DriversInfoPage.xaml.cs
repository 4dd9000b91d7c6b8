/*
 * WPF window for driver details; clicking its print label hands the DriverGrid element and a
 * caption to MainWindow.Print.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TextBox = System.Windows.Controls.TextBox;

namespace DRAVOBEX
{
    public partial class DriversInfoPage : Window
    {
        public DriversInfoPage()
        {
            // Loads the XAML layout, which creates DriverGrid for the print handler.
            InitializeComponent();
        }
        private void PrintLable_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
             MainWindow.Print(DriverGrid,"Driver's Information");
        }
    }
}
