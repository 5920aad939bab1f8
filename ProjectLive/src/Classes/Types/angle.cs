/*
 * Holds an angle value with its unit, which is Degrees unless given, and converts it to a fraction
 * of a full turn.
 */
using System;

namespace Project_Live.Classes.Types
{
    public class angle
    {
        public angle()
        {
            this.type = angleType.Degrees;
        }
        public angle(double value)
        {
            this.value = value;
            this.type = angleType.Degrees;
        }
        public angle(double value, angleType type)
        {
            this.value = value;
            this.type = type;
        }

        public double value { get; set; }
        public angleType type { get; set; }

        /// <summary>
        /// Divides by 360 for degrees or by 2π for radians, so 90 degrees gives 0.25 and π radians
        /// gives 0.5; values past a full turn give more than 1, and negative values give negative
        /// fractions.
        /// </summary>
        public double getRevolutionFraction()
        {
            double perc = 0;
            switch (type)
            {
                case angleType.Degrees:
                    perc = value / 360;
                    break;
                case angleType.Radians:
                    double fullRevolution = 2 * Math.PI;
                    perc = value / fullRevolution;
                    break;


            }
            return perc;
        }

        public enum angleType
        {
           Degrees, Radians
        }
    }
}
