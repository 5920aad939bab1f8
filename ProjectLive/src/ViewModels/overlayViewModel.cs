using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Project_Live.Annotations;
using Project_Live.Classes;
using Project_Live.Classes.Helpers;
using Project_Live.Classes.Overlay_Controller;
using Project_Live.Classes.Types;
using Project_Live.Models;

namespace Project_Live.ViewModels
{
    /// <summary>
    /// The overlay editor's view model: the loaded overlay, its element list and the selected
    /// element's properties. Every change is written to the overlay file, the preview page, the
    /// final page beside the overlay and the instant page the server hands out on /overlay.
    /// </summary>
    public class overlayViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The preview page sits beside projectlive.js, which overlayToHtml reads.
        /// </summary>
        private const string previewPath = "C:\\TORVOLIA Software\\IxmeRix Studio\\Preview\\preview.html";
        private const string filePrefix = "file:///";

        /// <summary>
        /// Every property PropertiesView binds, raised again when another element is selected.
        /// </summary>
        private static readonly string[] currentPropertyNames =
        {
            "currentPosition", "currentSize", "currentRotation", "currentPositionX", "currentPositionY", "currentSizeX", "currentSizeY",
            "currentFontFamily", "currentFontSize", "currentColor", "currentTextAlignment", "currentTextOutlineThickness",
            "currentTextOutlineColor", "currentIsLocalText", "currentFlightDataSource", "currentTextPath", "currentText",
            "currentBrowserUri", "currentPath", "currentBackgroundImage", "currentVisibleDuration", "currentTopText",
            "currentTopTextTopMargin", "currentTopTextFontFamily", "currentTopTextFontSize", "currentTopTextColor",
            "currentLandingRateText", "currentLandingRateTopMargin", "currentLandingRateFontFamily", "currentLandingRateFontSize",
            "currentLandingRateColor", "currentLoop", "currentBarColor", "currentBackgroundColor"
        };

        public overlayModel _overlayModel = new overlayModel { overlaySizeX = 1920, overlaySizeY = 1080 };
        private List<ElementItem> _items = new List<ElementItem>();
        private bool _isLoaded;
        private string _currentFilePath;
        private string _currentName;
        private int refreshKey = 0;
        private Timer customTextTimer;

        public event EventHandler ValuesChanged;
        public event EventHandler PreNameChange;
        public event EventHandler PostNameChange;
        public event EventHandler OverlayLoaded;
        public event EventHandler TransformChanged;
        public event EventHandler ElementsListChanged;
        public event EventHandler NewOverlayCreated;
        public event EventHandler ElementUp;
        public event EventHandler ElementDown;

        public overlayViewModel()
        {
            NewOverlayCommand = new RelayCommand(param => newOverlay((string)param));
            ModifyOverlayCommand = new RelayCommand(param => modifyOverlay((string)param));
            LoadDownloadedTemplateCommand = new RelayCommand(param => loadDownloadedTemplate((string)param));
            OpenCommand = new RelayCommand(param => open((string)param));
            NewElementCommand = new RelayCommand(param => newElement((string)param));
            SelectedChanged = new RelayCommand(param => selectedChanged(param as ElementItem));
            ElementUpCommand = new RelayCommand(param => moveElement(-1));
            ElementDownCommand = new RelayCommand(param => moveElement(1));
            RenameCommand = new RelayCommand(param => rename(param as string));
            DeleteCommand = new RelayCommand(param => deleteElement());
            SaveCommand = new RelayCommand(param => updateOverlay());

            // Text read from files can change at any time, so it is published every second.
            customTextTimer = new Timer(1000);
            customTextTimer.Elapsed += publishCustomTexts;
            customTextTimer.AutoReset = true;
            customTextTimer.Enabled = true;
        }

        #region Commands

