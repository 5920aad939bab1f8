/*
 * Holds an x,y margin as doubles, set directly or parsed from "x,y" text.
 */
using System;

namespace Project_Live.Classes.Types
{
    public class elementMargin
    {
        private double _x = 0d;
        private double _y = 0d;
        
        public double x {
            get
            {
                return this._x;
            }
            set
            {
                this._x = value;
            }
        }
        
        public double y
        {
            get
            {
                return this._y;
            }
            set
            {
                this._y = value;
            }
        }

        public elementMargin() {
            
        }
        
        public elementMargin(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Splits at the first comma and converts each side with Convert.ToInt16, e.g. "12,-4"
        /// gives 12 and -4; text without a comma, or a part outside -32768..32767, throws and
        /// leaves both values unchanged.
        /// </summary>
        public void setFromString(string text) {
            short xValue = Convert.ToInt16(text.Substring(0,text.IndexOf(',')));
            short yValue = Convert.ToInt16(text.Substring(text.IndexOf(',')+1));
            this.x = xValue;
            this.y = yValue;
        }
    }
}
