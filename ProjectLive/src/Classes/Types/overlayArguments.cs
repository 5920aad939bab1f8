/*
 * Keeps the space-separated flag list the program itself writes, and the registry of known flags
 * with their messages; lookups match a flag name exactly.
 */
using System.Collections.Generic;

namespace Project_Live.Classes.Types
{
    public static class overlayArguments
    {
        public static string currentArguments = "supportsTransformControls ";
        /// <summary>
        /// Its one entry has only a missingMessage, so an overlay whose list lacks the flag gets
        /// the warning and any other overlay gets nothing.
        /// </summary>
        public static List<overlayArgument> arguments = new List<overlayArgument>()
        {
            new overlayArgument("supportsTransformControls"){missingMessage = "Text elements in this overlay may not be positioned correctly in the editor, as this overlay was made in an older version of IxmeRix Studio. If you plan to re-export the overlay, please fix the positioning of the text elements first. If you have already imported your overlay into your streaming software, it will still display correctly.", title = "Your overlay's text may not display correctly"}
        };

        public static void checkArgument(string argName, string argList)
        {
            // Find returns null for an unregistered name, and calling showArgument on that throws
            // NullReferenceException.
            arguments.Find(x => x.argument == argName).showArgument(argList);
        }

        public static overlayArgument getArgumentFromName(string argName)
        {
            return arguments.Find(x => x.argument == argName);
        }
    }
}