        /// <summary>"name,sizeX,sizeY,path"; starts a blank overlay.</summary>
        public ICommand NewOverlayCommand { get; }
        /// <summary>"name,sizeX,sizeY,path"; renames, resizes or moves the loaded overlay.</summary>
        public ICommand ModifyOverlayCommand { get; }
        /// <summary>"name,sizeX,sizeY,path"; starts an overlay from the .xml at downloadedTemplatePath.</summary>
        public ICommand LoadDownloadedTemplateCommand { get; }
        /// <summary>Path of an overlay .xml file.</summary>
        public ICommand OpenCommand { get; }
        /// <summary>"type,name", the type as newElementDialog lists it.</summary>
        public ICommand NewElementCommand { get; }
        /// <summary>The ElementItem now selected in the list, or null.</summary>
        public ICommand SelectedChanged { get; }
        /// <summary>Moves the selected element one place up the list (further in front).</summary>
        public ICommand ElementUpCommand { get; }
        /// <summary>Moves the selected element one place down the list.</summary>
        public ICommand ElementDownCommand { get; }
        /// <summary>The selected element's new name.</summary>
        public ICommand RenameCommand { get; }
        /// <summary>Deletes the selected element.</summary>
        public ICommand DeleteCommand { get; }
        /// <summary>Writes the overlay file and its pages.</summary>
        public ICommand SaveCommand { get; }

        #endregion

        #region Overlay state

        public List<ElementItem> items
        {
            get { return _items; }
            set { _items = value; OnPropertyChanged("items"); }
        }

        public bool isLoaded
        {
            get { return _isLoaded; }
            set { _isLoaded = value; OnPropertyChanged("isLoaded"); }
        }

        public string overlayName
        {
            get { return _overlayModel.overlayName; }
            set { _overlayModel.overlayName = value; OnPropertyChanged("overlayName"); }
        }

        public int overlaySizeX
        {
            get { return _overlayModel.overlaySizeX; }
            set { _overlayModel.overlaySizeX = value; OnPropertyChanged("overlaySizeX"); }
        }

        public int overlaySizeY
        {
            get { return _overlayModel.overlaySizeY; }
            set { _overlayModel.overlaySizeY = value; OnPropertyChanged("overlaySizeY"); }
        }

        /// <summary>
        /// overlayArguments flags of the build that made the loaded overlay.
        /// </summary>
        public string arguments
        {
            get { return _overlayModel.arguments; }
            set { _overlayModel.arguments = value; OnPropertyChanged("arguments"); }
        }

        /// <summary>
        /// The overlay's .xml file. The final page is written beside it with the .html extension,
        /// and its media go to the Assets folder beside it.
        /// </summary>
        public string currentFilePath
        {
            get { return _currentFilePath; }
            set { _currentFilePath = value; OnPropertyChanged("currentFilePath"); }
        }

        /// <summary>
        /// Index of the selected element in the list and in _overlayModel.Elements; -1 for none.
        /// </summary>
        public int currentIndex { get; set; } = -1;

        /// <summary>
        /// The selected element's name as legalizeName gives it.
        /// </summary>
        public string currentName
        {
            get { return _currentName; }
            set { _currentName = value; OnPropertyChanged("currentName"); }
        }

        public string downloadedTemplatePath { get; set; }

        /// <summary>
        /// Folder the instant page's media are copied to and served from on overlay/assets/.
        /// </summary>
        public string instantAssetsPath { get; set; }

        /// <summary>
        /// Address of the preview page, for the editor's browser.
        /// </summary>
        public string previewAddress
        {
            get { return filePrefix + previewPath; }
        }

        private string overlayFolder
        {
            get { return Path.GetDirectoryName(currentFilePath); }
        }

        private elementModel currentElement
        {
            get
            {
                if (currentIndex < 0 || currentIndex >= _overlayModel.Elements.Count)
                {
                    return null;
                }
                return _overlayModel.Elements[currentIndex];
            }
        }

        #endregion

        #region Selected element

