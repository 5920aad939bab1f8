/*
 * Two alignment enums: ElemAlignment calls its centre value Middle, and TextAlignment calls it
 * Center.
 */
namespace Project_Live.Classes
{
    public class elementAlignment
    {
        public enum ElemAlignment
        {
            Left,
            Middle,
            Right
        }

        public enum TextAlignment
        {
            Left,
            Center,
            Right
        }
    }
}
