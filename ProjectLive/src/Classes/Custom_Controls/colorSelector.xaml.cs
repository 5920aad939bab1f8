/*
 * Runs a modal color-picking window. Its state is the current color (curColor, with its rgbR,
 * rgbG, rgbB and rgbHex views) plus a separate selectionColor. Pressing or dragging on
 * SelectionRectangle samples the real screen pixel under the cursor into the current color, while
 * the UIElement_ handlers sample into selectionColor only. The R, G and B number inputs and the
 * hex box rebuild the color, and when the input itself has focus they recompute selectionColor
 * through setPreviewColor, which turns an RGB value into a saturated color with one channel at
 * 255. DialogOK or DialogCancel sets DialogResult, after which callers read curColor and rgbHex.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using Project_Live.Annotations;
using Color = System.Windows.Media.Color;
using Point = System.Drawing.Point;
using Vector = System.Windows.Vector;
using TextBox = System.Windows.Controls.TextBox;
using FormsCursor = System.Windows.Forms.Cursor;


namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// Interaction logic for colorSelector.xaml
    /// </summary>
    public partial class colorSelector : Window, INotifyPropertyChanged
    {
        public colorSelector()
        {
            InitializeComponent();
            Color c = new Color()
            {
                A = 255,
                R = 0,
                G = 0,
                B = 0
            };
            setColors(c);
            // Assigned directly, because setPreviewColor applied to black would give white, since
            // all its channels are equal.
            selectionColor = Colors.Red;
        }
        public colorSelector(Color c)
        {
            InitializeComponent();
            setColors(c);
            // Seeds selectionColor from the incoming color, so both pieces of state match it when
            // the window opens.
            setPreviewColor(c);
        }


        /// <summary>
        /// Reads one pixel with GDI+: CopyFromScreen copies the 1×1 area at a screen-coordinate
        /// position into a bitmap, so the result is whatever is rendered there, including other
        /// windows on top.
        /// </summary>
        private static Color GetPixel(Point position)
        {
            using (var screenPixel = new System.Drawing.Bitmap(1, 1))
            {
                using (var graphics = Graphics.FromImage(screenPixel))
                {
                    graphics.CopyFromScreen(position,
                                        new Point(0, 0),
                                        new System.Drawing.Size(1, 1));
                }

                var pixel = screenPixel.GetPixel(0, 0);
                Color c = new Color();
                c.R = pixel.R; c.G = pixel.G; c.B = pixel.B;
                c.A = pixel.A;
                return c;
            }
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, so a caller testing ShowDialog() == true sees
            // no acceptance.
            Close();
        }

        /// <summary>
        /// Backing fields for the channel and hex views, which setColors writes together so they
        /// describe one color. The setters notify on every assignment with no equality check, so
        /// repeated values still raise PropertyChanged.
        /// </summary>
        private byte _rgbR;

        public byte rgbR
        {
            get { return _rgbR; }
            set
            {
                _rgbR = value;
                OnPropertyChanged();
            }
        }

        private byte _rgbG;

        public byte rgbG
        {
            get { return _rgbG; }
            set
            {
                _rgbG = value;
                OnPropertyChanged();
            }
        }

        private byte _rgbB;

        public byte rgbB
        {
            get { return _rgbB; }
            set
            {
                _rgbB = value;
                OnPropertyChanged();
            }
        }

        private string _rgbHex;

        public string rgbHex
        {
            get { return _rgbHex; }
            set
            {
                _rgbHex = value;
                OnPropertyChanged();
            }
        }
        

        /// <summary>
        /// The color the dialog hands back; callers read it together with rgbHex.
        /// </summary>
        private Color _curColor;

        public Color curColor
        {
            get { return _curColor; }
            set
            {
                _curColor = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Saturated color kept apart from curColor; only the constructors, setPreviewColor and the
        /// UIElement_ handlers write it.
        /// </summary>
        private Color _selectionColor;

        public Color selectionColor
        {
            get { return _selectionColor; }
            set
            {
                _selectionColor = value;
                OnPropertyChanged();
            }
        }


        private void SelectionRectangle_OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // FormsCursor.Position is in screen pixels, matching CopyFromScreen, so sampling
                // follows the pointer for as long as the left button is held.
                Color c = GetPixel(FormsCursor.Position);
                setColors(c);
            }
        }

        private void SelectionRectangle_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Focus moves to the rectangle, so if setR, setG, setB or setHex run, they find their
            // sender unfocused and leave selectionColor alone.
            SelectionRectangle.Focus();
            Color c = GetPixel(FormsCursor.Position);
            setColors(c);
            

        }

        private bool isSettingCur;

        private void UIElement_OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Unlike the SelectionRectangle handlers, sampling here changes only
                // selectionColor and not curColor.
                Color c = GetPixel(FormsCursor.Position);
                selectionColor = c;
            }
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            Color c = GetPixel(FormsCursor.Position);
            selectionColor = c;
            
        }

        private void UIElement_OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            isSettingCur = false;
        }

        public void setR(object sender, EventArgs e)
        {
            // Only red comes from the input; green and blue are kept from the current rgbG and
            // rgbB.
            int value = (int)RSelector.currentValue;

            Color c = new Color()
            {
                A = 255,
                R = (byte)value,
                G = rgbG,
                B = rgbB
            };
            setColors(c);
            // setPreviewColor runs only when this input has focus, so a change arriving from
            // elsewhere keeps selectionColor.
            if (((numericUpDown) sender).IsFocused)
            {
                setPreviewColor(c);
            }
        }

        public void setG(object sender, EventArgs e)
        {
            // Same as setR, but for green, with red and blue kept.
            int value = (int)GSelector.currentValue;

            Color c = new Color()
            {
                A = 255,
                R = rgbR,
                G = (byte)value,
                B = rgbB
            };
            setColors(c);
            if (((numericUpDown)sender).IsFocused)
            {
                setPreviewColor(c);
            }
        }

        public void setB(object sender, EventArgs e)
        {
            // Same as setR, but for blue, with red and green kept.
            int value = (int)BSelector.currentValue;

            Color c = new Color()
            {
                A = 255,
                R = rgbR,
                G = rgbG,
                B = (byte)value
            };
            setColors(c);
            if (((numericUpDown)sender).IsFocused)
            {
                setPreviewColor(c);
            }
        }


        /// <summary>
        /// Maps a color to a saturated one with its largest channel at 255 and its smallest at 0,
        /// choosing a branch by how many distinct channel values there are. setValues records that
        /// an earlier branch handled the color, so the general case below is skipped.
        /// </summary>
        private void setPreviewColor(Color c)
        {
            bool setValues = false;
            byte r = c.R;
            byte g = c.G;
            byte b = c.B;

            var numbers = new List<byte>() { r, g, b };

            byte maxValue = numbers.Max();
            // IndexOf returns the first match, so when two channels tie for largest, the earlier
            // of R, G, B wins.
            var maxIndex = numbers.IndexOf(maxValue);

            // Two channels are equal: only the largest becomes 255 and the rest become 0, so (200,
            // 200, 50) gives (255, 0, 0) and (50, 50, 200) gives (0, 0, 255).
            if (numbers.Distinct().Count() == 2)
            {
                setValues = true;
                byte newR = 0;
                byte newG = 0;
                byte newB = 0;

                switch (maxIndex)
                {
                    case 0:
                        newR = 255;
                        break;
                    case 1:
                        newG = 255;
                        break;
                    case 2:
                        newB = 255;
                        break;
                }

                Color col = new Color()
                {
                    A = 255,
                    R = newR,
                    G = newG,
                    B = newB
                };
                selectionColor = col;
            }
            //grey
            else if (numbers.Distinct().Count() == 1)
            {
                
                // All channels are equal, so any grey, black included, maps to opaque white.
                byte d = 255;
                Color col = new Color()
                {
                    A = d,
                    R = d,
                    G = d,
                    B = d
                };
                selectionColor = col;
                setValues = true;
                

            }
            else if (numbers.Contains(255))
            {
                // All three channels are distinct and one is 255: the second largest is kept and
                // the smallest is zeroed, so (255, 128, 30) gives (255, 128, 0).
                setValues = true;
                byte newR = 0;
                byte newG = 0;
                byte newB = 0;

                switch (maxIndex)
                {
                    case 0:
                        newR = 255;
                        
                        break;
                    case 1:
                        newG = 255;
                        break;
                    case 2:
                        newB = 255;
                        break;
                }

                var n = new List<byte>(numbers);
                // Remove drops the single occurrence of the maximum, leaving the other two to
                // choose the second largest from.
                n.Remove(maxValue);
                var sMaxValue = n.Max();
                var sMaxIndex = numbers.IndexOf(sMaxValue);

                switch (sMaxIndex)
                {
                    case 0:
                        newR = sMaxValue;
                        break;
                    case 1:
                        newG = sMaxValue;
                        break;
                    case 2:
                        newB = sMaxValue;
                        break;
                }

                Color col = new Color()
                {
                    A = 255,
                    R = newR,
                    G = newG,
                    B = newB
                };
                selectionColor = col;
                

            }
            

            if (!setValues)
            {
                // General case, with three distinct channels all below 255.
                var n = new List<byte>(numbers);
                n.Remove(maxValue);
                var sMaxValue = n.Max();
                var sMaxIndex = numbers.IndexOf(sMaxValue);


                int maxDiff = 255 - maxValue;
                int sMaxDiff = 255 - sMaxValue;

                maxValue = 255;
                // The largest is raised to 255 and the second largest is lowered by the average of
                // the two distances from 255, using integer division. For (200, 150, 50), maxDiff
                // is 55, sMaxDiff is 105 and avDiff is 80, so 150 becomes 70 and the result is
                // (255, 70, 0).
                int avDiff = ((maxDiff + sMaxDiff)/2);
               
                // A dark color can drop below 0, which stops at 0 instead of wrapping round.
                sMaxValue = (byte) Math.Max(sMaxValue - avDiff, 0);

                byte newR = 0;
                byte newG = 0;
                byte newB = 0;

                // Channels named by neither switch stay 0, which zeroes the smallest.
                switch (maxIndex)
                {
                    case 0:
                        newR = maxValue;
                        break;
                    case 1:
                        newG = maxValue;
                        break;
                    case 2:
                        newB = maxValue;
                        break;
                }

                switch (sMaxIndex)
                {
                    case 0:
                        newR = sMaxValue;
                        break;
                    case 1:
                        newG = sMaxValue;
                        break;
                    case 2:
                        newB = sMaxValue;
                        break;
                }


                Color col = new Color()
                {
                    A = 255,
                    R = newR,
                    G = newG,
                    B = newB
                };
                selectionColor = col;
            }
        }

        public void setHex(object sender, TextChangedEventArgs e)
        {

            // '#' is removed wherever it appears, so "#1A2B3C" parses as 1A2B3C.
            string s = HexSelector.Text.Replace("#", "");

            // Only six hex digits are converted; anything else would make Convert.ToByte throw.
            if (s.Length == 6 && !Regex.IsMatch(s, "[^0-9a-fA-F]"))
            {

                string rHex = s.Substring(0, 2);
                string gHex = s.Substring(2, 2);
                string bHex = s.Substring(4, 2);

                byte rByte = hexToByte(rHex);
                byte gByte = hexToByte(gHex);
                byte bByte = hexToByte(bHex);

                try
                {


                    Color c = new Color() { A = 255, R = rByte, G = gByte, B = bByte };
                    // Updates curColor and the channel views; the hex text drives setPreviewColor
                    // only while the hex box itself has focus.
                    setColors(c);

                    if (((TextBox) sender).IsFocused)
                    {
                        setPreviewColor(c);
                    }
                }
                catch (Exception exception)
                {
                   
                }
            }
            
        }

        private byte hexToByte(string s)
        {
            // Parses one two-digit hex pair, so "3C" gives 60.
            return Convert.ToByte(s, 16);
        }

        private void setColors(Color c)
        {
            // Hex is written first, then the channels, then curColor, each raising its own
            // PropertyChanged. The hex is always six uppercase digits, so (10, 255, 0) gives
            // "0AFF00".
            rgbHex = toHex(c.R) + toHex(c.G) + toHex(c.B);
            rgbR = c.R;
            rgbG = c.G;
            rgbB = c.B;
            curColor = c;

        }

        private string toHex(byte value)
        {
            return value.ToString("X").PadLeft(2, '0');
        }


        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void DialogOK(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it and makes
            // ShowDialog return this value.
            DialogResult = true;
        }

        private void DialogCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Input goes through only if it contains at least one hex digit.
            e.Handled = !Regex.IsMatch(e.Text, "[a-fA-F0-9]");
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {

            // Content that holds no text reads as empty and is refused below.
            String pastedText = (string)e.DataObject.GetData(typeof(string)) ?? "";
            string s = pastedText.Replace("#", "");
            try
            {
                // A paste with no hex digit is cancelled.
                if (!Regex.IsMatch(s, "[a-fA-F0-9]"))
                {
                    e.CancelCommand();

                }

            }
            catch (Exception)
            {

            }

            // Text containing '#' is never pasted as is; the box is replaced with the '#'-free
            // text, which raises TextChanged and reaches setHex.
            if (pastedText.Contains("#"))
            {
                e.CancelCommand();

                HexSelector.Text = s;
            }

        }

        private void Move(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left mouse button down, and it moves the window with the pointer
            // until the button is released.
            DragMove();
        }
    }
}
