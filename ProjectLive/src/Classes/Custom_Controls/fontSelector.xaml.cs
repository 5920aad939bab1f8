/*
 * Lets the user pick a font family and one of its typefaces, then turns the choice into a
 * space-separated string of style, OpenType weight, family and stretch. The string constructor
 * parses such a string back into selectedItem and selectedStyle, and OnLoad then fills the family
 * list and restores that selection. Choosing a family reloads fontStyles from that family's
 * typefaces. Choosing a typeface updates the current* properties and fontCssFormat.
 * permFontFamilies keeps the full list, while fontFamilies holds the filtered view that is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Project_Live.Annotations;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// Interaction logic for fontSelector.xaml
    /// </summary>
    public partial class fontSelector : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Full, unfiltered family list; Filter always searches this one, so narrowing and then
        /// widening the filter text never loses families.
        /// </summary>
        public List<fontFamilyItem> permFontFamilies { get; set; }
        /// <summary>
        /// List the family list shows; Filter replaces it with a new list, and the setter raises
        /// the change so listeners reload.
        /// </summary>
        public List<fontFamilyItem> fontFamilies
        {
            get { return _fontFamilies; }
            set { _fontFamilies = value; OnPropertyChanged("fontFamilies"); }
        }

        /// <summary>
        /// Typefaces of the chosen family, rebuilt by SelectedFontChanged each time the family
        /// changes.
        /// </summary>
        public List<fontStyleItem> fontStyles
        {
            get { return _fontStyles; }
            set { _fontStyles = value; OnPropertyChanged("fontStyles"); }
        }
        #region font properties over time
        private List<fontFamilyItem> _fontFamilies;
        private List<fontStyleItem> _fontStyles;
        private FontFamily _currentFont;
        private FontWeight _currentFontWeight;
        private FontStretch _currentFontStretch;
        private FontStyle _currentFontStyle;
        public FontFamily currentFont
        {
            get { return _currentFont; }
            set { _currentFont = value; OnPropertyChanged("currentFont"); }
        }
        public FontWeight currentFontWeight
        {
            get { return _currentFontWeight; }
            set { _currentFontWeight = value; OnPropertyChanged("currentFontWeight"); }
        }
        public FontStretch currentFontStretch
        {
            get { return _currentFontStretch; }
            set { _currentFontStretch = value; OnPropertyChanged("currentFontStretch"); }

        }
        public FontStyle currentFontStyle
        {

            get { return _currentFontStyle; }
            set { _currentFontStyle = value; OnPropertyChanged("currentFontStyle"); }

        }
        
        /// <summary>
        /// Result string such as Italic 700 'Times New Roman' Normal; within this class it is
        /// assigned only in StyleChanged, so it stays null until a typeface is chosen.
        /// </summary>
        public string fontCssFormat { get; set; }
        #endregion

        public fontFamilyItem selectedItem { get; set; }
        public fontStyleItem selectedStyle { get; set; }
        public fontSelector()
        {
            InitializeComponent();
           
        }

        public fontSelector(string css)
        {
            InitializeComponent();
            // Each token is either a quoted run kept whole or a run of non-space characters, so
            // Normal 400 'Segoe UI' Normal yields Normal, 400, 'Segoe UI' and Normal; the order is
            // style, weight, family, stretch, matching what StyleChanged writes.
            List<string> elements = Regex.Matches(css, @"['].+?[']|[^ ]+").Cast<Match>().Select(m => m.Value).ToList();
            string family = elements[2].Replace("'", "");
            string weight = elements[1];
            string style = elements[0];
            string stretch = elements[3];

            // Building the full typeface checks every part; if any converter or constructor
            // rejects a value, both selections fall back to Arial with normal style, weight and
            // stretch.
            try
            {
                FontFamily fontFamTest = new FontFamily(family);
                FontStyle fontSTest = (FontStyle)new FontStyleConverter().ConvertFromString(style);
                FontWeight fontWTest = (FontWeight)new FontWeightConverter().ConvertFromString(weight);
                FontStretch fontStretchTest = (FontStretch)new FontStretchConverter().ConvertFromString(stretch);
                Typeface fontTypeFaceTest = new Typeface(fontFamTest, fontSTest, fontWTest, fontStretchTest);



                fontFamilyItem fI = new fontFamilyItem(family);
                fontStyleItem fS = new fontStyleItem(fontTypeFaceTest);
                selectedItem = fI;
                selectedStyle = fS;
            }
            catch (Exception)
            {
                selectedItem = new fontFamilyItem("Arial");
                selectedStyle = new fontStyleItem(new Typeface(new FontFamily("Arial"),FontStyles.Normal, FontWeights.Normal, FontStretches.Normal));
            }
        }

        private void DialogOK(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void DialogCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // With the performance setting off, the list switches to the template resource that
            // renders each name in its own font; otherwise the XAML template stays.
            if (!Properties.Settings.Default.ImprovedFontPerformance)
            {
                FontListBox.ItemTemplate = (DataTemplate)FontListBox.FindResource("FontFamilyDataTemplateWithFont");
            }
            var fonts = getFonts();
            fontFamilies = fonts;
            // Both properties hold the same list instance until Filter replaces fontFamilies.
            permFontFamilies =fonts;
            // The parameterless constructor sets no selection, so there is nothing to restore.
            if (selectedItem == null)
            {
                return;
            }

            currentFont = selectedItem.fontFamilyFont;
            currentFontStyle = selectedStyle.typeFace.Style;
            currentFontWeight = selectedStyle.typeFace.Weight;
            currentFontStretch = selectedStyle.typeFace.Stretch;
            

            // Case-insensitive lookup of the saved family name; it gives -1 when that family is
            // not installed, and the list is then left without a selection.
            int indexOfFont = fonts.ConvertAll(d => d.fontFamilyStr.ToLower()).IndexOf(selectedItem.fontFamilyStr.ToLower());
            if (indexOfFont >= 0)
            {
                FontListBox.SelectedIndex = indexOfFont;
                FontListBox.ScrollIntoView(fontFamilies[indexOfFont]);
            }

            // This index is taken from a fresh getStyles list, whose typeface order matches the
            // fontStyles list that SelectedFontChanged builds. Setting it after the family
            // selection replaces the 0 chosen there, and -1 clears the style selection when the
            // saved typeface is absent.
            int styleIndex = getStyles(currentFont).ConvertAll(d => d.typeFaceStr.ToLower()).IndexOf(selectedStyle.typeFaceStr.ToLower());
            StyleListBox.SelectedIndex = styleIndex;
        }

        /// <summary>
        /// gets all available fonts
        /// </summary>
        /// <returns>list of font families</returns>
        private List<fontFamilyItem> getFonts()
        {
            
            var fonts = new List<fontFamilyItem>();
            foreach (FontFamily fontFamily in Fonts.SystemFontFamilies)
            {

                // Skips the four composite Global families so only named installed families
                // appear.
                if (fontFamily.Source != "Global Sans Serif" && fontFamily.Source != "Global Serif" &&
                    fontFamily.Source != "Global User Interface" && fontFamily.Source != "Global Monospace")
                {
                    fonts.Add(new fontFamilyItem(fontFamily));
                }
                
            }

            return fonts;
        }

        /// <summary>
        /// sets fonts to codebehind
        /// </summary>
        /// <param name="fonts"></param>
        private void setFonts(List<fontFamilyItem> fonts)
        {
            // Repeats the restore steps from the end of OnLoad, but for a list the caller
            // supplies.
            fontFamilies = fonts;
            permFontFamilies = fonts;
            if (selectedItem == null)
            {
                return;
            }

            currentFont = selectedItem.fontFamilyFont;
            currentFontStyle = selectedStyle.typeFace.Style;
            currentFontWeight = selectedStyle.typeFace.Weight;
            currentFontStretch = selectedStyle.typeFace.Stretch;


            int indexOfFont = fonts.ConvertAll(d => d.fontFamilyStr.ToLower()).IndexOf(selectedItem.fontFamilyStr.ToLower());
            FontListBox.SelectedIndex = indexOfFont;
            FontListBox.ScrollIntoView(FontListBox.Items[indexOfFont]);

            int styleIndex = getStyles(currentFont).ConvertAll(d => d.typeFaceStr.ToLower()).IndexOf(selectedStyle.typeFaceStr.ToLower());
            StyleListBox.SelectedIndex = styleIndex;
        }


        /// <summary>
        /// gets available style(s) for specified font family
        /// </summary>
        /// <param name="font"></param>
        /// <returns>list of font styles</returns>
        private List<fontStyleItem> getStyles(FontFamily font)
        {
            var styles = new List<fontStyleItem>();

            // Adds one item per typeface, in the order GetTypefaces returns them; the style-index
            // lookups depend on this order staying the same between calls.
            foreach (Typeface typeface in font.GetTypefaces())
            {
                var fsi = new fontStyleItem(typeface);
                styles.Add(fsi);
            }

            return styles; 
        }
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void SelectedFontChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // AddedItems is empty when the selection is cleared, such as after Filter swaps
                // the list; the index then throws and the empty catch ignores it.
                var fontItem = (fontFamilyItem)e.AddedItems[0];
                fontStyles = getStyles(fontItem.fontFamilyFont);
                currentFont = fontItem.fontFamilyFont;

                // Every newly chosen family starts at its first typeface.
                StyleListBox.SelectedIndex = 0;
            }
            catch (Exception)
            {

            }
        }

        private void StyleChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var styleItem = (fontStyleItem)e.AddedItems[0];
                // Style, weight and stretch are copied from the typeface so the current*
                // properties describe the chosen face.
                var fontStyle = styleItem.typeFace.Style;
                var fontWeight = styleItem.typeFace.Weight;
                var fontStretch = styleItem.typeFace.Stretch;

                currentFontStyle = fontStyle;
                currentFontWeight = fontWeight;
                currentFontStretch = fontStretch;

                // Family names containing spaces are wrapped in single quotes so the constructor's
                // regex reads them as one token; for example, Normal style, Bold weight and Segoe
                // UI become Normal 700 'Segoe UI' Normal.
                if (!(currentFont.Source.Contains(" ")))
                {
                    fontCssFormat = $"{fontStyle} {fontWeight.ToOpenTypeWeight()} {currentFont.Source} " + fontStretch;
                }
                else
                {
                    fontCssFormat = $"{fontStyle} {fontWeight.ToOpenTypeWeight()} '{currentFont.Source}' " + fontStretch;
                }

            }
            catch (Exception)
            {
                //this just happens when a font is not available for the OS
            }
        }

        private void Filter(object sender, TextChangedEventArgs e)
        {
            try
            {
                string input = FilterTextBox.Text;
                // Case-insensitive substring match, so an empty filter matches every family and
                // restores the full list. Before OnLoad runs, permFontFamilies is null, and the
                // resulting exception is swallowed.
                var filtered = permFontFamilies.Where(s => s.fontFamilyStr.ToLower().Contains(input.ToLower())).ToList();
                fontFamilies = filtered;
            }
            catch (Exception)
            {
           
            }
           
        }
    }
}
