using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Project_Live.Classes;

namespace Project_Live.Models
{
    /// <summary>
    /// What an overlay file keeps: its name, its size, the arguments of the build that made it
    /// and its elements, first element in front.
    /// </summary>
    public class overlayModel
    {
        /// <summary>
        /// Joins the ids in serverController.customTextIds and the texts in customTextTexts; the
        /// overlay page script splits both on it.
        /// </summary>
        public const string customTextSeparator = "@!!!!CUSTOMTEXTSEPARATOR!!!!@";

        public string overlayName { get; set; }
        public int overlaySizeX { get; set; }
        public int overlaySizeY { get; set; }

        /// <summary>
        /// overlayArguments flags of the build that made the overlay.
        /// </summary>
        public string arguments { get; set; }
        public List<elementModel> Elements { get; set; } = new List<elementModel>();

        /// <summary>
        /// Writes the overlay as XML, replacing the file. Carriage returns are written as
        /// entities, since reading XML turns a bare "\r\n" into "\n" and a text's line breaks
        /// would no longer match Environment.NewLine.
        /// </summary>
        public void saveToFile(string path)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(overlayModel));
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, NewLineHandling = NewLineHandling.Entitize };
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                serializer.Serialize(writer, this);
            }
        }

        /// <summary>
        /// Reads an overlay written by saveToFile; throws when the file is missing or not an
        /// overlay.
        /// </summary>
        public static overlayModel loadFromFile(string path)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(overlayModel));
            using (StreamReader reader = new StreamReader(path))
            {
                return (overlayModel)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Ids and texts of the text elements that take their text from a file (not custom text,
        /// with a TextPath), each list joined by customTextSeparator in the same order. An
        /// element whose file can't be read is left out of both.
        /// </summary>
        public void getCustomTexts(out string ids, out string texts)
        {
            List<string> idList = new List<string>();
            List<string> textList = new List<string>();
            foreach (elementModel element in Elements)
            {
                string textPath = element.GetPropertyString(PropertyType.TextPath);
                if (element.ElementType != ElemType.Text || element.GetPropertyString(PropertyType.IsCustomText).ToLower() == "true" || string.IsNullOrEmpty(textPath))
                {
                    continue;
                }
                try
                {
                    textList.Add(File.ReadAllText(textPath));
                    idList.Add(element.ElementName);
                }
                catch (Exception)
                {
                    // a file that is missing or being written is tried again next time
                }
            }
            ids = string.Join(customTextSeparator, idList);
            texts = string.Join(customTextSeparator, textList);
        }
    }
}
