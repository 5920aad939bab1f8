/*
 * Plain data holder for an airport's name and position; the three-argument constructor fills all
 * of them, and the empty one leaves them default.
 */
using System;

namespace Project_Live.Classes.Types
{
    public class airport
    {
        public airport()
        {

        }

        public airport(double _lat, double _long, String _name)
        {
            this.latitude = _lat;
            this.longitude = _long;
            this.airportName = _name;
        }

        public double latitude { get; set; }
        public double longitude { get; set; }
        public string airportName { get; set; }
    }
}
