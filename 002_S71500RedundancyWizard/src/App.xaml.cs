using System.Windows;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Interaction logic for App.xaml: the wizard starts with MainWindow.
    /// </summary>
    public partial class App : Application
    {
    }
}
