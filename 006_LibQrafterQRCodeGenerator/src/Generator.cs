namespace LibQrafterQRCodeGenerator
{
    /*
        System.DotNetBarcode.Save(source,file,width,height);
           source : the string to encode in a QR code
           file : the save path

        Returns: false if the image could not be created or saved.
    */
    public class Generator
    {
        public enum NetworkType : int
        {
            eNetTypeNoEncryption = 0,
            eNetTypeWep= 1,
            eNetTypeWPAWPA2 = 2
        }

        /*
          imagePath: The png file to save
          szUrl: The html URL
         */
        public static bool QRaterQRCodeGererate(string imagePath, string szUrl)
        {
            //Config for the URL
            string info = szUrl;
            return QRCodeGenerate(imagePath, info, 96);
        }

        /*
          imagePath: The png file to save
          szSSID: The Wi-Fi SSID 
          // Specify the encryption theme used by the network. Can be:
          netType: eNetTypeNoEncryption
                   eNetTypeWep
                   eNetTypeWPAWPA2

          szPassword: The password to the Wi-Fi network. Leave empty in case of no encryption
         */
        public static bool QRaterQRCodeGererate(string imagePath, string szSSID, NetworkType netType, string szPassword)
        {
            //Config for the WIFI
            string info = "WIFI:S:";
            info += Escape(szSSID) + ";";
            // A netType outside the three named values adds no T or P field, leaving only the
            // SSID.
            switch (netType)
            {
                case NetworkType.eNetTypeNoEncryption:
                    info += "T:nopass;";
                    // The extra semicolon closes the record, like the ";;" ending the password
                    // cases.
                    info += ";";
                    break;
                case NetworkType.eNetTypeWep:
                    info += "T:WEP;";
                    info += string.Format("P:{0};;", Escape(szPassword));
                    break;
                case NetworkType.eNetTypeWPAWPA2:
                    // The single WPA tag is used for both WPA and WPA2 networks.
                    info += "T:WPA;";
                    info += string.Format("P:{0};;", Escape(szPassword));
                    break;
            }
            return QRCodeGenerate(imagePath, info, c_defaultSize);
        }

        // The Wi-Fi payload's special characters \ ; , : and " are escaped with a backslash.
        private static string Escape(string value)
        {
            return System.Text.RegularExpressions.Regex.Replace(value ?? "", @"[\\;,:""]", @"\$0");
        }

        public static bool QRCodeGenerate(string imagePath, string codes, int nSize)
        {
            // Any exception from the library, such as an unwritable path, is turned into a false
            // return.
            try
            {
                System.DotNetBarcode barcode = new System.DotNetBarcode(System.DotNetBarcode.Types.QRCode);
                barcode.SaveFileType = System.DotNetBarcode.SaveFileTypes.Png;
                // The image is nSize square.
                barcode.Save(codes, imagePath, nSize, nSize);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Because this is a writable static, assigning it changes the size of every Wi-Fi image
        /// saved afterwards.
        /// </summary>
        public static int c_defaultSize = 148;   // Qr Code default size is 148 x 148
    }
}
