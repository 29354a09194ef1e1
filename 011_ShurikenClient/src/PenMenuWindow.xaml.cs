using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using ShurikenClient.SubMenu;

namespace ShurikenClient
{
    /// <summary>The pen menu: the ink's colour and width for the capture memo, and the eraser sizes.</summary>
    public partial class PenMenuWindow : Window
    {
        /// <summary>The capture memo's ink, which this menu changes (kept by the main window).</summary>
        public DrawingAttributes InkAttributes { get; }

        private readonly bool m_isLarge;

        public PenMenuWindow(bool isLarge, DrawingAttributes inkAttributes)
        {
            InitializeComponent();
            m_isLarge = isLarge;
            InkAttributes = inkAttributes;
            Style = (Style)FindResource(isLarge ? "WindowBackgroundLarge" : "WindowBackgroundSmall");
            Menu.Style = (Style)FindResource(isLarge ? "BaseStackPanelLarge" : "BaseStackPanelSmall");
            foreach (Button button in Menu.Children)
                button.Style = (Style)FindResource(isLarge ? "ButtonLarge" : "ButtonSmall");
        }

        /// <summary>Draws with the pen changed by a menu button.</summary>
        private void UsePen()
        {
            (Owner as MainWindow)?.SelectBtn(((MainWindow)Owner).penBtn);
        }

        private void BlackButton_Click(object sender, RoutedEventArgs e)
        {
            InkAttributes.Color = Colors.Black;
            UsePen();
        }

        private void RedButton_Click(object sender, RoutedEventArgs e)
        {
            InkAttributes.Color = Colors.Red;
            UsePen();
        }

        private void BlueButton_Click(object sender, RoutedEventArgs e)
        {
            InkAttributes.Color = Colors.Blue;
            UsePen();
        }

        private void ThinButton_Click(object sender, RoutedEventArgs e)
        {
            InkAttributes.Width = InkAttributes.Height = 2.0;
            UsePen();
        }

        private void ThickButton_Click(object sender, RoutedEventArgs e)
        {
            InkAttributes.Width = InkAttributes.Height = 8.0;
            UsePen();
        }

        /// <summary>The eraser sizes; the one the page erases with now opens checked.</summary>
        private void EraserButton_Click(object sender, RoutedEventArgs e)
        {
            var main = (MainWindow)Owner;
            EraserSubMenuWindow.EraserType type = EraserSubMenuWindow.EraserType.None;
            if (main.CapturePage.GetCaptureMode() == ScreenCapturePage.CaptureMode.Eraser)
                type = main.EraserWidth == 8 ? EraserSubMenuWindow.EraserType.Eraser1 : main.EraserWidth == 32 ? EraserSubMenuWindow.EraserType.Eraser3 : EraserSubMenuWindow.EraserType.Eraser2;
            main.PenSubMenuWindow?.Close();
            main.PenSubMenuWindow = new EraserSubMenuWindow(type, m_isLarge) { Owner = this };
            main.PenSubMenuWindow.Closed += (s, a) => main.PenSubMenuWindow = null;
            main.PenSubMenuWindow.Show();
        }

        /// <summary>From the eraser sub-menu: erase with that width.</summary>
        public void ChangeEraser(double width)
        {
            if (Owner is MainWindow main)
                main.SetEraserMode((int)width);
        }
    }
}
