/*
 * Shows a window of vehicle details and lets the user print its parts by clicking labels. Each
 * label's left-button press handler hands one named element from the XAML and a title string to a
 * shared print helper on MainWindow. The text fields go out as one grid through MainWindow.Print,
 * and each document image goes out alone through MainWindow.PrintImage. No state is shared between
 * handlers, so they may fire in any order.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRAVOBEX
{
    /// <summary>
    /// Interaction logic for VehiclesDetailsInfoPage.xaml
    /// </summary>
    public partial class VehiclesDetailsInfoPage : Window
    {
        /// <summary>
        /// InitializeComponent must run first because it creates the named elements, such as
        /// FieldsGrid and the Image controls, that every handler below passes on.
        /// </summary>
        public VehiclesDetailsInfoPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Prints the whole FieldsGrid as one visual rather than one field at a time.
        /// </summary>
        private void PrintLableVehiclesDetails_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow.Print(FieldsGrid, "Vehicle Details");
        }

        /// <summary>
        /// Each image handler pairs one fixed Image control with its own caption.
        /// </summary>
        private void PrintLableSumatraTruck_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow.PrintImage(SumatraTruckImage, "Sumatra Truck");
        }

        private void PrintLableSumatraTrailer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow.PrintImage(SumatraTrailerImage, "Sumatra Trailer");
        }

        private void PrintLableMotorVehiclesTruck_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow.PrintImage(MotorVehicleTruckImage, "Motor Vehicle Truck");
        }

        private void PrintLableMotorVehicleTrailer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow.PrintImage(MotorVehicleTrailerImage, "Motor Vehicle  Trailer");
        }

        private void PrintLableCoverNoteTruck_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow.PrintImage(CoverNoteTruckImage, "Cover Note Truck");
        }

        private void PrintLableCoverNoteTrailer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow.PrintImage(CoverNoteTrailerImage, "Cover Note Trailer");
        }

        private void PrintLableCalibration_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow.PrintImage(CalibrationImage, "Calibration");
        }

        private void PrintLableCalibrationChart_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow.PrintImage(CalibrationChartImage, "Calibration Chart");
        }

        private void PrintLableC32_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow.PrintImage(C32Image, "C32");
        }

        /// <summary>
        /// Like the others, this runs when the button is pressed over the label, not when it is
        /// released.
        /// </summary>
        private void PrintLableRegistrationCard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow.PrintImage(RegistrationCardImage, "Regiostration Card");
        }
    }
}
