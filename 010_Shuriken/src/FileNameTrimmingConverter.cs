/*
 * Shortens a file name string for a WPF binding when its measured width at a fixed font size
 * exceeds a fixed width, keeping the start and end around "..."; non-string values and names that
 * fit pass through unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media;

namespace Shuriken {
    public class FileNameTrimmingConverter : IValueConverter {

        const double FILE_NAME_WIDTH = 340d;
        const double FILE_NAME_FONT_SIZE = 13d;
        const int MARGIN_LENGTH = 5;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {

            Typeface typeface = new Typeface("");
            string filename = value as string;
            if(filename == null) {
                return value;
            }
            // 指定フォントでの文字列サイズを取得
            FormattedText f = new FormattedText(filename, culture, FlowDirection.LeftToRight, typeface, FILE_NAME_FONT_SIZE, Brushes.Black);

            // FILE_NAME_WIDTH 以上ならば文字列の真ん中を削る
            if(f.Width > FILE_NAME_WIDTH) {
                // Scales the character count by the allowed-to-measured width ratio, halves it for
                // the two ends and subtracts a margin; e.g. 100 characters measuring 680 gives
                // 100*340/680/2-5 = 20, keeping the first and last 20.
                int msize = (int)(filename.Length * FILE_NAME_WIDTH / f.Width / 2) - MARGIN_LENGTH;
                string f1 = filename.Substring(0, msize);
                string f2 = filename.Substring(filename.Length - msize, msize);
                return f1 + "..." + f2;
            } else {
                return value;
            }
        }

        /// <summary>
        /// Conversion is one-way, so binding back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }

}
