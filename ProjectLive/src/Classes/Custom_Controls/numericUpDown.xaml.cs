using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// Interaction logic for numericUpDown.xaml.
    /// A number box with up and down buttons. valueType sets the step and how the number is shown:
    /// whole pixels, decimals, or a fraction shown as a percentage (0.5 shows as 50 %).
    /// </summary>
    public partial class numericUpDown : UserControl
    {
        public enum numberValueType
        {
            Pixels,
            Decimal,
            Percentage
        }

        /// <summary>
        /// Registered under the CLR property name so bindings and the change callback line up with
        /// currentValue.
        /// </summary>
        public static readonly DependencyProperty CurrentValueProperty = DependencyProperty.Register(
            "currentValue", typeof(double), typeof(numericUpDown),
            new PropertyMetadata(0d, (o, e) => ((numericUpDown)o).currentValueChanged()));

        public double currentValue
        {
            get { return (double)GetValue(CurrentValueProperty); }
            set { SetValue(CurrentValueProperty, value); }
        }

        /// <summary>
        /// Raised on every change of currentValue, whether typed, stepped, bound or set in code.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Bounds for typed and stepped values; values that come through a binding or code are
        /// shown as they are.
        /// </summary>
        public double minValue { get; set; } = double.MinValue;
        public double maxValue { get; set; } = double.MaxValue;

        private numberValueType _valueType = numberValueType.Pixels;
        public numberValueType valueType
        {
            get { return _valueType; }
            set
            {
                _valueType = value;
                showValue();
            }
        }

        public numericUpDown()
        {
            InitializeComponent();
            showValue();
        }

        private void currentValueChanged()
        {
            showValue();
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private void showValue()
        {
            switch (valueType)
            {
                case numberValueType.Percentage:
                    ValueTextBox.Text = (currentValue * 100).ToString("0.##", CultureInfo.InvariantCulture) + " %";
                    break;
                case numberValueType.Decimal:
                    ValueTextBox.Text = currentValue.ToString("0.0#", CultureInfo.InvariantCulture);
                    break;
                default:
                    ValueTextBox.Text = currentValue.ToString("0.##", CultureInfo.InvariantCulture);
                    break;
            }
        }

        /// <summary>
        /// Keeps the value inside the bounds and rounds it to the type's precision. SetCurrentValue
        /// keeps any binding on currentValue in place.
        /// </summary>
        private void setValue(double value)
        {
            value = Math.Max(minValue, Math.Min(maxValue, value));
            switch (valueType)
            {
                case numberValueType.Pixels:
                    value = Math.Round(value);
                    break;
                case numberValueType.Decimal:
                    value = Math.Round(value, 2);
                    break;
                case numberValueType.Percentage:
                    value = Math.Round(value, 4);
                    break;
            }
            SetCurrentValue(CurrentValueProperty, value);
            showValue();
        }

        private double step
        {
            get
            {
                switch (valueType)
                {
                    case numberValueType.Decimal:
                        return 0.1;
                    case numberValueType.Percentage:
                        return 0.01;
                    default:
                        return 1;
                }
            }
        }

        /// <summary>
        /// Reads the typed number, ignoring a '%' sign and taking ',' or '.' as decimal separator.
        /// Text that is no number puts the current value back.
        /// </summary>
        private void commitText()
        {
            string text = Regex.Replace(ValueTextBox.Text, "[^0-9.,-]", "").Replace(',', '.');
            double value;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                showValue();
                return;
            }
            setValue(valueType == numberValueType.Percentage ? value / 100 : value);
        }

        private void ValueTextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            commitText();
        }

        /// <summary>
        /// Enter takes the typed number; the arrow keys step it. Focus moves to this control first,
        /// so listeners of ValueChanged see it focused, as they do after a button step.
        /// </summary>
        private void ValueTextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    Focus();
                    commitText();
                    break;
                case Key.Up:
                    setValue(currentValue + step);
                    e.Handled = true;
                    break;
                case Key.Down:
                    setValue(currentValue - step);
                    e.Handled = true;
                    break;
            }
        }

        private void StepUp(object sender, RoutedEventArgs e)
        {
            Focus();
            setValue(currentValue + step);
        }

        private void StepDown(object sender, RoutedEventArgs e)
        {
            Focus();
            setValue(currentValue - step);
        }
    }
}
