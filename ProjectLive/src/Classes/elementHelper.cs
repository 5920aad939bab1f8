/*
 * Maps each element type to the ordered list of property types it exposes, and sorts property
 * types by how they are applied. GetElementProperties builds a fresh list that starts with the
 * four universal properties and then appends the ones specific to the type. GetIndexFromProperty
 * rebuilds that list to find a property's position, so the order of entries here sets every index.
 * isSetCss separately marks the properties that are not written straight to CSS.
 */
using System;
using System.Collections.Generic;

namespace Project_Live.Classes
{
    public class elementHelper
    {
        /// <summary>
        /// This is the shared prefix of every element's list, so its order fixes indices 0 to 3 for
        /// all types.
        /// </summary>
        public static readonly List<PropertyType> universalPropertyTypes = new List<PropertyType>(new PropertyType[] {
            PropertyType.Size,
            PropertyType.Opacity,
            PropertyType.Position,
            PropertyType.Rotation
        });

        //Certain properties display different values after being saved so
        //need to explicitly tell the component that it is a decimal
        public static List<PropertyType> decimalPropertyTypes = new List<PropertyType>(new PropertyType[] {
            PropertyType.TopTextTopMargin,
            PropertyType.LandingRateTopMargin,
            PropertyType.Opacity,
            PropertyType.Rotation
        });

        //Get associated properties for elements

        public List<PropertyType> GetElementProperties(ElemType type)
        {
            // A new list is built on each call, so callers can change the result without altering
            // the static lists.
            List<PropertyType> AssociatedProperties = new List<PropertyType>();

            foreach (PropertyType Property in universalPropertyTypes)
            {
                AssociatedProperties.Add(Property);
            }

            // An element type with no case below gets only the four universal properties.
            switch (type)
            {
                case ElemType.Text:
                    // For example, Text yields Size, Opacity, Position and Rotation followed by
                    // these ten, so FontFamily lands at index 4 and Text at 13.
                    AssociatedProperties.AddRange(new PropertyType[]
                    {
                        PropertyType.FontFamily,
                        PropertyType.FontSize,
                        PropertyType.ForeColor,
                        PropertyType.TextAlignment,
                        PropertyType.TextOutlineThickness,
                        PropertyType.TextOutlineColor,
                        PropertyType.IsCustomText,
                        PropertyType.FlightDataSource,
                        PropertyType.TextPath,
                        PropertyType.Text
                    });
                    break;

                case ElemType.BrowserSource:
                    AssociatedProperties.Add(PropertyType.BrowserUri);
                    break;

                case ElemType.Image:
                    // Image and Media both place Path at index 4, right after the universal block.
                    AssociatedProperties.Add(PropertyType.Path);
                    break;

                case ElemType.LandingRate:
                    AssociatedProperties.AddRange(new PropertyType[]
                    {
                        PropertyType.BackgroundImage,
                        PropertyType.VisibleDuration,
                        PropertyType.TopText,
                        PropertyType.TopTextTopMargin,
                        PropertyType.TopTextFontFamily,
                        PropertyType.TopTextFontSize,
                        PropertyType.TopTextFontColor,
                        PropertyType.LandingRateText,
                        PropertyType.LandingRateTopMargin,
                        PropertyType.LandingRateFontFamily,
                        PropertyType.LandingRateFontSize,
                        PropertyType.LandingRateFontColor
                    });
                    break;

                case ElemType.Media:
                    AssociatedProperties.AddRange(new PropertyType[]
                    {
                        PropertyType.Path,
                        PropertyType.Loop
                    });
                    break;

                case ElemType.ProgressBar:
                    // ProgressBar ends up with BarColor at index 4 and BackgroundColor at 5.
                    AssociatedProperties.Add(PropertyType.BarColor);
                    AssociatedProperties.Add(PropertyType.BackgroundColor);
                    break;
            }

            return AssociatedProperties;
        }

        public int GetIndexFromProperty(PropertyType property, ElemType type)
        {
            // IndexOf returns -1 when the type does not expose the property, for example
            // BrowserUri on an Image.
            return GetElementProperties(type).IndexOf(property);
        }

        //Determine whether the propertyType is written to css directly
        public bool isSetCss(PropertyType type)
        {
            // The listed properties return false; every other value, including any not named here,
            // returns true.
            switch (type)
            {
                case PropertyType.BackgroundImage:
                case PropertyType.Path:
                case PropertyType.IsCustomText:
                case PropertyType.LandingRateText:
                case PropertyType.Loop:
                case PropertyType.TopText:
                case PropertyType.BrowserUri:
                    return false;

                default:
                    {
                        return true;
                    }
            }
        }
    }
}
