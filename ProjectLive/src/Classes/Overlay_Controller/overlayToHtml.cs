/*
 * Turns a list of element models into one HTML page string. Each element becomes a tag chosen by
 * its type, and generateStylesAttr splits its properties into a CSS rule keyed on the element id
 * or into attributes on that tag. The rules, the base styles and the script read at construction
 * are joined into the head. For final pages, image, video and landing-card files are copied into
 * an Assets folder beside the page, and the copied names are used as relative sources. The outline
 * fields are instance state shared by generateStylesAttr, generateStyle and getTextOutline, so one
 * instance should style one element at a time.
 */
using Project_Live.Classes.Helpers;
using Project_Live.Classes.Types;
using Project_Live.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Project_Live.Classes.Overlay_Controller
{
    /// <summary>
    /// Builds one complete HTML page for an overlay: per-element markup, one CSS rule per element
    /// id, and the runtime script.
    /// </summary>
    public class overlayToHtml
    {

        /// <summary>
        /// Replace returns a new string, so the server address is put into a copy on each
        /// conversion and this text keeps the original address.
        /// </summary>
        public string script { get; set; }
        /// <summary>
        /// Set from isFinal at the start of every conversion.
        /// </summary>
        private bool _isFinal;
        /// <summary>
        /// Returns its input unchanged.
        /// </summary>
        public string toPeriodDecimal(string param)
        {
            return param;
        }

        /// <summary>
        /// File.ReadAllText throws when the script file is missing, so no instance can be built
        /// without it.
        /// </summary>
        public overlayToHtml()
        {
            // Read once per instance; pages built later reuse this text.
            this.script = File.ReadAllText("C:\\TORVOLIA Software\\IxmeRix Studio\\Preview\\projectlive.js", System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Each opener is left unclosed so every case can append its class, id and attributes
        /// before finishing with "&gt;" or "/&gt;"; landing cards and progress bars both start with
        /// a div.
        /// </summary>
        string _paragraph = "<span";
        const string _paragraphClose = "</span>";
        string _image = "<img";
        string _media = "<video";
        const string _mediaClose = "</video>";
        string _browser = "<iframe frameborder=\"0\"";
        const string _browserClose = "</iframe>";
        string _landing = "<div";
        const string _landingClose = "</div>";
        string _progress = "<div";
        const string _progressClose = "</div>";
        private readonly string newLine = Environment.NewLine;
        private  readonly string tab = "    ";


        /// <summary>
        /// Empty and readonly, so the css variable in convertOverlayToHtml starts empty.
        /// </summary>
        private readonly string globalStyles = "";
        /// <summary>
        /// The outline values of the element being styled; generateStylesAttr clears them for each
        /// element.
        /// </summary>
        string outlineThickness = "";
        string outlineColor = "";

        /// <summary>
        /// Final pages copy media into overlayPath\Assets and use relative paths; previews point
        /// straight at the source files.
        /// </summary>
        public string convertOverlayToHtml(List<elementModel> elements, int selectedElementIndex, String overlayPath, bool isFinal, bool isInstant = false, int refreshKey = 0)
        {
            _isFinal = isFinal;
            // Head and body are built in separate strings during one pass over the elements, then
            // joined in order at the end.
            var _html = "<!DOCTYPE html>" + newLine + "    <html>" + newLine;
            var _body = "";
            if (isFinal)
            {
                // Final pages get the body id "isFinal" and previews get "isNotFinal"; the instant
                // attributes go inside this still-open tag before ">" is added, so refreshKey 7
                // gives data-refresh-key=7.
                _body = "<body class=\"projectLiveBody\" id=\"isFinal\" ";
                if (isInstant)
                {
                    // Instant pages carry the refresh key so the script can compare it with
                    // overlay/refreshkey.
                    _body += String.Format("data-is-instant=\"true\" data-refresh-key={0}", refreshKey);
                }
                _body += ">";
            }
            else
            {
                _body = "<body class=\"projectLiveBody\" id=\"isNotFinal\">";
            }
                      

            // The style tag stays open while each element's rule is appended; it is closed after
            // the base styles.
            var _style = "<head>" + newLine + tab + "<style>";
            // The page is fixed at 1920 by 1080 with overflow hidden, so positions are in pixels
            // on that canvas.
            var _baseStyles = ".projectLiveText { vertical-align: middle; } .DONOTCHANGETHIS {position: fixed;} .projectLiveLandingImage, .projectLiveLanding {width:inherit;height:inherit;} .relativePosition{position: relative;} .centeredText{width:100%; text-align:center;} .absolutePosition{position: absolute;} .easeTransition {transition: all 0.5s ease;} body {height:1080px;width:1920px;overflow:hidden;}";


          

            
            

            var css = globalStyles;
            // The element's index is used three ways: to match the selection, to compute the
            // z-index and to prefix copied asset names.
            foreach (var item in elements)
            {
                var elementName = item.ElementName;
                var elementType = item.ElementType;
                // IndexOf gives the first equal item, so a list holding the same element twice
                // gets the first one's index for both.
                var i = elements.IndexOf(item);
                var styles = new attrCss();
                // Both branches call the same method and differ only in the selected flag.
                if (i == selectedElementIndex)
                {
                    styles = generateStylesAttr(elementName, elementType, item, i, true);
                }
                else
                {
                    styles = generateStylesAttr(elementName, elementType, item, i, false);
                }
                var htmlElement = "";
                
                // A type with no case here leaves htmlElement empty, but its CSS rule is still
                // added below.
                switch (elementType)
                {
                    case ElemType.Text:
                        {
                            // Plain or custom text is written into the span; otherwise the span
                            // stays empty and a class carries the flight-data source for the
                            // script to fill.
                            if (item.GetPropertyString(PropertyType.FlightDataSource).ToLower() == "none" || item.GetPropertyString(PropertyType.IsCustomText).ToLower() == "true")
                            {




                                // Only the Text property is written into the span, and it first
                                // goes through htmlHelper.makeTextHtmlFriendly.
                                htmlElement = _paragraph + " class=\"projectLiveText DONOTCHANGETHIS\" id=\"" + elementName + "\"" + styles.Attributes + ">" + htmlHelper.makeTextHtmlFriendly(item.GetPropertyString(PropertyType.Text)) + _paragraphClose;
                            }
                            else
                            {
                                // The source name is lower-cased into the class, so a
                                // FlightDataSource of "Altitude" gives the class
                                // "flightDataSOURCEaltitude".
                                htmlElement = _paragraph + " class=\"projectLiveText flightDataSOURCE" + item.GetPropertyString(PropertyType.FlightDataSource).ToLower() + " DONOTCHANGETHIS\" id=\"" + elementName + "\"" + styles.Attributes + ">" + _paragraphClose;
                            }
                            break;
                            
                        }
                    case ElemType.Image:
                        if (isFinal)
                        {
                            var savePath = overlayPath + "\\Assets";
                            if (!Directory.Exists(savePath))
                            {
                                Directory.CreateDirectory(savePath);
                            }
                            string originalPath = (item.GetPropertyString(PropertyType.Path)).Replace("file:///", "");
                            string fileName = originalPath.Substring(originalPath.LastIndexOf('\\') + 1);
                            // If the source file is missing, nothing is copied, but the tag still
                            // points at the Assets name.
                            if (File.Exists(originalPath))
                            {
                                // Copied names are prefixed with the element index so two source
                                // files with the same name do not overwrite each other.
                                File.Copy(originalPath, savePath + "\\" + i.ToString() + fileName, true);
                            }

                            htmlElement = _image + " class=\"projectLiveImage DONOTCHANGETHIS\" id=\"" + elementName + "\" " + styles.Attributes + " src=\"Assets\\" + i + fileName + "\" />";
                        }
                        else
                        {
                            // Previews use the Path property as stored, prefix and all, so the
                            // page loads the source file in place.
                            htmlElement = _image + " class=\"projectLiveImage DONOTCHANGETHIS\" id=\"" + elementName + "\" " + styles.Attributes + " src=\"" + item.GetPropertyString(PropertyType.Path) + "\" />";
                        }
                        break;
                    case ElemType.Media:
                        if (isFinal)
                        {
                            string savePath = overlayPath + "\\Assets";
                            // Directory.CreateDirectory does nothing when the folder already
                            // exists, so no existence check is needed here.
                            Directory.CreateDirectory(savePath);

                            var originalPath = (item.GetPropertyString(PropertyType.Path)).Replace("file:///", "");
                            var fileName = originalPath.Substring(originalPath.LastIndexOf('\\') + 1);
                            if (File.Exists(originalPath))
                            {
                                File.Copy(originalPath, savePath + "\\" + i + fileName, true);
                            }
                            // No loop attribute is set in this case; it reaches the video tag
                            // through styles.Attributes when the Loop property is "true".
                            htmlElement = _media + " class=\"projectLiveMedia DONOTCHANGETHIS\" id=\"" + elementName + "\" " + styles.Attributes + " src=\"Assets\\" + i + fileName + "\">" + _mediaClose;
                        }
                        else
                        {
                            htmlElement = _media + " class=\"projectLiveMedia DONOTCHANGETHIS\" id=\"" + elementName + "\" " + styles.Attributes + " src=\"" + item.GetPropertyString(PropertyType.Path) + "\">" + _mediaClose;
                        }
                        break;
                    case ElemType.BrowserSource:
                        // The iframe's src is not written here; it comes from the BrowserUri
                        // property through generateAttribute, inside styles.Attributes.
                        htmlElement = _browser + " class=\"projectLiveBrowserSource DONOTCHANGETHIS\" id=\"" + elementName + "\" " + styles.Attributes + ">" + _browserClose;
                        break;
                    case ElemType.LandingRate:
                        {
                            if (isFinal)
                            {
                                string savePath = overlayPath + "\\Assets";
                                if (!Directory.Exists(savePath))
                                {
                                    Directory.CreateDirectory(savePath);
                                }
                                // The card's picture comes from the BackgroundImage property and
                                // is copied and renamed with the index prefix, just as in the
                                // image case.
                                string originalPath2 = item.GetPropertyString(PropertyType.BackgroundImage);
                                originalPath2 = originalPath2.Replace("file:///", "");
                                string fileName = originalPath2.Substring(originalPath2.LastIndexOf('\\') + 1);
                                if (File.Exists(originalPath2))
                                {
                                    File.Copy(originalPath2, savePath + "\\" + i + fileName, true);
                                }
                                // The inner div's id holds the visible duration, not a name.
                                htmlElement = _landing + " class=\"DONOTCHANGETHIS\" id=\"" + elementName + "\"" + styles.Attributes + ">" +
                                                          "<div class=\"projectLiveLanding relativePosition\" id=\"" + item.GetPropertyString(PropertyType.VisibleDuration) + "\">" + newLine +
                                                          tab + "<img class=\"projectLiveLandingImage absolutePosition\" id=\"" + elementName + "LandingRateImage\" src=\"Assets\\" + i + fileName + "\" />" + newLine +
                                                          tab + "<p class=\"projectLiveLandingTextTop absolutePosition centeredText\" style=\"" + 
                                                                fontFamilyStyle(item.GetPropertyString(PropertyType.TopTextFontFamily)) + ";" + 
                                                                fontColorStyle(item.GetPropertyString(PropertyType.TopTextFontColor)) + ";" + 
                                                                fontSizeStyle(item.GetPropertyString(PropertyType.TopTextFontSize)) + ";" + 
                                                                topStyle(toPeriodDecimal(item.GetPropertyString(PropertyType.TopTextTopMargin))) +
                                                                ";\" id=\"" + elementName + "LandingRateTextTop\" >" + item.GetPropertyString(PropertyType.TopText) + "</p>" + newLine +
                                                          tab + "<p class=\"projectLiveLandingTextBottom absolutePosition centeredText\" style=\"" + 
                                                                fontFamilyStyle(item.GetPropertyString(PropertyType.LandingRateFontFamily)) + ";" + 
                                                                fontColorStyle(item.GetPropertyString(PropertyType.LandingRateFontColor)) + ";" + 
                                                                fontSizeStyle(item.GetPropertyString(PropertyType.LandingRateFontSize)) + ";" + 
                                                                topStyle(toPeriodDecimal(item.GetPropertyString(PropertyType.LandingRateTopMargin))) +
                                                                ";\" id=\"" + elementName + "LandingRateTextBottom\" >" + item.GetPropertyString(PropertyType.LandingRateText) + "</p>" +
                                                          "</div>" + _landingClose;
                            }

                            else
                            {
                                // Preview cards have the same markup as final ones, except that
                                // the image points at the stored BackgroundImage value;
                                // fontFamilyStyle still needs three tokens in both font-family
                                // values, or building the card throws.
                                htmlElement = _landing + " class=\"DONOTCHANGETHIS\" id=\"" + elementName + "\"" + styles.Attributes + ">" +
                                                "<div class=\"projectLiveLanding relativePosition\" id=\"" + item.GetPropertyString(PropertyType.VisibleDuration) + "\">" + newLine +
                                                tab + "<img class=\"projectLiveLandingImage absolutePosition\" id=\"" + elementName + "LandingRateImage\" src=\"" + item.GetPropertyString(PropertyType.BackgroundImage) + "\" />" + newLine +
                                                tab + "<p class=\"projectLiveLandingTextTop absolutePosition centeredText\" style=\"" + fontFamilyStyle(item.GetPropertyString(PropertyType.TopTextFontFamily)) + ";" + fontColorStyle(item.GetPropertyString(PropertyType.TopTextFontColor)) + ";" + fontSizeStyle(item.GetPropertyString(PropertyType.TopTextFontSize)) + ";" + topStyle(item.GetPropertyString(PropertyType.TopTextTopMargin)) + ";\" id=\"" + elementName + "LandingRateTextTop\" >" + item.GetPropertyString(PropertyType.TopText) + "</p>" + newLine +
                                                tab + "<p class=\"projectLiveLandingTextBottom absolutePosition centeredText\" style=\"" + fontFamilyStyle(item.GetPropertyString(PropertyType.LandingRateFontFamily)) + ";" + fontColorStyle(item.GetPropertyString(PropertyType.LandingRateFontColor)) + ";" + fontSizeStyle(item.GetPropertyString(PropertyType.LandingRateFontSize)) + ";" + topStyle(item.GetPropertyString(PropertyType.LandingRateTopMargin)) + ";\" id=\"" + elementName + "LandingRateTextBottom\" >" + item.GetPropertyString(PropertyType.LandingRateText) + "</p>" +
                                             "</div>" + _landingClose;
                            }

                            break;
                        }
                    case ElemType.ProgressBar:
                        // The outer div takes its size and position from the element's CSS rule.
                        // The inner front div fills the full height in BarColor, which is stored
                        // without '#', and gets no width here. Its easeTransition class makes
                        // later style changes animate over 0.5 s.
                        htmlElement = _progress + " class=\"projectLiveProgress DONOTCHANGETHIS\" id=\"" + elementName + "\"" + styles.Attributes + ">" + newLine +
                                        tab + "<div class=\"projectLiveProgressFront relativePosition easeTransition\" id=\"" + elementName + "ProgressFront\" style=\"height:100%;background-color:#" +
                                             item.GetPropertyString(PropertyType.BarColor) + ";\"></div>" + newLine + _progressClose;
                        break;
  
                }
                // Tags follow list order in the body; which element lies on top is decided by the
                // z-index in each rule, not by this order.
                _body = _body + newLine + htmlElement;
                // The element's rule is added even when its tag is empty.
                _style = _style + newLine + styles.Styles;
            }

            // The script's built-in localhost:80 address is replaced by the current server
            // address.
            var _replacedScript = script.Replace("'http://localhost:80", "'" + globalFields.getServerIP());
            // The base styles follow the element rules, but the element rules use id selectors,
            // which outrank the base class rules whatever their order.
            _body = _body + "</body>";
            // The script is placed in the head, after the closing style tag.
            _style = _style + _baseStyles + "</style>" + " <script type=\"text/javascript\" charset=\"UTF - 8\">" + _replacedScript + "</script>";
            _html = _html + _style + newLine + _body + "</html>";

            
            return _html;
        }

        /// <summary>
        /// Margin is a fraction of the card: "0.25" gives "top: 25%".
        /// </summary>
        string topStyle(string margin)
        {
            // Parsing uses the invariant culture, so the decimal separator must be a period: "0.5"
            // gives "top: 50%". Text that is not a number throws, and the exception passes out of
            // convertOverlayToHtml.
            return "top: " + (Convert.ToDouble(margin, System.Globalization.CultureInfo.InvariantCulture) * 100).ToString(System.Globalization.CultureInfo.InvariantCulture) + "%";
        }

        /// <summary>
        /// Elements earlier in the list get higher z-index: index 0 gives 1000 and index 5 gives
        /// 995.
        /// </summary>
        public attrCss generateStylesAttr(string elementName, ElemType elementType, elementModel element, int index, bool isSelected)
        {
            // Nothing caps the index, so an element at index 1200 gets a z-index of -200.
            int zIndex = 1000 - index;
            // The selector is the element name, which is the same value written as the tag's id.
            var _style = "#" + elementName + "{" + newLine + tab + "z-index: " + zIndex + ";" + newLine + tab;

            // Whether a property becomes CSS or an attribute is decided solely by
            // elementHelper.isSetCss.
            elementHelper elementHelper = new elementHelper();

            String stylesTemp = "";
            String attributesTemp = "";
            // Cleared so that an element with only an outline thickness does not pick up the
            // previous element's color.
            outlineThickness = "";
            outlineColor = "";
            // Properties are handled in list order. Where two of them write the same CSS property,
            // the later declaration wins; for example, Margin and Alignment "middle" both set
            // margin.
            foreach (var item in element.properties)
            {
                var _propertyStyle = "";
                var _propertyAttr = "";
                var _propertyType = item.PropertyType;
                var _propertyValue = item.PropertyValue;
                // Each property goes either into the element's CSS rule or into its tag as an
                // attribute, never both.
                if (elementHelper.isSetCss(_propertyType))
                {
                    _propertyStyle = generateStyle(_propertyType, _propertyValue);
                    stylesTemp = stylesTemp + _propertyStyle;
                }
                else
                { 
                    _propertyAttr = generateAttribute(_propertyType, _propertyValue);
                    attributesTemp = attributesTemp + _propertyAttr;
                }
            }
            _style = _style + stylesTemp + newLine + "}";

            var result = new attrCss();
            result.Styles = _style;
            // Each attribute piece ends with a space, so pieces joined here stay separated inside
            // the tag.
            result.Attributes = attributesTemp;

            return result;
        }

        /// <summary>
        /// Returns one declaration ending in ";" and a newline, or an empty string when the
        /// property adds nothing.
        /// </summary>
        public string generateStyle(PropertyType t, String s)
        {
            var style = "";
            if (String.IsNullOrEmpty(s))
            {
                // Empty values produce no declaration at all.
                return "";
            }
            switch (t)
            {
                // Scale adds nothing to the CSS.
                case PropertyType.Scale:
                    {
                        return "";
                    }
                case PropertyType.Opacity:
                    // The value is passed through unchecked, so it must already be valid CSS, such
                    // as "0.8".
                    style = "opacity: " + s;
                    break;

                // "100,50" gives "left: 100px; top: 50px"; a value without a comma gives "left:
                // px; top: 100px" for "100".
                case PropertyType.Position:
                    coordHelper positionHelper = new coordHelper();
                    var posX = positionHelper.getPosX(s);
                    var posY = positionHelper.getPosY(s);
                    style = "left: " + posX + "px; top: " + posY + "px";
                    break;

                // "400,300" gives "width: 400px; height: 300px".
                case PropertyType.Size:
                    coordHelper sizeHelper = new coordHelper();
                    var sizeX = sizeHelper.getPosX(s);
                    var sizeY = sizeHelper.getPosY(s);
                    style = "width: " + sizeX + "px; height: " + sizeY + "px";
                    break;

                // "10,20" gives "margin: 20px 0 0 10px", so X becomes the left margin and Y the
                // top margin.
                case PropertyType.Margin:
                    coordHelper marginHelper = new coordHelper();
                    var marginX = marginHelper.getPosX(s);
                    var marginY = marginHelper.getPosY(s);
                    // Y comes first because CSS margin shorthand is top, right, bottom, left.
                    style = "margin: " + marginY + "px 0 0 " + marginX + "px";
                    break;

                case PropertyType.Alignment:
                    // Matched case-sensitively; any value but the three lowercase words adds
                    // nothing.
                    switch (s)
                    {
                        case "left":
                            style = "float: " + s.ToLower();
                            break;
                        case "middle":
                            // Auto side margins center a block only when it has a width, which the
                            // Size property supplies.
                            style = "margin: 0 auto";
                            break;
                        case "right":
                            style = "float: " + s.ToLower();
                            break;
                        default:
                            break;
                    }
                    break;
                // "45" gives rotate(45deg); the value already ends in ";", and the terminator
                // added below only adds an empty declaration, which CSS ignores.
                case PropertyType.Rotation:
                    // The origin is the top-left corner, and the translate shifts the element back
                    // by half its size after rotating.
                    style = "transform: rotate(" + s + "deg) translate(-50%, -50%); transform-origin: 0% 0%;";
                    break;

                //textproperties
                case PropertyType.FontFamily:
                    {
                        style = fontFamilyStyle(s);
                        break;
                    }
                case PropertyType.FontSize:
                    {
                        style = fontSizeStyle(s);
                        break;
                    }
                case PropertyType.ForeColor:
                    {
                        style = fontColorStyle(s);
                        break;
                    }
                case PropertyType.TextAlignment:
                    {
                        // Lower-cased, so "Center" gives "text-align: center".
                        style = "text-align: " + s.ToLower();
                        break;
                    }
                case PropertyType.BackgroundColor:
                    {
                        // Colors are stored as hex without '#', for example "FF0000".
                        style = "background-color: #" + s;
                        break;
                    }
                case PropertyType.TextOutlineThickness:
                    {
                        outlineThickness = s;
                        // Outline is written only once thickness and color are both known;
                        // whichever comes last emits it.
                        style = getTextOutline();
                        break;
                    }
                case PropertyType.TextOutlineColor:
                    {
                        outlineColor = s;
                        style = getTextOutline();
                        break;
                    }

            }

            // Non-empty declarations get the terminator here, so the helpers above return theirs
            // without one.
            style = (style != "" ? style + ";" + newLine : "");
            return style;
        }

        private string getTextOutline()
        {

            // Both values are needed: a thickness of "2" with a color of "000000" gives
            // "-webkit-text-stroke: 2px #000000", and if either is empty the result is empty.
            if (String.IsNullOrEmpty(outlineThickness) || String.IsNullOrEmpty(outlineColor))
            {
                return "";
            }
            return "-webkit-text-stroke: " + outlineThickness + "px #" + outlineColor;
        }

        private string fontSizeStyle(string s)
        {
            // "24" gives "font-size: 24px"; the unit is always px.
            return "font-size: " + s + "px";
        }

        private string fontColorStyle(string s)
        {
            // Both properties get the same color, so text shows it whether color or
            // -webkit-text-fill-color takes effect in the browser.
            return "color: #" + s + "; " + newLine + "-webkit-text-fill-color: #" + s;
        }

        /// <summary>
        /// The result has no trailing semicolon; callers add it.
        /// </summary>
        private string fontFamilyStyle(string s)
        {
            // Quoted names stay as one token; the value is read as style, then weight, then
            // family.
            var fontList = Regex.Matches(s, @"['].+?[']|[^ ]+").Cast<Match>().Select(m => m.Value).ToList();
            // Needs at least three tokens, or indexing throws: "italic bold 'Open Sans'" gives
            // family 'Open Sans', weight bold, style italic.
            return "font-family: " + fontList[2] + "; font-weight: " + fontList[1] + "; font-style:" + fontList[0];
        }


        /// <summary>
        /// Every result gets a trailing space, so unknown types still add one space to the
        /// attributes.
        /// </summary>
        public string generateAttribute(PropertyType t, String s)
        {
            var attribute = "";
            switch (t)
            {
                case PropertyType.IsFixedPosition:
                    // The match is exact, so only lowercase "true" gives absolute positioning, and
                    // any other value, "True" included, gives relative.
                    if (s == "true")
                    {
                        attribute = "style=\"position: absolute\"";
                    }
                    else
                    {
                        attribute = "style=\"position: relative\"";
                    }
                    break;
                case PropertyType.Loop:
                    // Only "true" adds the bare loop attribute; any other value adds just the
                    // trailing space.
                    attribute = s == "true" ? "loop" : "";
                    break;
                case PropertyType.BrowserUri:
                    // The URI is inserted exactly as stored, quotes and all.
                    attribute = "src=\"" + s + "\"";
                    break;

            }
            attribute = attribute + " ";
            return attribute;
        }
    }
}
