/*
 * Provides a hex text box with a color preview and a button that opens the colorSelector dialog,
 * and exposes the value as two bindable dependency properties, selectedColor and selectedHex.
 * Every path (constructors, property callbacks, typed or pasted text, and the dialog result) leads
 * into the setColors overloads, which write both properties so they stay in step. A change to
 * either property fires its callback, which calls setColors again. The loop stops because WPF
 * raises a change callback only when the new value differs. Focus and hover handlers swap one
 * border-color resource in MainGrid among application-level brushes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Project_Live.Annotations;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// Interaction logic for colorSelectionTextbox.xaml
    /// </summary>
    public partial class colorSelectionTextbox : UserControl, INotifyPropertyChanged
    {
        public colorSelectionTextbox()
        {
            InitializeComponent();
            setColors(defaultColor);
        }
        public colorSelectionTextbox(Color c)
        {
            InitializeComponent();
            setColors(c);
        }
        public colorSelectionTextbox(string hex)
        {
            InitializeComponent();
            // An invalid hex string makes setColors(string) return without doing anything, so the
            // control keeps the registered defaults, black and "000000".
            setColors(hex);
        }
        /// <summary>
        /// The value is boxed into the metadata when the properties register, so reassigning this
        /// field later changes what the parameterless constructor uses but not the dependency
        /// property default.
        /// </summary>
        public static Color defaultColor = new Color() { A = 255, R = 0, G = 0, B = 0};
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "selectedColor", typeof(Color), typeof(colorSelectionTextbox),
            new PropertyMetadata(defaultColor, (o, e) => ((colorSelectionTextbox)o).propertyChangedColor()));

        public Color selectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        /// <summary>
        /// The default "000000" matches defaultColor, so the two properties agree before anything
        /// is set.
        /// </summary>
        public static readonly DependencyProperty SelectedHexProperty = DependencyProperty.Register(
            "selectedHex", typeof(string), typeof(colorSelectionTextbox),
            new PropertyMetadata("000000", (o, e) => ((colorSelectionTextbox)o).propertyChangedHex()));

        public string selectedHex
        {
            get { return (string)GetValue(SelectedHexProperty); }
            set { SetValue(SelectedHexProperty, value); }
        }

        private void propertyChangedHex()
        {
            setColors(selectedHex);
        }

        private void propertyChangedColor()
        {
            setColors(selectedColor);
        }

        private void setColors(string hex)
        {
            // '#' is stripped wherever it appears and null is treated as empty, so "#1A2B3C" and
            // "1A2B3C" parse alike and null is ignored.
            string s = (hex ?? string.Empty).Replace("#", "");
            
            // Only exactly six hex digits are accepted; anything else returns without changing
            // state, so partly typed text leaves the last valid color in place.
            if (s.Length == 6 && Regex.IsMatch(s, "^[a-fA-F0-9]+$"))
            {
                // Each pair of digits gives one channel: "1A2B3C" yields R 0x1A = 26, G 0x2B = 43
                // and B 0x3C = 60.
                string rHex = s.Substring(0, 2);
                string gHex = s.Substring(2, 2);
                string bHex = s.Substring(4, 2);

                byte rByte = hexToByte(rHex);
                byte gByte = hexToByte(gHex);
                byte bByte = hexToByte(bHex);


                Color c = new Color() { A = 255, R = rByte, G = gByte, B = bByte };
                // The text box is not written here, but when the color actually changes, the
                // selectedColor callback runs setColors(Color), which rewrites the text in
                // uppercase.
                setColors(c, false);
            }
        }

        /// <summary>
        /// Sets both properties, paints PreviewBox and writes the uppercase hex into the text box.
        /// Writing Text raises TextChanged and re-enters setColors(string), which finds the same
        /// values and changes nothing.
        /// </summary>
        private void setColors(Color c)
        {
            selectedColor = c;
            selectedHex = toHex(c.R) + toHex(c.G) + toHex(c.B);

            SolidColorBrush brush = new SolidColorBrush(c);
            PreviewBox.Background = brush;

            HexSelector.Text = toHex(c.R) + toHex(c.G) + toHex(c.B);
        }

        private void setColors(Color c, bool setHex)
        {
            selectedColor = c;
            selectedHex = toHex(c.R) + toHex(c.G) + toHex(c.B);
            
            SolidColorBrush brush = new SolidColorBrush(c);
            if (setHex)
            {
                HexSelector.Text = selectedHex;
            }
        }

        /// <summary>
        /// ToString("X") drops leading zeros, so padding keeps two digits: 10 gives "A", which is
        /// padded to "0A".
        /// </summary>
        private string toHex(byte value)
        {
            return value.ToString("X").PadLeft(2, '0');
        }

        private byte hexToByte(string s)
        {
            // Parses a two-digit pair in base 16, so "FF" gives 255; callers check the digits
            // first, because non-hex text makes this throw.
            return Convert.ToByte(s, 16);
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled blocks the input, which goes through only if it contains
            // at least one hex digit, so a typed 'g' or '#' is refused.
            e.Handled = !Regex.IsMatch(e.Text, "[a-fA-F0-9]");
        }

        private void SetHex(object sender, TextChangedEventArgs e)
        {
            // Every edit re-parses the whole box, and only a complete six-digit value changes the
            // color.
            setColors(HexSelector.Text);
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
           
            String pastedText = (string)e.DataObject.GetData(typeof(string));
            string s = pastedText.Replace("#", "");
            try
            {
                // A paste that contains no hex digit at all is cancelled.
                if (!Regex.IsMatch(s, "[a-fA-F0-9]"))
                {
                    e.CancelCommand();
                    
                }
                
            }
            catch (Exception)
            {
              
            }

            // Text containing '#' is never inserted as is; the whole box is replaced with the
            // '#'-free text, so pasting "#00FF00" sets it to "00FF00", which TextChanged then
            // parses.
            if (pastedText.Contains("#"))
            {
                e.CancelCommand();
                
                HexSelector.Text = s;
            }

        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void SelectColor(object sender, RoutedEventArgs e)
        {
            
            // The dialog starts on the current color. ShowDialog returns bool?, and only an
            // explicit true copies curColor and rgbHex back, so cancelling or closing leaves the
            // control unchanged.
            colorSelector dialog  = new colorSelector(selectedColor);
            
            var result = dialog.ShowDialog();

            if (result == true)
            {
                selectedColor = dialog.curColor;
                selectedHex = dialog.rgbHex;
            }
        }

        /// <summary>
        /// Key of the MainGrid resource that the focus and hover handlers overwrite with
        /// application brushes.
        /// </summary>
        private string _resourceName = "UniversalBorderColor";

        /// <summary>
        /// True while the control has focus; the hover handlers check it, so moving the mouse in or
        /// out does not replace the focused border color.
        /// </summary>
        private bool _isSelected;

        private void ColorSelectionTextbox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            _isSelected = true;
            MainGrid.Resources[_resourceName] = Application.Current.Resources["BorderSelectedColor"];
        }

        private void ColorSelectionTextbox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            _isSelected = false;
            // Losing focus returns to the plain border color even if the mouse is still over the
            // control.
            MainGrid.Resources[_resourceName] = Application.Current.Resources["BorderColor"];
        }

        private void ColorSelectionTextbox_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (_isSelected)
            {
                return;
            }
            MainGrid.Resources[_resourceName] = Application.Current.Resources["BorderHoverColor"];

        }

        private void ColorSelectionTextbox_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (_isSelected)
            {
                return;
            }
            MainGrid.Resources[_resourceName] = Application.Current.Resources["BorderColor"];
        }
    }
}
