/*
 * Shows the contents of LicenseInfoPC.txt, found next to the application module, in a text box.
 * The file is decoded as Shift_JIS. If reading fails, an error is logged and the box keeps its
 * default content. OK closes with DialogResult true, and a left-button drag moves the window.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Shuriken
{
    /// <summary>
    /// LicenseInfoWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class LicenseInfoWindow : Window
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LicenseInfoWindow()
        {
            InitializeComponent();

            // This runs after InitializeComponent because it fills textBox1.
            Initialize();
        }
        /// <summary>
        /// 初期化
        /// </summary>
        private void Initialize()
        {

            string fileName = System.IO.Path.GetDirectoryName(ShurikenApp.ApplicationModulePath);
            // The file comes from the module's folder. For example, a module path of
            // C:\App\Shuriken.exe gives C:\App\LicenseInfoPC.txt.
            fileName += "\\LicenseInfoPC.txt";


            try
            {
                // The text is decoded as Shift_JIS, so a file saved in another encoding may show
                // wrong characters.
                StreamReader streamReader =
                    new StreamReader(fileName, System.Text.Encoding.GetEncoding("Shift_JIS"));
                string text = streamReader.ReadToEnd();
                streamReader.Close();
                textBox1.Text = text;

            }
            catch (Exception)
            {
                // Any exception, not only a missing file, is logged with this message, and the
                // window still opens.
                ShurikenApp.Log(LogLevel.Error, "LicenseInfoWindow", "LicenseInfoPC.txt not found.");
                return;
            }


        }

        /// <summary>
        /// OKボタンクリック
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// ボタンを押しながらドラッグすることでウィンドウが移動できるようにする処理
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing the left button anywhere on the window and dragging moves it.
            DragMove();
        }

        /// <summary>
        /// 本ウィンドウが閉じる前にコントロールが削除され、コントロールのリソース開放が行われた際の処理
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // ウィンドウを閉じたときにメモリを開放するよう、フォーカスをウィンドウそのものからハンドルに変更
            ShurikenApp.RefreshWindow(IntPtr.Zero);
        }
    }
}
