/*
 * Builds a wizard page explaining how to assign the shared-device areas of the shared rack's two
 * GSD instances to the master and standby controllers. The instruction text is joined once at
 * construction from five fixed segments and the CPU names stored in UserInputData. A screenshot is
 * loaded beside it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace S7_1500_Redundancy_Wizard.SharedIO
{
    /// <summary>
    /// Interaction logic for SharedIOs18.xaml
    /// </summary>
    public partial class SharedIOs18 : Page
    {
        private const string sSeg1 = "In both GSD instances of the shared rack, under Properties->General->Shared Device, assign the connected controller to appropriate areas.\n\nFor the instance with ";
        private const string sSeg2 = " as controller, the MASTER_SYNC_BLOCK, MASTER_I_IO, MASTER_Q_IO, and MASTER_ALARM areas should be assigned to ";
        private const string sSeg3 = ", and the STANDBY_... areas should be assigned to \"--\".\n\nFor the instance with ";
        private const string sSeg4 = " as controller, the STANDBY_SYNC_BLOCK, STANDBY_I_IO, STANDBY_Q_IO, and STANDBY_ALARM areas should be assigned to ";
        private const string sSeg5 = ", and the MASTER_... areas should be assigned to \"--\".\n\nThe device seen here is connected to the standby controller, so only the standby areas are connected.";
        public SharedIOs18()
        {
            InitializeComponent();
            Image1.Source = new BitmapImage(new Uri(@"/HardwareSetupImages/MatchMemorySpace.PNG", UriKind.Relative));
            // Each CPU name appears twice: once as the controller of its instance and once as the
            // target of its areas. The master name follows sSeg1 and sSeg2, and the standby name
            // follows sSeg3 and sSeg4.
            Label.Text = sSeg1 + UserInputData.MasterCPUName + sSeg2 + UserInputData.MasterCPUName + sSeg3 + UserInputData.StandbyCPUName +
                sSeg4 + UserInputData.StandbyCPUName + sSeg5;
        }
    }
}
