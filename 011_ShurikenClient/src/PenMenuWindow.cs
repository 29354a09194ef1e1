using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media;
using ShurikenClient.SubMenu;

namespace ShurikenClient
{
    /// <summary>The pen menu: the ink's colour and width for the capture memo, and the eraser sizes.</summary>
    public class PenMenuWindow : Window
    {
        /// <summary>The capture memo's ink, which this menu changes (kept by the main window).</summary>
        public DrawingAttributes InkAttributes { get; }

        private readonly bool m_isLarge;

        public PenMenuWindow(bool isLarge, DrawingAttributes inkAttributes)
        {
            m_isLarge = isLarge;
            InkAttributes = inkAttributes;
            Style = (Style)FindResource(isLarge ? "WindowBackgroundLarge" : "WindowBackgroundSmall");
            var menu = new StackPanel { Style = (Style)FindResource(isLarge ? "BaseStackPanelLarge" : "BaseStackPanelSmall") };
            foreach (var (name, color) in new[] { ("Black", Colors.Black), ("Red", Colors.Red), ("Blue", Colors.Blue) })
                menu.Children.Add(MenuButton(name, () => InkAttributes.Color = color));
            foreach (var (name, width) in new[] { ("Thin", 2.0), ("Thick", 8.0) })
                menu.Children.Add(MenuButton(name, () => InkAttributes.Width = InkAttributes.Height = width));
            menu.Children.Add(MenuButton("Eraser", ShowEraserMenu));
            Content = menu;
        }

        private Button MenuButton(string caption, System.Action click)
        {
            var button = new Button { Content = caption, Style = (Style)FindResource(m_isLarge ? "ButtonLarge" : "ButtonSmall") };
            button.Click += (s, e) =>
            {
                click();
                (Owner as MainWindow)?.SelectBtn(((MainWindow)Owner).penBtn);
            };
            return button;
        }

        private void ShowEraserMenu()
        {
            var main = (MainWindow)Owner;
            main.PenSubMenuWindow?.Close();
            main.PenSubMenuWindow = new EraserSubMenuWindow(EraserSubMenuWindow.EraserType.Eraser2, m_isLarge) { Owner = this };
            main.PenSubMenuWindow.Closed += (s, e) => main.PenSubMenuWindow = null;
            main.PenSubMenuWindow.Show();
        }

        /// <summary>From the eraser sub-menu: erase with that width.</summary>
        public void ChangeEraser(double width)
        {
            if (Owner is MainWindow main)
            {
                main.SetEraserMode((int)width);
                main.SelectBtn(main.pointerBtn);
            }
        }
    }
}
