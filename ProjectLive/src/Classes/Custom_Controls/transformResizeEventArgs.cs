/*
 * Carries one resize step: the change in width and height, and the side or corner it came from.
 * The enum numbers the eight compass directions clockwise, from North at 0.
 */
using System;
using System.Linq;

namespace Project_Live.Classes.Custom_Controls
{
    public class transformResizeEventArgs : EventArgs
    {
        public double sizeDeltaX { get; set; }
        public double sizeDeltaY { get; set; }

        /// <summary>
        /// Denotes which side or corner the size change came from - e.g. Top Left or Bottom
        /// </summary>
        public enum ResizeType
        {
            North           = 0,
            NorthEast       = 1,
            East            = 2,
            SouthEast       = 3,
            South           = 4,
            SouthWest       = 5,
            West            = 6,
            NorthWest       = 7
        }

        public ResizeType resizeType { get; set; }

        /// <summary>
        /// Leaves both deltas at 0 and resizeType at North, the enum's zero value.
        /// </summary>
        public transformResizeEventArgs() { }
        public transformResizeEventArgs(double sizeX, double sizeY, ResizeType resizeType)
        {
            this.sizeDeltaX = sizeX;
            this.sizeDeltaY = sizeY;

            this.resizeType = resizeType;
        }
    }
}
