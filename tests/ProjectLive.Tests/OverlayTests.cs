/*
 * Tests the overlay model and its HTML output. An overlay holding one element of every type must
 * survive saveToFile and loadFromFile, while a file of another root element must throw. New
 * elements must give the expected CSS rules and attributes, and margins must come out in pixels.
 * The tests also cover new text element defaults, which elements feed getCustomTexts, where each
 * property sits in a type's list and which properties become attributes instead of CSS. The tests
 * that build overlayToHtml first write an empty projectlive.js at scriptPath if none exists.
 */
using System;
using System.IO;
using System.Linq;
using Project_Live.Classes;
using Project_Live.Classes.Overlay_Controller;
using Project_Live.Classes.Types;
using Project_Live.Models;
using Xunit;

namespace ProjectLive.Tests
{
    public class OverlayTests
    {
        private const string scriptPath = "C:\\TORVOLIA Software\\IxmeRix Studio\\Preview\\projectlive.js";

        [Fact]
        public void OverlayFileKeepsElementsAndProperties()
        {
            overlayModel overlay = new overlayModel { overlayName = "Main", overlaySizeX = 1920, overlaySizeY = 1080, arguments = overlayArguments.currentArguments };
            // One element of every ElemType, so each type's properties go through the file.
            foreach (ElemType type in Enum.GetValues(typeof(ElemType)))
            {
                overlay.Elements.Add(new elementModel("e" + type, type, 1920, 1080));
            }
            // Text with &, <, > and a line break checks that these characters come back unchanged.
            overlay.Elements[0].SetPropertyString(PropertyType.Text, "a & <b>\r\nc");
            string path = Path.GetTempFileName();
            try
            {
                overlay.saveToFile(path);
                overlayModel opened = overlayModel.loadFromFile(path);

                Assert.Equal("Main", opened.overlayName);
                Assert.Equal(1080, opened.overlaySizeY);
                Assert.Equal(overlayArguments.currentArguments, opened.arguments);
                // Compares name plus type in order, so the order of the elements must also
                // survive.
                Assert.Equal(overlay.Elements.Select(e => e.ElementName + e.ElementType), opened.Elements.Select(e => e.ElementName + e.ElementType));
                for (int i = 0; i < overlay.Elements.Count; i++)
                {
                    Assert.Equal(overlay.Elements[i].properties.Select(p => p.PropertyType + "=" + p.PropertyValue),
                                 opened.Elements[i].properties.Select(p => p.PropertyType + "=" + p.PropertyValue));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void LoadingAFileThatIsNoOverlayThrows()
        {
            string path = Path.GetTempFileName();
            // Valid XML of another root element; loading it is expected to throw
            // InvalidOperationException.
            File.WriteAllText(path, "<botConfig />");
            try
            {
                Assert.Throws<InvalidOperationException>(() => overlayModel.loadFromFile(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Theory]
        [InlineData(ElemType.Text, "font-family: Arial; font-weight: 400; font-style:Normal", "")]
        [InlineData(ElemType.Text, "-webkit-text-stroke: 0px #000000", "")]
        [InlineData(ElemType.Image, "width: 400px; height: 400px", "")]
        [InlineData(ElemType.BrowserSource, "width: 800px", "src=\"\"")]
        [InlineData(ElemType.LandingRate, "width: 400px; height: 200px", "")]
        [InlineData(ElemType.Media, "opacity: 1", "loop")]
        [InlineData(ElemType.ProgressBar, "background-color: #000000", "")]
        public void NewElementGivesItsCssRuleAndAttributes(ElemType type, string style, string attribute)
        {
            if (!File.Exists(scriptPath))
            {
                File.WriteAllText(scriptPath, "");
            }
            elementModel element = new elementModel("el", type, 1920, 1080);

            attrCss result = new overlayToHtml().generateStylesAttr("el", type, element, 2, false);

            Assert.StartsWith("#el{", result.Styles);
            Assert.Contains("z-index: 998;", result.Styles);
            // A new element on a 1920×1080 overlay sits at its centre, 960 by 540, with no
            // rotation.
            Assert.Contains("left: 960px; top: 540px", result.Styles);
            Assert.Contains("transform: rotate(0deg)", result.Styles);
            Assert.Contains(style, result.Styles);
            // Only BrowserSource and Media expect an attribute (an empty src and loop); for the
            // others the empty string matches any attributes.
            Assert.Contains(attribute, result.Attributes);
        }

        [Fact]
        public void MarginIsWrittenInPixelsTopFirst()
        {
            if (!File.Exists(scriptPath))
            {
                File.WriteAllText(scriptPath, "");
            }
            // "10,20" is x then y, and CSS margin runs top, right, bottom, left, so y = 20 goes
            // first and x = 10 last.
            Assert.Equal("margin: 20px 0 0 10px;" + Environment.NewLine, new overlayToHtml().generateStyle(PropertyType.Margin, "10,20"));
        }

        [Fact]
        public void NewTextElementShowsItsOwnTextWithoutFlightData()
        {
            elementModel text = new elementModel("t", ElemType.Text, 1280, 720);

            Assert.Equal("none", text.GetPropertyString(PropertyType.FlightDataSource));
            Assert.Equal("true", text.GetPropertyString(PropertyType.IsCustomText));
            // On a 1280×720 overlay the default position is the centre, 640,360.
            Assert.Equal("640,360", text.GetPropertyString(PropertyType.Position));
            Assert.Equal("", text.GetPropertyString(PropertyType.BrowserUri));
        }

        [Fact]
        public void CustomTextsComeOnlyFromReadableFilesOfNonCustomTextElements()
        {
            string fileA = Path.GetTempFileName();
            string fileB = Path.GetTempFileName();
            File.WriteAllText(fileA, "from A");
            File.WriteAllText(fileB, "from B");
            overlayModel overlay = new overlayModel();
            // "a" and "b" read their files. "custom" is skipped because it is custom text, and
            // "missing" is skipped because its path, fileA with an added x, doesn't exist.
            string[] names = { "a", "custom", "missing", "b" };
            string[] paths = { fileA, fileA, fileA + "x", fileB };
            for (int i = 0; i < names.Length; i++)
            {
                elementModel text = new elementModel(names[i], ElemType.Text, 1920, 1080);
                text.SetPropertyString(PropertyType.IsCustomText, names[i] == "custom" ? "true" : "false");
                text.SetPropertyString(PropertyType.TextPath, paths[i]);
                overlay.Elements.Add(text);
            }
            elementModel image = new elementModel("img", ElemType.Image, 1920, 1080);
            image.SetPropertyString(PropertyType.TextPath, fileA);
            // The image has a readable TextPath but isn't a text element, so it must not appear
            // either.
            overlay.Elements.Add(image);
            try
            {
                string ids;
                string texts;
                overlay.getCustomTexts(out ids, out texts);

                // Ids and texts are joined by customTextSeparator in element order and line up
                // index by index.
                Assert.Equal("a" + overlayModel.customTextSeparator + "b", ids);
                Assert.Equal("from A" + overlayModel.customTextSeparator + "from B", texts);
            }
            finally
            {
                File.Delete(fileA);
                File.Delete(fileB);
            }
        }

        [Theory]
        [InlineData(ElemType.Text, PropertyType.FontFamily, 4)]
        [InlineData(ElemType.Text, PropertyType.Text, 13)]
        [InlineData(ElemType.LandingRate, PropertyType.LandingRateFontColor, 15)]
        [InlineData(ElemType.ProgressBar, PropertyType.BackgroundColor, 5)]
        [InlineData(ElemType.Image, PropertyType.Rotation, 3)]
        [InlineData(ElemType.Image, PropertyType.Loop, -1)]
        public void ElementTypesHaveUniversalThenOwnProperties(ElemType type, PropertyType property, int index)
        {
            elementHelper helper = new elementHelper();

            Assert.Equal(elementHelper.universalPropertyTypes, helper.GetElementProperties(type).Take(4));
            // The index counts the universal properties first, so a Text element's FontFamily is
            // at 4. A property the type lacks, such as Loop on an Image, gives −1.
            Assert.Equal(index, helper.GetIndexFromProperty(property, type));
        }

        [Theory]
        [InlineData(PropertyType.Path, false)]
        [InlineData(PropertyType.BackgroundImage, false)]
        [InlineData(PropertyType.IsCustomText, false)]
        [InlineData(PropertyType.Loop, false)]
        [InlineData(PropertyType.BrowserUri, false)]
        [InlineData(PropertyType.TopText, false)]
        [InlineData(PropertyType.LandingRateText, false)]
        [InlineData(PropertyType.TextPath, true)]
        [InlineData(PropertyType.BarColor, true)]
        public void OnlyPathsTextsAndFlagsAreWrittenAsAttributes(PropertyType property, bool isCss)
        {
            // Paths, flags and text properties are expected to be written as attributes; TextPath,
            // despite its name, and BarColor are expected as CSS.
            Assert.Equal(isCss, new elementHelper().isSetCss(property));
        }
    }
}
