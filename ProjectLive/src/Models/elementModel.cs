using System.Collections.Generic;
using System.Globalization;
using Project_Live.Classes;
using Project_Live.Classes.Types;

namespace Project_Live.Models
{
    /// <summary>
    /// One element of an overlay: its name (also its HTML id), its type and its properties, each
    /// kept as the text overlayToHtml writes out.
    /// </summary>
    public class elementModel
    {
        /// <summary>
        /// Background a new landing-rate card shows; the installer writes this image.
        /// </summary>
        public const string defaultLandingImage = "file:///C:\\TORVOLIA Software\\IxmeRix Studio\\landing.png";

        /// <summary>
        /// Font string in fontSelector's "style weight family stretch" layout.
        /// </summary>
        public const string defaultFont = "Normal 400 Arial Normal";

        public string ElementName { get; set; }
        public ElemType ElementType { get; set; }
        public List<elementProperty> properties { get; set; } = new List<elementProperty>();

        public elementModel()
        {
        }

        /// <summary>
        /// A new element with every property elementHelper gives its type, each set to a value
        /// that displays. It is placed at the centre of an overlay of the given size, since
        /// Position is the element's centre.
        /// </summary>
        public elementModel(string name, ElemType type, int overlaySizeX, int overlaySizeY)
        {
            ElementName = name;
            ElementType = type;
            foreach (PropertyType property in new elementHelper().GetElementProperties(type))
            {
                properties.Add(new elementProperty(property, defaultValue(property, type, overlaySizeX, overlaySizeY)));
            }
        }

        /// <summary>
        /// The property's text, or "" when the element does not have it.
        /// </summary>
        public string GetPropertyString(PropertyType type)
        {
            elementProperty property = properties.Find(x => x.PropertyType == type);
            return property?.PropertyValue ?? "";
        }

        /// <summary>
        /// Sets the property's text, adding the property when the element lacks it (an overlay
        /// saved by an older build).
        /// </summary>
        public void SetPropertyString(PropertyType type, string value)
        {
            elementProperty property = properties.Find(x => x.PropertyType == type);
            if (property != null)
            {
                property.PropertyValue = value;
            }
            else
            {
                properties.Add(new elementProperty(type, value));
            }
        }

        /// <summary>
        /// Value a new element of the given type starts with: sizes and positions as "x,y",
        /// colors as RRGGBB, top margins as fractions of the card.
        /// </summary>
        public static string defaultValue(PropertyType property, ElemType type, int overlaySizeX, int overlaySizeY)
        {
            switch (property)
            {
                case PropertyType.Size:
                    return defaultSize(type);
                case PropertyType.Position:
                    return (overlaySizeX / 2).ToString(CultureInfo.InvariantCulture) + "," + (overlaySizeY / 2).ToString(CultureInfo.InvariantCulture);
                case PropertyType.Opacity:
                    return "1";
                case PropertyType.Rotation:
                case PropertyType.TextOutlineThickness:
                    return "0";
                case PropertyType.FontFamily:
                case PropertyType.TopTextFontFamily:
                case PropertyType.LandingRateFontFamily:
                    return defaultFont;
                case PropertyType.FontSize:
                    return "40";
                case PropertyType.TopTextFontSize:
                    return "24";
                case PropertyType.LandingRateFontSize:
                    return "40";
                case PropertyType.ForeColor:
                case PropertyType.TextOutlineColor:
                case PropertyType.BackgroundColor:
                    return "000000";
                case PropertyType.TopTextFontColor:
                case PropertyType.LandingRateFontColor:
                case PropertyType.BarColor:
                    return "FFFFFF";
                case PropertyType.TextAlignment:
                    return elementAlignment.TextAlignment.Left.ToString();
                case PropertyType.IsCustomText:
                case PropertyType.Loop:
                    return "true";
                case PropertyType.FlightDataSource:
                    return "none";
                case PropertyType.Text:
                    return "Text";
                case PropertyType.BackgroundImage:
                    return defaultLandingImage;
                case PropertyType.VisibleDuration:
                    return "5";
                case PropertyType.TopText:
                    return "Landing Rate";
                case PropertyType.TopTextTopMargin:
                    return "0.1";
                case PropertyType.LandingRateText:
                    return " fpm";
                case PropertyType.LandingRateTopMargin:
                    return "0.45";
                default:
                    return "";
            }
        }

        private static string defaultSize(ElemType type)
        {
            switch (type)
            {
                case ElemType.Text:
                    return "400,60";
                case ElemType.BrowserSource:
                    return "800,600";
                case ElemType.LandingRate:
                    return "400,200";
                case ElemType.Media:
                    return "640,360";
                case ElemType.ProgressBar:
                    return "600,20";
                default:
                    return "400,400";
            }
        }
    }
}
