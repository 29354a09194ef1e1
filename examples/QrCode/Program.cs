// Example: writes a URL QR code and a Wi-Fi QR code as PNG files.
// QrCode.exe <url> <ssid> <NetworkType: 0 none, 1 WEP, 2 WPA/WPA2> <password> [folder]
using System;
using System.IO;
using LibQrafterQRCodeGenerator;

class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 4)
        {
            Console.WriteLine("usage: QrCode.exe <url> <ssid> <0|1|2> <password> [folder]");
            return 1;
        }
        string folder = args.Length > 4 ? args[4] : ".";
        string urlPng = Path.Combine(folder, "url.png");
        string wifiPng = Path.Combine(folder, "wifi.png");
        bool url = Generator.QRaterQRCodeGererate(urlPng, args[0]);
        bool wifi = Generator.QRaterQRCodeGererate(wifiPng, args[1], (Generator.NetworkType)int.Parse(args[2]), args[3]);
        Console.WriteLine("URL code  : " + (url ? urlPng : "failed"));
        Console.WriteLine("Wi-Fi code: " + (wifi ? wifiPng : "failed"));
        return url && wifi ? 0 : 2;
    }
}
