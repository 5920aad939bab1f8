/*
 * Describes one flag an overlay may carry, with the text to give depending on whether the flag
 * appears in an overlay's argument list. showArgument shows that text in a message box, and
 * generateMessage returns it instead.
 */
using System;
using System.Linq;
using System.Windows;

namespace Project_Live.Classes.Types
{
    public class overlayArgument
    {
        public overlayArgument()
        {
            
        }

        public overlayArgument(string arg)
        {
            this.argument = arg;
        }




        public string argument { get; set; }
        public string title { get; set; }
        public string presentMessage { get; set; }
        public string missingMessage { get; set; }




        public void showArgument(string argumentList)
        {
            // Presence is a substring test, so "supportsTransformControls" is found in
            // "supportsTransformControls "; a null or empty list counts as missing.
            var isPresent = (!string.IsNullOrEmpty(argumentList) && argumentList.Contains(argument));


            if (isPresent && !string.IsNullOrEmpty(presentMessage))
            {
                MessageBox.Show(presentMessage);
              }
            else if (!isPresent && !string.IsNullOrEmpty(missingMessage))
            {
                MessageBox.Show(missingMessage);
            }
        }

        public string generateMessage(string argumentList)
        {
            var isPresent = (!string.IsNullOrEmpty(argumentList) && argumentList.Contains(argument));


            if (isPresent && !string.IsNullOrEmpty(presentMessage))
            {
                return presentMessage;
            }
            else if (!isPresent && !string.IsNullOrEmpty(missingMessage))
            {
                return missingMessage;
            }
            // Null when the matching message is unset, for example a present flag with no
            // presentMessage.
            return null;
        }
    }
}
