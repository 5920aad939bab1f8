using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// Maps the stored flight data source to the name the data combo box shows, and back. The
    /// stored key is the field name as flightDataViewModel.sendDataToLocalHost sends it, which
    /// overlayToHtml writes in lower case into the class flightDataSOURCE&lt;key&gt; for the page
    /// script; "none" means the text is not taken from flight data.
    /// </summary>
    public class flightDataConverter : IValueConverter
    {
        private static readonly Dictionary<string, string> keysByName = new Dictionary<string, string>()
        {
            { "None", "none" },
            { "Aircraft Type", "aircraftType" },
            { "Altitude", "altitude" },
            { "Heading", "heading" },
            { "Ground Speed", "groundSpeed" },
            { "Airspeed", "airSpeed" },
            { "Vertical Speed", "vSpeed" },
            { "Latitude", "planeLat" },
            { "Longitude", "planeLong" },
            { "Departure", "dep" },
            { "Arrival", "arr" },
            { "Callsign", "callsign" },
            { "DTG", "dtg" },
            { "Flight Distance", "distance" },
            { "Flight Percentage", "flightPercent" },
            { "ETA", "eta" },
            { "TTG", "ttg" },
            { "Simulator Zulu", "simTime" },
            { "Real Zulu", "realTime" },
            { "FPS", "fps" },
            { "METAR", "metar" }
        };

        /// <summary>
        /// Keys match in any case, since the page only sees them in lower case. An unknown key
        /// shows as "None".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string key = (value ?? "").ToString();
            return keysByName.FirstOrDefault(x => string.Equals(x.Value, key, StringComparison.OrdinalIgnoreCase)).Key ?? "None";
        }

        /// <summary>
        /// A name that is not in the list is stored as "none".
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string key;
            return value != null && keysByName.TryGetValue(value.ToString(), out key) ? key : "none";
        }
    }
}