        /// <summary>
        /// The element's centre; null when nothing is selected.
        /// </summary>
        public elementPosition currentPosition
        {
            get
            {
                if (currentElement == null)
                {
                    return null;
                }
                string position = currentElement.GetPropertyString(PropertyType.Position);
                coordHelper helper = new coordHelper();
                return new elementPosition(toDouble(helper.getPosX(position)), toDouble(helper.getPosY(position)));
            }
            set
            {
                if (setValue(PropertyType.Position, toText(value.x) + "," + toText(value.y)))
                {
                    OnPropertyChanged("currentPositionX");
                    OnPropertyChanged("currentPositionY");
                    TransformChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public elementSize currentSize
        {
            get
            {
                if (currentElement == null)
                {
                    return null;
                }
                string size = currentElement.GetPropertyString(PropertyType.Size);
                coordHelper helper = new coordHelper();
                return new elementSize(toDouble(helper.getPosX(size)), toDouble(helper.getPosY(size)));
            }
            set
            {
                if (setValue(PropertyType.Size, toText(value.x) + "," + toText(value.y)))
                {
                    OnPropertyChanged("currentSizeX");
                    OnPropertyChanged("currentSizeY");
                    TransformChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Rotation in degrees.
        /// </summary>
        public angle currentRotation
        {
            get
            {
                if (currentElement == null)
                {
                    return null;
                }
                return new angle(getDouble(PropertyType.Rotation));
            }
            set
            {
                if (setValue(PropertyType.Rotation, toText(value.value)))
                {
                    TransformChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// currentPosition and currentSize one coordinate at a time, for PropertiesView's X, Y,
        /// Width and Height selectors.
        /// </summary>
        public double currentPositionX
        {
            get { return currentPosition?.x ?? 0; }
            set
            {
                if (currentElement != null)
                {
                    currentPosition = new elementPosition(value, currentPosition.y);
                }
            }
        }

        public double currentPositionY
        {
            get { return currentPosition?.y ?? 0; }
            set
            {
                if (currentElement != null)
                {
                    currentPosition = new elementPosition(currentPosition.x, value);
                }
            }
        }

        public double currentSizeX
        {
            get { return currentSize?.x ?? 0; }
            set
            {
                if (currentElement != null)
                {
                    currentSize = new elementSize(value, currentSize.y);
                }
            }
        }

        public double currentSizeY
        {
            get { return currentSize?.y ?? 0; }
            set
            {
                if (currentElement != null)
                {
                    currentSize = new elementSize(currentSize.x, value);
                }
            }
        }

        /// <summary>
        /// fontSelector's "style weight family stretch" string.
        /// </summary>
        public string currentFontFamily
        {
            get { return getValue(PropertyType.FontFamily); }
            set { setValue(PropertyType.FontFamily, value); }
        }

        public double currentFontSize
        {
            get { return getDouble(PropertyType.FontSize); }
            set { setValue(PropertyType.FontSize, toText(value)); }
        }

        public Color currentColor
        {
            get { return getColor(PropertyType.ForeColor); }
            set { setValue(PropertyType.ForeColor, toHex(value)); }
        }

        public string currentTextAlignment
        {
            get { return getValue(PropertyType.TextAlignment); }
            set { setValue(PropertyType.TextAlignment, value); }
        }

        public double currentTextOutlineThickness
        {
            get { return getDouble(PropertyType.TextOutlineThickness); }
            set { setValue(PropertyType.TextOutlineThickness, toText(value)); }
        }

        public Color currentTextOutlineColor
        {
            get { return getColor(PropertyType.TextOutlineColor); }
            set { setValue(PropertyType.TextOutlineColor, toHex(value)); }
        }

        /// <summary>
        /// True when the text element shows its own Text rather than flight data or a file's text.
        /// </summary>
        public bool currentIsLocalText
        {
            get { return getValue(PropertyType.IsCustomText).ToLower() == "true"; }
            set { setValue(PropertyType.IsCustomText, value ? "true" : "false"); }
        }

        /// <summary>
        /// The flight-data field name the page script fills the text with, or "none".
        /// </summary>
        public string currentFlightDataSource
        {
            get { return getValue(PropertyType.FlightDataSource); }
            set { setValue(PropertyType.FlightDataSource, value); }
        }

        public string currentTextPath
        {
            get { return getValue(PropertyType.TextPath); }
            set { setValue(PropertyType.TextPath, value); }
        }

        public string currentText
        {
            get { return getValue(PropertyType.Text); }
            set { setValue(PropertyType.Text, value); }
        }

        public string currentBrowserUri
        {
            get { return getValue(PropertyType.BrowserUri); }
            set { setValue(PropertyType.BrowserUri, value); }
        }

        /// <summary>
        /// Shown as a plain path and kept as a file:/// address, which the preview page loads
        /// and the final export strips again.
        /// </summary>
        public string currentPath
        {
            get { return getValue(PropertyType.Path).Replace(filePrefix, ""); }
            set { setValue(PropertyType.Path, toFileAddress(value)); }
        }

        public string currentBackgroundImage
        {
            get { return getValue(PropertyType.BackgroundImage).Replace(filePrefix, ""); }
            set { setValue(PropertyType.BackgroundImage, toFileAddress(value)); }
        }

        /// <summary>
        /// Seconds the landing rate stays visible.
        /// </summary>
        public double currentVisibleDuration
        {
            get { return getDouble(PropertyType.VisibleDuration); }
            set { setValue(PropertyType.VisibleDuration, toText(value)); }
        }

        public string currentTopText
        {
            get { return getValue(PropertyType.TopText); }
            set { setValue(PropertyType.TopText, value); }
        }

        /// <summary>
        /// Fraction of the card's height.
        /// </summary>
        public double currentTopTextTopMargin
        {
            get { return getDouble(PropertyType.TopTextTopMargin); }
            set { setValue(PropertyType.TopTextTopMargin, toText(value)); }
        }

        public string currentTopTextFontFamily
        {
            get { return getValue(PropertyType.TopTextFontFamily); }
            set { setValue(PropertyType.TopTextFontFamily, value); }
        }

        public double currentTopTextFontSize
        {
            get { return getDouble(PropertyType.TopTextFontSize); }
            set { setValue(PropertyType.TopTextFontSize, toText(value)); }
        }

        public Color currentTopTextColor
        {
            get { return getColor(PropertyType.TopTextFontColor); }
            set { setValue(PropertyType.TopTextFontColor, toHex(value)); }
        }

        public string currentLandingRateText
        {
            get { return getValue(PropertyType.LandingRateText); }
            set { setValue(PropertyType.LandingRateText, value); }
        }

        /// <summary>
        /// Fraction of the card's height.
        /// </summary>
        public double currentLandingRateTopMargin
        {
            get { return getDouble(PropertyType.LandingRateTopMargin); }
            set { setValue(PropertyType.LandingRateTopMargin, toText(value)); }
        }

        public string currentLandingRateFontFamily
        {
            get { return getValue(PropertyType.LandingRateFontFamily); }
            set { setValue(PropertyType.LandingRateFontFamily, value); }
        }

        public double currentLandingRateFontSize
        {
            get { return getDouble(PropertyType.LandingRateFontSize); }
            set { setValue(PropertyType.LandingRateFontSize, toText(value)); }
        }

        public Color currentLandingRateColor
        {
            get { return getColor(PropertyType.LandingRateFontColor); }
            set { setValue(PropertyType.LandingRateFontColor, toHex(value)); }
        }

        public bool currentLoop
        {
            get { return getValue(PropertyType.Loop).ToLower() == "true"; }
            set { setValue(PropertyType.Loop, value ? "true" : "false"); }
        }

        public Color currentBarColor
        {
            get { return getColor(PropertyType.BarColor); }
            set { setValue(PropertyType.BarColor, toHex(value)); }
        }

        public Color currentBackgroundColor
        {
            get { return getColor(PropertyType.BackgroundColor); }
            set { setValue(PropertyType.BackgroundColor, toHex(value)); }
        }

        private string getValue(PropertyType type)
        {
            return currentElement == null ? "" : currentElement.GetPropertyString(type);
        }

        /// <summary>
        /// Writes the selected element's property and updates the overlay. Returns false, and does
        /// nothing, when nothing is selected or the value is unchanged; a property the element's
        /// type does not have is not added (a binding of an earlier PropertiesView may still write).
        /// </summary>
        private bool setValue(PropertyType type, string value, [CallerMemberName] string propertyName = null)
        {
            if (currentElement == null || !new elementHelper().GetElementProperties(currentElement.ElementType).Contains(type) || currentElement.GetPropertyString(type) == (value ?? ""))
            {
                return false;
            }
            currentElement.SetPropertyString(type, value);
            OnPropertyChanged(propertyName);
            updateOverlay();
            return true;
        }

        private double getDouble(PropertyType type)
        {
            return toDouble(getValue(type));
        }

        /// <summary>
        /// "" or text that is not a number gives 0.
        /// </summary>
        private static double toDouble(string text)
        {
            double value;
            double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }

        /// <summary>
        /// Numbers are kept with '.' as decimal separator whatever the culture.
        /// </summary>
        private static string toText(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads RRGGBB; anything else gives black.
        /// </summary>
        private Color getColor(PropertyType type)
        {
            string hex = getValue(type);
            int rgb;
            if (hex.Length != 6 || !int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
            {
                return Colors.Black;
            }
            return Color.FromRgb((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);
        }

        private static string toHex(Color color)
        {
            return color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }

        private static string toFileAddress(string path)
        {
            if (string.IsNullOrEmpty(path) || path.StartsWith(filePrefix))
            {
                return path;
            }
            return filePrefix + path;
        }

        #endregion

        #region Command actions

        /// <summary>
        /// Splits "name,sizeX,sizeY,path"; the path may itself hold commas.
        /// </summary>
        private static string[] splitOverlayString(string overlayString)
        {
            return overlayString.Split(new[] { ',' }, 4);
        }

        /// <summary>
        /// The dialogs' path is the overlay's .xml file, or a folder that keeps it as name.xml.
        /// </summary>
        private static string overlayFilePath(string path, string name)
        {
            if (path.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
            {
                return path;
            }
            return path.TrimEnd('\\') + "\\" + name + ".xml";
        }

        private void newOverlay(string overlayString)
        {
            string[] parts = splitOverlayString(overlayString);
            _overlayModel = new overlayModel
            {
                overlayName = parts[0],
                overlaySizeX = Convert.ToInt32(parts[1]),
                overlaySizeY = Convert.ToInt32(parts[2]),
                arguments = overlayArguments.currentArguments
            };
            setOverlay(overlayFilePath(parts[3], parts[0]));
            NewOverlayCreated?.Invoke(this, EventArgs.Empty);
            updateOverlay();
        }

        private void loadDownloadedTemplate(string overlayString)
        {
            string[] parts = splitOverlayString(overlayString);
            overlayModel template;
            try
            {
                template = overlayModel.loadFromFile(downloadedTemplatePath);
            }
            catch (Exception)
            {
                MessageBox.Show("The template could not be opened.");
                return;
            }
            template.overlayName = parts[0];
            template.overlaySizeX = Convert.ToInt32(parts[1]);
            template.overlaySizeY = Convert.ToInt32(parts[2]);
            _overlayModel = template;
            setOverlay(overlayFilePath(parts[3], parts[0]));
            OverlayLoaded?.Invoke(this, EventArgs.Empty);
            updateOverlay();
        }

        private void open(string path)
        {
            overlayModel opened;
            try
            {
                opened = overlayModel.loadFromFile(path);
            }
            catch (Exception)
            {
                MessageBox.Show("This file could not be opened as an overlay.");
                return;
            }
            _overlayModel = opened;
            setOverlay(path);
            // An overlay made before one of this build's arguments existed shows that argument's
            // message.
            foreach (string argument in overlayArguments.currentArguments.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                overlayArguments.checkArgument(argument, arguments);
            }
            OverlayLoaded?.Invoke(this, EventArgs.Empty);
            updateOverlay();
        }

        private void modifyOverlay(string overlayString)
        {
            string[] parts = splitOverlayString(overlayString);
            overlayName = parts[0];
            overlaySizeX = Convert.ToInt32(parts[1]);
            overlaySizeY = Convert.ToInt32(parts[2]);
            setPath(overlayFilePath(parts[3], parts[0]));
            updateOverlay();
        }

        /// <summary>
        /// Shows the overlay now in _overlayModel, kept in the given file, with nothing selected.
        /// </summary>
        private void setOverlay(string filePath)
        {
            setPath(filePath);
            currentIndex = -1;
            items = buildItems();
            isLoaded = true;
            OnPropertyChanged("overlayName");
            OnPropertyChanged("overlaySizeX");
            OnPropertyChanged("overlaySizeY");
            OnPropertyChanged("arguments");
        }

        private void setPath(string filePath)
        {
            currentFilePath = filePath;
            Directory.CreateDirectory(overlayFolder);
            instantAssetsPath = overlayFolder + "\\Assets";
        }

        private List<ElementItem> buildItems()
        {
            return _overlayModel.Elements.ConvertAll(x => new ElementItem(legalizeName(x.ElementName), x.ElementType));
        }

        private bool nameExists(string name, elementModel except)
        {
            return _overlayModel.Elements.Exists(x => x != except && legalizeName(x.ElementName) == name);
        }

        /// <summary>
        /// The new element goes to the top of the list, where the editor selects it.
        /// </summary>
        private void newElement(string elementString)
        {
            string[] parts = elementString.Split(new[] { ',' }, 2);
            ElemType type = (ElemType)Enum.Parse(typeof(ElemType), parts[0].Replace(" ", ""));
            string name = legalizeName(parts[1]);
            if (nameExists(name, null))
            {
                MessageBox.Show("An element with this name already exists.");
                return;
            }
            _overlayModel.Elements.Insert(0, new elementModel(name, type, overlaySizeX, overlaySizeY));
            currentIndex = -1;
            items = buildItems();
            updateOverlay();
            ElementsListChanged?.Invoke(this, EventArgs.Empty);
        }

        private void selectedChanged(ElementItem item)
        {
            currentIndex = item == null ? -1 : items.IndexOf(item);
            currentName = currentElement == null ? null : legalizeName(currentElement.ElementName);
            foreach (string propertyName in currentPropertyNames)
            {
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// step -1 moves the selected element up, 1 down. The list is rebuilt, which clears its
        /// selection; ElementUp or ElementDown then lets the editor select currentIndex again.
        /// </summary>
        private void moveElement(int step)
        {
            elementModel element = currentElement;
            int newIndex = currentIndex + step;
            if (element == null || newIndex < 0 || newIndex >= _overlayModel.Elements.Count)
            {
                return;
            }
            _overlayModel.Elements.RemoveAt(currentIndex);
            _overlayModel.Elements.Insert(newIndex, element);
            items = buildItems();
            currentIndex = newIndex;
            updateOverlay();
            if (step < 0)
            {
                ElementUp?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                ElementDown?.Invoke(this, EventArgs.Empty);
            }
        }

        private void rename(string newName)
        {
            string name = legalizeName(newName);
            elementModel element = currentElement;
            if (element == null || string.IsNullOrEmpty(name))
            {
                return;
            }
            if (nameExists(name, element))
            {
                MessageBox.Show("An element with this name already exists.");
                return;
            }
            PreNameChange?.Invoke(this, EventArgs.Empty);
            element.ElementName = name;
            currentName = name;
            items = buildItems();
            updateOverlay();
            PostNameChange?.Invoke(this, EventArgs.Empty);
        }

        private void deleteElement()
        {
            if (currentElement == null)
            {
                return;
            }
            _overlayModel.Elements.RemoveAt(currentIndex);
            currentIndex = -1;
            items = buildItems();
            updateOverlay();
            ElementsListChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Writes the overlay file, the preview page, the final page beside the overlay and the
        /// instant page the server hands out, then lets the editor reload its preview.
        /// </summary>
        private void updateOverlay()
        {
            if (!isLoaded)
            {
                return;
            }
            List<elementModel> elements = _overlayModel.Elements;
            _overlayModel.saveToFile(currentFilePath);

            string preview = new overlayToHtml().convertOverlayToHtml(elements, currentIndex, overlayFolder, false);
            File.WriteAllText(previewPath, preview, Encoding.UTF8);

            string final = new overlayToHtml().convertOverlayToHtml(elements, currentIndex, overlayFolder, true);
            File.WriteAllText(Path.ChangeExtension(currentFilePath, ".html"), final, Encoding.UTF8);

            refreshKey++;
            string instant = new overlayToHtml().convertOverlayToHtml(elements, currentIndex, overlayFolder, true, true, refreshKey);
            globalFields._controller.setNewOverlay(instant, refreshKey);

            ValuesChanged?.Invoke(this, EventArgs.Empty);
        }

        private void publishCustomTexts(object sender, ElapsedEventArgs e)
        {
            try
            {
                string ids;
                string texts;
                _overlayModel.getCustomTexts(out ids, out texts);
                globalFields._controller.customTextIds = ids;
                globalFields._controller.customTextTexts = texts;
            }
            catch (Exception)
            {
                // the element list changed while it was read; the next tick publishes it
            }
        }

        #endregion

        /// <summary>
        /// The name made valid as a WPF element Name: letters, digits and '_' only, not starting
        /// with a digit. Every other character becomes '_'.
        /// </summary>
        public static string legalizeName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return "";
            }
            StringBuilder legalName = new StringBuilder();
            foreach (char c in name)
            {
                legalName.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
            }
            if (char.IsDigit(legalName[0]))
            {
                legalName.Insert(0, '_');
            }
            return legalName.ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
