/*
 * Splits an "x,y" coordinate string at its first comma into its two parts; for example, "12,34"
 * gives "12" and "34".
 */
using System;

namespace Project_Live.Classes.Helpers
{
    public class coordHelper
    {
        public string getPosX(string xy)
        {
            try
            {
                return xy.Substring(0, xy.IndexOf(','));
            }
            catch (Exception)
            {
                return "";
            }

        }
        public string getPosY(string xy)
        {
            try
            {
                // With no comma, IndexOf gives -1, so this returns the whole string.
                return xy.Substring(xy.IndexOf(',') + 1);
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
