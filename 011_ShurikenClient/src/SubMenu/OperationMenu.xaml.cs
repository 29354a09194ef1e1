/*
 * Shows a one-button popup that acquires, cancels or releases remote operation rights, depending
 * on the control mode it is given. The constructor applies the large or small styles and picks the
 * button label from that mode. A click queries the ShurikenClientCpcp instance obtained through
 * GetInstance and works out a new mode from the reply. It then writes that mode back to the owning
 * MainWindow, calls the owner's SetMenuOperation(false) and closes the popup.
 */
using ShurikenClient.SubMenu;
using System.Windows;
using System.Windows.Controls;

namespace ShurikenClient.SubMenu
{
    /// <summary>
    /// OperationMenuWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class OperationMenuWindow : Window
    {
        /// <summary>
        /// Holds the current mode, copied from the constructor argument and later replaced by
        /// setControlMode or by the click result; DISABLE is the starting value.
        /// </summary>
        MainWindow.CONTROL_MODE ControlMode = MainWindow.CONTROL_MODE.DISABLE;

        public OperationMenuWindow(bool isLarge, MainWindow.CONTROL_MODE ControlMode)
        {
            this.InitializeComponent();

            if (isLarge)
            {
                this.Style = (Style)this.FindResource("WindowBackgroundLarge");
                this.BackPath.Style = (Style)this.FindResource("WindowBackgroundPathLarge");
                this.Menu.Style = (Style)this.FindResource("BaseStackPanelLarge");
                this.btn.Style = (Style)this.FindResource("ButtonLarge");
            }
            else
            {
                this.Style = (Style)this.FindResource("WindowBackgroundSmall");
                this.BackPath.Style = (Style)this.FindResource("WindowBackgroundPathSmall");
                this.Menu.Style = (Style)this.FindResource("BaseStackPanelSmall");
                this.btn.Style = (Style)this.FindResource("ButtonSmall");
            }

            this.ControlMode = ControlMode;
            // CONTROLABLE gets the release label, REQUEST the cancel label and UNCONTROLABLE the
            // acquire label; any other mode, such as DISABLE, closes the window at once instead of
            // labelling the button.
            if (this.ControlMode == MainWindow.CONTROL_MODE.CONTROLABLE)
            {
                this.btn.Content = ShurikenClient.Properties.Resources.RemoteMenuReleaseOperation;
            }
            else if (this.ControlMode == MainWindow.CONTROL_MODE.REQUEST)
            {
                this.btn.Content = ShurikenClient.Properties.Resources.RemoteMenuCancelOperation;
            }
            else if (this.ControlMode == MainWindow.CONTROL_MODE.UNCONTROLABLE)
            {
                this.btn.Content = ShurikenClient.Properties.Resources.RemoteMenuGetOperation;
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// Changes only the stored mode, not the button label, so a later click follows the new
        /// mode while the text still shows the one from construction.
        /// </summary>
        public void setControlMode(MainWindow.CONTROL_MODE ControlMode)
        {
            this.ControlMode = ControlMode;
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            ShurikenClientCpcp cp = ShurikenClientCpcp.GetInstance();
            ShurikenClientCpcp.OperationResponse ret;
            switch (this.ControlMode)
            {
                // Release and cancel share one path: GetOperation(true) is sent, and a disallow
                // reply sets the mode to DISABLE without releasing.
                case MainWindow.CONTROL_MODE.CONTROLABLE:
                case MainWindow.CONTROL_MODE.REQUEST:
                    ret = cp.GetOperation(true);
                    if (ret.HostState == ShurikenClientCpcp.OperationHostState.disallow)
                    {
                        this.ControlMode = MainWindow.CONTROL_MODE.DISABLE;
                    }
                    else
                    {
                        // Also while the host still reports the operation: the release is sent.
                        cp.ReleaseOperation();
                        this.ControlMode = MainWindow.CONTROL_MODE.UNCONTROLABLE;
                    }
                    break;
                // The checks run in order, so the host state wins over this client's own state:
                // for example, a reply with host onOperation and own Pending yields CONTROLABLE,
                // not REQUEST.
                case MainWindow.CONTROL_MODE.UNCONTROLABLE:
                    ret = cp.GetOperation(false);
                    if (ret.HostState == ShurikenClientCpcp.OperationHostState.onOperation)
                    {
                        this.ControlMode = MainWindow.CONTROL_MODE.CONTROLABLE;
                    }
                    else if (ret.HostState == ShurikenClientCpcp.OperationHostState.disallow)
                    {
                        this.ControlMode = MainWindow.CONTROL_MODE.DISABLE;
                    }
                    else if (ret.MyState == ShurikenClientCpcp.OperationMyState.onOperation)
                    {
                        this.ControlMode = MainWindow.CONTROL_MODE.CONTROLABLE;
                    }
                    else if (ret.MyState == ShurikenClientCpcp.OperationMyState.Pending)
                    {
                        this.ControlMode = MainWindow.CONTROL_MODE.REQUEST;
                    }
                    else
                    {
                        this.ControlMode = MainWindow.CONTROL_MODE.UNCONTROLABLE;
                    }
                    break;
                // DISABLE sends no request, and the mode is written back unchanged.
                case MainWindow.CONTROL_MODE.DISABLE:
                    break;
            }
            ((MainWindow)this.Owner).ControlMode = this.ControlMode;
            ((MainWindow)this.Owner).SetMenuOperation(false);
            this.Close();
        }
    }
}
