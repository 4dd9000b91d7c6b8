using System.Windows;

namespace DRAVOBEX
{
    public partial class App : Application
    {
    }
}
