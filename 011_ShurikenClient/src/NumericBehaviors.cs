using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ShurikenClient {
    /// <summary>
    /// Attached properties for a TextBox. Key entry is limited to digits, and on losing focus the
    /// value is clamped into Minimum..Maximum, which default to 0 and 100.
    /// </summary>
    class NumericBehaviors {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.RegisterAttached("Minimum", typeof(int), typeof(NumericBehaviors), new UIPropertyMetadata(0));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.RegisterAttached("Maximum", typeof(int), typeof(NumericBehaviors), new UIPropertyMetadata(100));
        public static readonly DependencyProperty IsNumericProperty = DependencyProperty.RegisterAttached("IsNumeric", typeof(bool), typeof(NumericBehaviors), new UIPropertyMetadata(false, new PropertyChangedCallback(IsNumericChanged)));
        private const int MINIMUM = 0;
        private const int MAXIMUM = 100;

        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        public static int GetMinimum(DependencyObject obj) {
            return (int)obj.GetValue(MinimumProperty);
        }
        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        public static void SetMinimum(DependencyObject obj, int value) {
            obj.SetValue(MinimumProperty, value);
        }
        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        public static int GetMaximum(DependencyObject obj) {
            return (int)obj.GetValue(MaximumProperty);
        }
        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        public static void SetMaximum(DependencyObject obj, int value) {
            obj.SetValue(MaximumProperty, value);
        }
        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        public static bool GetIsNumeric(DependencyObject obj) {
            return (bool)obj.GetValue(IsNumericProperty);
        }
        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        public static void SetIsNumeric(DependencyObject obj, bool value) {
            obj.SetValue(IsNumericProperty, value);
        }

        private static void IsNumericChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            // The properties can be set on any element, but only a TextBox gets handlers.
            TextBox textBox = sender as TextBox;
            if (textBox != null) {
                // Handlers are removed before they are added, so setting IsNumeric to true twice
                // attaches them once, and setting it to false leaves none.
                textBox.KeyDown -= OnKeyDown;
                textBox.LostFocus -= OnLostFocus;
                bool result = (bool)e.NewValue;
                if (result) {
                    textBox.KeyDown += OnKeyDown;
                    textBox.LostFocus += OnLostFocus;
                }
            }
        }
        private static void OnKeyDown(object sender, KeyEventArgs e) {
            TextBox textBox = sender as TextBox;
            if (textBox != null) {
                // Only the digit row, the numpad digits, Delete, Backspace and Tab pass. Every
                // other key is marked handled, including minus, so a negative value cannot be
                // typed.
                if ((Key.D0 <= e.Key && e.Key <= Key.D9) || (Key.NumPad0 <= e.Key && e.Key <= Key.NumPad9) || Key.Delete == e.Key || Key.Back == e.Key || Key.Tab == e.Key) {
                    e.Handled = false;
                } else {
                    e.Handled = true;
                }
            }
        }

        private static void OnLostFocus(object sender, RoutedEventArgs e) {
            TextBox textBox = sender as TextBox;
            // Empty text is left empty. Text that int.TryParse rejects, such as a value above
            // 2147483647, is left unchanged.
            if (textBox != null && !string.IsNullOrEmpty(textBox.Text)) {
                int valCheck;
                bool result = int.TryParse(textBox.Text, out valCheck);
                if (result) {
                    int min = GetMinimum(textBox);
                    int max = GetMaximum(textBox);
                    // With the defaults, "150" becomes "100" and "-5" becomes "0". An in-range
                    // "007" stays "007", because the text is rewritten only when it is clamped.
                    if(valCheck < min) {
                        textBox.Text = min.ToString();
                    } else if(max < valCheck) {
                        textBox.Text = max.ToString();
                    }
                }
            }
        }
    }
}
