/*
 * Pairs font objects with display strings for font pickers. The family item fills both members
 * from either a FontFamily or a name, and the style item builds a label from a typeface's weight,
 * style and stretch.
 */
using System.Windows;
using System.Windows.Media;

namespace Project_Live.Classes.Custom_Controls
{

    public class fontFamilyItem
    {
        public FontFamily fontFamilyFont { get; set; }
        public string fontFamilyStr { get; set; }

        /// <summary>
        /// Leaves both properties null until they are set.
        /// </summary>
        public fontFamilyItem() { }

        public fontFamilyItem(FontFamily font)
        {
            this.fontFamilyFont = font;
            this.fontFamilyStr = font.Source;
        }

        public fontFamilyItem(string font)
        {
            this.fontFamilyStr = font;
            this.fontFamilyFont = new FontFamily(font);
        }

    }

    public class fontStyleItem
    {
        public Typeface typeFace { get; set; }
        public string typeFaceStr { get; set; }

        public fontStyleItem() { }

        public fontStyleItem(Typeface t)
        {
            this.typeFace = t;
            string typeFaceString = "";

            // Weight is always included, while style and stretch are added only when they are not
            // Normal. For example, Bold Italic with normal stretch gives "Bold Italic ", and
            // Normal upright gives "Normal ", both with a trailing space.
            typeFaceString += t.Weight + " ";
            if (t.Style != FontStyles.Normal)
            {
                typeFaceString += t.Style.ToString() + " ";
            }
            if (t.Stretch != FontStretches.Normal)
            {
                typeFaceString += t.Stretch.ToString();
            }

            this.typeFaceStr = typeFaceString;
        }

    }

}
