using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace ShurikenClient
{
    /// <summary>
    /// LicenseInfoWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class LicenseInfoWindow : Window
    {
        public LicenseInfoWindow(bool isLarge)
        {
            this.InitializeComponent();

            // Styles are assigned after InitializeComponent, because the named header elements
            // exist only once the XAML is loaded.
            this.InitStyles(isLarge);

            Initialize();
        }

        private void Initialize()
        {
            //自分のライセンス表示
            string myLicense = this.CreateMyLicense();

            //ライセンス文字列取得
            string path = System.IO.Path.GetDirectoryName(ShurikenClientApp.ApplicationModulePath);
            path = path + "\\" + "LicenseInfoPCClient.txt";
            // If reading fails for any reason, an error is logged and LicenseText keeps whatever
            // the XAML set, so not even the application name is shown.
            try
            {
                StreamReader sr = new StreamReader(path, Encoding.GetEncoding("Shift_JIS"));
                string license = sr.ReadToEnd();
                sr.Close();

                // For example, this gives "Name\n\nCopyright\n" followed by the file text.
                this.LicenseText.Text = myLicense + "\n" + license;
            }
            catch (Exception)
            {
                ShurikenClientApp.Log(Log.LogLevel.Error, "LicenseInfoWindow", "LicenseInfoPC.txt not found.");
            }
        }

        private void InitStyles(bool isLarge)
        {
            if (isLarge)
            {
                // FindResource throws if a style key is missing from the reachable resources.
                this.BackButton.Style = (Style)this.FindResource("HeaderButtonLarge");
                this.HeaderGridRow.Style = (Style)this.FindResource("HeaderGridRowLarge");
                this.TitleText.Style = (Style)this.FindResource("HeaderTextLarge");
            }
            else
            {
                this.BackButton.Style = (Style)this.FindResource("HeaderButtonSmall");
                this.HeaderGridRow.Style = (Style)this.FindResource("HeaderGridRowSmall");
                this.TitleText.Style = (Style)this.FindResource("HeaderTextSmall");
            }
        }

        private string CreateMyLicense()
        {
            string appName = Properties.Resources.ApplicationName;
            string copyright = Properties.Resources.LicenseInfoCopyright;

            string retVal = appName + "\n\n" + copyright;
            return retVal;
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
