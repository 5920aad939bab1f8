/*
 * Escapes text for HTML, replacing & first so later entities aren't escaped twice; newlines become
 * <br/>.
 */
namespace Project_Live.Classes.Helpers
{
    public static class htmlHelper
    {
        public static string makeTextHtmlFriendly(string text)
        {
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("≤", "&le;").Replace("≥", "&ge;").Replace(System.Environment.NewLine, "<br/>");
        }
    }
}
