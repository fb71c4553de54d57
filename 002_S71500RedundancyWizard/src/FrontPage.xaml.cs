using System.Windows.Controls;

namespace S7_1500_Redundancy_Wizard
{
    /// <summary>
    /// Shown by MainWindow until a setup is picked.
    /// </summary>
    public partial class FrontPage : Page
    {
        public FrontPage()
        {
            InitializeComponent();
        }
    }
}
