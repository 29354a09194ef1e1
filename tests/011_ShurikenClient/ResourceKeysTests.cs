using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Tests.ShurikenClientPart
{
    /// <summary>WPF doesn't run here, so the resource keys the client looks up are checked in its XAML as text: a missing key throws at run time.</summary>
    public class ResourceKeysTests
    {
        private static readonly string Source = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "011_ShurikenClient", "src"));
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly XNamespace Wpf = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        private static string[] Keys(string xaml)
        {
            return XDocument.Load(xaml).Descendants().Select(e => (string)e.Attribute(X + "Key")).Where(k => k != null).ToArray();
        }

        [Fact]
        public void EveryLookedUpKey_IsDefined()
        {
            string[] defined = Directory.GetFiles(Source, "*.xaml", SearchOption.AllDirectories).SelectMany(Keys).ToArray();
            string[] looked = Directory.GetFiles(Source, "*.*", SearchOption.AllDirectories)
                .Where(f => f.EndsWith(".cs") || f.EndsWith(".xaml"))
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"FindResource\(""(\w+)""\)|(?:Static|Dynamic)Resource (\w+)").Cast<Match>())
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).Distinct().ToArray();
            Assert.True(looked.Length > 50);
            Assert.Empty(looked.Except(defined));
        }

        [Fact]
        public void WindowStyles_SetANumericWidth_AndTheWrapMenuStylesHaveTheirKeys()
        {
            XDocument app = XDocument.Load(Path.Combine(Source, "App.xaml"));
            foreach (string key in new[] { "WindowLarge", "WindowSmall" })
            {
                XElement style = app.Descendants(Wpf + "Style").Single(s => (string)s.Attribute(X + "Key") == key);
                string width = style.Elements(Wpf + "Setter").Single(s => (string)s.Attribute("Property") == "Width").Attribute("Value").Value;
                Assert.True(double.TryParse(width, out _), key + " Width " + width);
            }
            foreach (string file in new[] { "SmallWrapMenuStyles.xaml", "LargeWrapMenuStyles.xaml" })
            {
                string[] keys = Keys(Path.Combine(Source, "Styles", file));
                Assert.Empty(Enumerable.Range(1, 9).Select(i => "WindowBackgroundPath" + i).Concat(new[] { "Height", "EraserBtnStyle" }).Except(keys));
            }
        }
    }
}
