/*
 * Holds an x,y position as doubles, set directly or parsed from "x,y" text where each part must
 * fit in a short.
 */
using System;

namespace Project_Live.Classes.Types
{
    public class elementPosition
    {
        private double _x = 0d;
        private double _y = 0d;
        
        public double x
        {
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
        public elementPosition() { }
        public elementPosition(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Conversion failures are swallowed and leave both values unchanged, e.g. "1,2,3" fails on
        /// "2,3"; a missing comma still throws, because the Substring calls sit outside the try.
        /// </summary>
        public void setFromString(string text) {
            int xValue;
            int yValue;
            string xText = text.Substring(0,text.IndexOf(','));
            string yText = text.Substring(text.IndexOf(',')+1);
            try {
                 xValue = Convert.ToInt16(xText);
                 yValue = Convert.ToInt16(yText);
            } catch (Exception) {
                return;
            }
            this.x = xValue;
            this.y = yValue;
        }
    }
}
