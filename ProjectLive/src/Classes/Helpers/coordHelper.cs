using System;

namespace Project_Live.Classes.Helpers
{
    /// <summary>
    /// Splits an "x,y" string at its first comma.
    /// </summary>
    public class coordHelper
    {
        public string getPosX(string a)
        {
            try
            {
                // With no comma IndexOf gives -1, Substring throws and the result is empty.
                return a.Substring(0, a.IndexOf(','));
            }
            catch (Exception)
            {
                return "";
            }

        }
        public string getPosY(string a)
        {
            try
            {
                // With no comma the whole string comes back as Y.
                return a.Substring(a.IndexOf(',') + 1);
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
