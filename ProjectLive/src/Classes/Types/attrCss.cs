/*
 * Pairs a CSS style string with an attribute string, both unset by default.
 */
namespace Project_Live.Classes.Types
{
    public class attrCss
    {
        public attrCss()
        {
        }

        public string Styles { get; set; }
        public string Attributes { get; set; }
    }
}
