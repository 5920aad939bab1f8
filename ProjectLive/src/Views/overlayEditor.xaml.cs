/*
 * Builds the overlay editor screen. One overlay view model, shared through a static property, is
 * both the data context and the source of events. The constructor subscribes to those events so
 * that the element list, the properties panel, the browser preview and a canvas of transformBox
 * adorners stay in step. There is one adorner per overlay element, and the list box index doubles
 * as the adorner's child index. Mouse drags and arrow keys move the selected box, resizes come
 * from the box itself, and live values go to the controller as a delimited string. Finished
 * transforms are written back to the view model as position, size and rotation.
 */
using Project_Live.Classes;
using Project_Live.Classes.Custom_Controls;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Media.Imaging;
using Project_Live.ViewModels;
using Project_Live.Models;
using System.IO.Compression;
using Project_Live.Classes.Helpers;
using Project_Live.Classes.Types;
using CefSharp;
using CefSharp.Wpf;

namespace Project_Live.Views
{
    /// <summary>
    /// Interaction logic for overlayEditor.xaml.
    /// Displays overlay object editor, element list, overlays, etc. Lots of stuff.
    /// </summary>
    public partial class OverlayEditor : UserControl
    {
        /// <summary>
        /// Overlay view model
        /// </summary>
        public static overlayViewModel _overlayViewModel
        {
            get
            {
                // Every editor instance reads the same globalFields view model, so handlers added
                // in the constructor attach to shared state.
                return globalFields.overlayVM;
            }
        }

        /// <summary>
        /// Tracks last selection of listbox
        /// </summary>
        public int lastIndex { get; set; }

        /// <summary>
        /// Triggered when new user input or overlay is loaded, based off the overlayViewModel event.
        /// </summary>
        /// <param name="sender">Overlay sender</param>
        /// <param name="e">EventArgs</param>
        private void OnValuesChanged(object sender, EventArgs e)
        {
            try
            {
                // Reloads the embedded browser so the preview shows the new values; any exception
                // from the reload is swallowed and the editor carries on.
                BrowserBrowser.Reload();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Index to move selection on name change
        /// </summary>
        public int previousIndex { get; set; }

        /// <summary>
        /// Intial point on next transform
        /// </summary>
        public Point initialPoint { get; set; } = new Point(0, 0);

        /// <summary>
        /// Number format that always uses a period as decimal separator.
        /// </summary>
        private NumberFormatInfo nfi = new NumberFormatInfo() { NumberDecimalSeparator = "." };

        /// <summary>
        /// Property window constructor
        /// </summary>
        public OverlayEditor()
        {
            InitializeComponent();

            // The view model must be the data context before the handlers below run, because
            // several of them cast DataContext back to overlayViewModel.
            DataContext = _overlayViewModel;

            _overlayViewModel.ValuesChanged += OnValuesChanged;
            // The Pre/PostNameChange pair saves the list's selected index before a rename and puts
            // it back afterwards, then renames the selected adorner to the new current name.
            _overlayViewModel.PreNameChange += (o, e) =>
            {
                previousIndex = ElementsListBox.SelectedIndex;
            };
            _overlayViewModel.PostNameChange += (o, e) =>
            {
                ElementsListBox.SelectedIndex = previousIndex;
                adornerNameChange();
            };
            // Loading an overlay or changing the element list throws away every adorner and builds
            // them again from the model. Indexes stay aligned with the list box this way.
            _overlayViewModel.OverlayLoaded += (o, e) =>
            {
                resetAdorners();
            };
            _overlayViewModel.TransformChanged += (o, e) =>
            {
                updateSelectedBox();
            };
            _overlayViewModel.ElementsListChanged += (o, e) =>
            {
                resetAdorners();
                BrowserBrowser.Reload();
            };
            _overlayViewModel.NewOverlayCreated += (o, e) =>
            {
                // A new overlay starts with an empty canvas; the boxes are only cleared here, not
                // rebuilt.
                TransformAdorners.Children.Clear();
            };
            // Moving an element up or down changes its position in the list, so the selection
            // follows the view model's currentIndex.
            _overlayViewModel.ElementUp += (o, e) =>
            {
                ElementsListBox.SelectedIndex = _overlayViewModel.currentIndex;
            };
            _overlayViewModel.ElementDown += (o, e) =>
            {
                ElementsListBox.SelectedIndex = _overlayViewModel.currentIndex;
            };

            BrowserBrowser.Initialized += (o, e) =>
            {
                BrowserBrowser.Reload();
            };
          

            // Builds boxes for whatever overlay the model already holds when the control is
            // created.
            addAllAdorners();
        }

        /// <summary>
        /// Adds a properties view for the given element type.
        /// </summary>
        /// <param name="type"></param>
        private void NewElementProperties(ElemType type)
        {
            // The properties view is given half the overlay width and height, which is the
            // overlay's centre point.
            PropertiesView newPropertiesView = new PropertiesView(type, _overlayViewModel.overlaySizeX / 2, _overlayViewModel.overlaySizeY / 2);

            propertiesPanel.Children.Add(newPropertiesView);
        }

        /// <summary>
        /// Event for when selecte element in the list box has changed.
        /// </summary>
        /// <param name="sender">Listbox sender.</param>
        /// <param name="e">EventArgs.</param>
        private void ElementsListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Adorners are rebuilt before anything else, so the box chosen further down by index
            // matches the list order.
            resetAdorners();
            ListBoxControlsPanel.Visibility = ElementsListBox.SelectedItem == null ? Visibility.Collapsed : Visibility.Visible;
            
            

            // Clearing the panel keeps at most one properties view on screen at a time.
            propertiesPanel.Children.Clear();
            
            // An empty AddedItems collection means the selection was cleared, for example by
            // deSelect setting the index to -1. In that case the selected box is released and no
            // properties view is shown.
            if (e.AddedItems == null || e.AddedItems.Count < 1)
            {
                selectedBox.deSelect();
                selectedBox = null;
                return;
            }

            selectSelectedItemAdorner();
            PropertiesView newPropertiesView = new PropertiesView(((ElementItem)(e.AddedItems[0])).elemType, _overlayViewModel.overlaySizeX / 2, _overlayViewModel.overlaySizeY / 2);

            propertiesPanel.Children.Add(newPropertiesView);
            Grid.SetRow(newPropertiesView, 0);
            

            overlayViewModel vm = DataContext as overlayViewModel;

            // The selected ElementItem is passed to the view model's SelectedChanged command,
            // which is the last step after the adorner and properties panel are updated.
            if (vm.SelectedChanged.CanExecute(ElementsListBox.SelectedItem))
            {
                vm.SelectedChanged.Execute(ElementsListBox.SelectedItem);
            }
        }

        /// <summary>
        /// Selects transform box at the same index as list.
        /// </summary>
        private void selectSelectedItemAdorner()
        {
            // The list index is used directly as the child index in TransformAdorners. This relies
            // on the list order matching the order in which addAllAdorners adds the elements.
            int selectedIndex = ElementsListBox.SelectedIndex;
            if (selectedIndex == -1)
            {
                return;
            }
            try
            {
                transformBox boxToSelect = (transformBox)TransformAdorners.Children[selectedIndex];
                selectBox(boxToSelect, true);
            }
            catch (Exception)
            {
                // On a failed lookup the canvas is rebuilt and the lookup runs once more; if that
                // retry also throws, the exception is not caught here.
                resetAdorners();
                transformBox boxToSelect = (transformBox)TransformAdorners.Children[selectedIndex];
                selectBox(boxToSelect, true);
            }
        }

        /// <summary>
        /// Triggered when editor window size is changed
        /// </summary>
        /// <param name="sender">Window that called.</param>
        /// <param name="e">EventArgs.</param>
        private void BrowserSizeChanged(object sender, SizeChangedEventArgs e)
        {


        }

        /// <summary>
        /// DEPRECATED: Triggered when element is being moved up.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void ElementUp(object sender, RoutedEventArgs e)
        {
            lastIndex = ElementsListBox.SelectedIndex;
        }

        /// <summary>
        /// Triggered when new element is clicked
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void NewElement(object sender, RoutedEventArgs e)
        {
            newElementDialog dialog = new newElementDialog();
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                // The element type and name are sent to the command as one comma-joined string,
                // "type,name".
                string newElementDialogString = dialog.selectedItem + "," + dialog.elementName;
                overlayViewModel overlayVM = DataContext as overlayViewModel;
                if (overlayVM.NewElementCommand.CanExecute(newElementDialogString))
                {
                    overlayVM.NewElementCommand.Execute(newElementDialogString);
                }
            }
            // The first row is selected whether the dialog was confirmed or cancelled.
            if (ElementsListBox.Items != null)
            {
                ElementsListBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Triggered when view menu button is pressed
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void ToEditor(object sender, RoutedEventArgs e)
        {
            goToEditor();
        }

        /// <summary>
        /// Triggered when Back option selected.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void ToMenu(object sender, RoutedEventArgs e)
        {
            MasterTabControl.SelectedIndex = 0;
        }

        /// <summary>
        /// Triggered when open menu button is pressed, opens an overlay file chosen in a file dialog.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OpenOverlay(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Overlay files | *.xml";
            // Nothing happens when the file dialog is cancelled.
            if (fileDialog.ShowDialog() != true)
            {
                return;
            }
            string path = fileDialog.FileName;
            overlayViewModel overlayVM = DataContext as overlayViewModel;

            if (overlayVM.OpenCommand.CanExecute(path))
            {
                overlayVM.OpenCommand.Execute(path);
            }
            // The editor tab is shown only if the open command left the model marked as loaded.
            // Otherwise MasterTabControl_SelectionChanged would send the tab straight back to the
            // menu.
            if (overlayVM.isLoaded)
            {
                goToEditor();
            }
        }
        
        /// <summary>
        /// Handles transition to editor view.
        /// </summary>
        private void goToEditor()
        {
            // Tab index 1 is the editor and index 0 is the menu. Changing the tab runs
            // MasterTabControl_SelectionChanged, which reverts to 0 while no overlay is loaded.
            MasterTabControl.SelectedIndex = 1;
            BrowserBrowser.Initialized += (o, e) =>
            {
                BrowserBrowser.Reload();
            };
        }

        /// <summary>
        /// Triggered when New menu button is pressed. Opens new overlay dialog window.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void NewOverlay(object sender, RoutedEventArgs e)
        {
            selectOverlayTemplate overlayDialog = new selectOverlayTemplate();
            overlayDialog.ShowDialog();
            if (overlayDialog.DialogResult == true)
            {
                overlayViewModel overlayVM = (DataContext as overlayViewModel);
                // Both commands receive "name,sizeX,sizeY,path"; the sizes are formatted with the
                // current culture.
                string overlayDialogString = overlayDialog.overlayName + "," + overlayDialog.overlaySizeX.ToString() + "," + overlayDialog.overlaySizeY.ToString() + "," + overlayDialog.overlayPath;
                if (overlayDialog.usingBlankTemplate)
                {
                    if (overlayVM.NewOverlayCommand.CanExecute(overlayDialogString))
                    {
                        overlayVM.NewOverlayCommand.Execute(overlayDialogString);
                    }

                }
                else
                {
                    // The template path has to be set on the view model before the command runs,
                    // because the command string itself carries no template path.
                    overlayVM.downloadedTemplatePath = overlayDialog.templatePath;
                    if (overlayVM.LoadDownloadedTemplateCommand.CanExecute(overlayDialogString))
                    {
                        overlayVM.LoadDownloadedTemplateCommand.Execute(overlayDialogString);
                    }
                }
                // Switches to the editor after a confirmed dialog even when the chosen command's
                // CanExecute returned false.
                goToEditor();
            }
        }

        /// <summary>
        /// Triggered when modify menu button is pressed
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void ModifyOverlay(object sender, RoutedEventArgs e)
        {
            overlayViewModel overlayVM = (DataContext as overlayViewModel);
            // The dialog opens pre-filled with the current name, size and file path, and its
            // result goes back as "name,sizeX,sizeY,filePath".
            overlayDialog overlayDialog = new overlayDialog(overlayVM.overlayName, overlayVM.overlaySizeX, overlayVM.overlaySizeY, overlayVM.currentFilePath);
            overlayDialog.Title = "Overlay Properties";
            overlayDialog.ShowDialog();
            if (overlayDialog.DialogResult == true)
            {
                string overlayDialogString = overlayDialog.name + "," + overlayDialog.sizeX.ToString() + "," + overlayDialog.sizeY.ToString() + "," + overlayDialog.filePath;
                if (overlayVM.ModifyOverlayCommand.CanExecute(overlayDialogString))
                {
                    overlayVM.ModifyOverlayCommand.Execute(overlayDialogString);
                }
            }
        }

        /// <summary>
        /// Handles transformation adorner viewbox reset as well as selection changes.
        /// </summary>
        public void resetAdorners()
        {
            // Clears the canvas, builds a fresh box per element and then reselects the box that
            // matches the list's selected index.
            TransformAdorners.Children.Clear();
            addAllAdorners();

            selectSelectedItemAdorner();
        }

        /// <summary>
        /// Triggered when name change is called in Project Live, changes name of element.
        /// </summary>
        public void adornerNameChange()
        {
            // Uses the box currently held in selectedBox, so this assumes a selection exists when
            // a rename finishes.
            selectedBox.Name = _overlayViewModel.currentName;
        }

        /// <summary>
        /// Updates selected box in Project Live.
        /// </summary>
        public void updateSelectedBox()
        {
            // Only the non-null transform parts are copied onto the selected box; any part the
            // view model has left null keeps the box's current value.
            if (_overlayViewModel.currentSize != null)
            {
                selectedBox.transformWidth = _overlayViewModel.currentSize.x;
                selectedBox.transformHeight = _overlayViewModel.currentSize.y;
            }

            if (_overlayViewModel.currentPosition != null)
            {
                selectedBox.transformPositionX = _overlayViewModel.currentPosition.x;
                selectedBox.transformPositionY = _overlayViewModel.currentPosition.y;
            }

            if (_overlayViewModel.currentRotation != null)
            {
                selectedBox.transformRotation = _overlayViewModel.currentRotation.value;
            }
        }

        /// <summary>
        /// Creates all transform adorners from the xml list.
        /// </summary>
        public void addAllAdorners()
        {
            overlayModel currentOverlay = _overlayViewModel._overlayModel;

            foreach (elementModel element in currentOverlay.Elements)
            {
                transformBox newBox = new transformBox();

                // Position and size are read from the element's property strings and split by
                // coordHelper into X and Y parts; rotation is a single number.
                coordHelper helper = new coordHelper();
                double startingPosX = Convert.ToDouble(helper.getPosX(element.GetPropertyString(PropertyType.Position)));
                double startingPosY = Convert.ToDouble(helper.getPosY(element.GetPropertyString(PropertyType.Position)));
                double startingSizeX = Convert.ToDouble(helper.getPosX(element.GetPropertyString(PropertyType.Size)));
                double startingSizeY = Convert.ToDouble(helper.getPosY(element.GetPropertyString(PropertyType.Size)));
                double startingAngle = Convert.ToDouble(element.GetPropertyString(PropertyType.Rotation));

                newBox.transformWidth = startingSizeX;
                newBox.transformHeight = startingSizeY;
                newBox.transformPositionX = startingPosX;
                newBox.transformPositionY = startingPosY;
                newBox.transformRotation = startingAngle;
                // Box names go through legalizeName. selectBox later finds the list item by
                // comparing this name to elementName, so a name changed by legalizing will not
                // match its list row.
                newBox.Name = overlayViewModel.legalizeName(element.ElementName);
                newBox.Focusable = true;


                // The size, position and rotation are bound to the box's transform properties, so
                // setting transformPositionX and the rest moves the box on the canvas. Rotation
                // goes through a converter into a RenderTransform around the box centre.
                newBox.SetBinding(FrameworkElement.HeightProperty, "transformHeight");
                newBox.SetBinding(FrameworkElement.WidthProperty, "transformWidth");
                newBox.SetBinding(UIElement.RenderTransformProperty, new Binding("transformRotation") { Converter = new rotationValueConverter() });
                newBox.RenderTransformOrigin = new Point(.5, .5);
                newBox.SetBinding(Canvas.TopProperty, "transformPositionY");
                newBox.SetBinding(Canvas.LeftProperty, "transformPositionX");

                newBox.Margin = new Thickness(-1000000);
                // Earlier elements draw on top. Element 0 gets a ZIndex of 10000 and element 3
                // gets 9997.
                Panel.SetZIndex(newBox, 10000 - (currentOverlay.Elements.IndexOf(element)));

                newBox.PreviewMouseLeftButtonDown += (o, e) =>
                {
                    // A drag starts only on an already selected box and not on a resize handle; a
                    // first click on another box just selects it on button up. The stored point is
                    // the mouse offset from the box position plus half its size. For a box at X
                    // 100 and 40 wide, a press at X 130 stores 130 - 100 + 20 = 50.
                    if (newBox.isSelected && !newBox.isMouseOverHandle)
                    {
                        Point mousePoint = Mouse.GetPosition(TransformAdorners);
                        initialPoint = new Point(mousePoint.X - newBox.transformPositionX + (newBox.transformWidth / 2), mousePoint.Y - newBox.transformPositionY + (newBox.transformHeight / 2));
                        // Capturing the mouse keeps MouseMove events coming while the pointer
                        // leaves the box. MoveBox and the button-up handler both check for this
                        // capture.
                        newBox.CaptureMouse();
                    }
                };

                newBox.MouseLeftButtonUp += (o, e) =>
                {
                    // A release that ends a captured drag commits the transform before capture is
                    // released. Then the clicked box becomes the selection if it was not already.
                    if (selectedBox != null)
                    {
                        if (selectedBox.IsMouseCaptured)
                        {
                            CompleteTransformation();
                        }
                        selectedBox.ReleaseMouseCapture();
                    }
                    
                    transformBox newSelectedBox = (transformBox)o;
                    if (newSelectedBox != selectedBox)
                    {
                        selectBox(newSelectedBox, false);
                    }
                };
                newBox.MouseMove += MoveBox;
                // Arrow keys reach this box only while it has keyboard focus, which selectBox
                // gives it.
                newBox.PreviewKeyDown += MoveBoxKey;
                newBox.TransformResize += ResizeBox;
                newBox.TransformComplete += (o, e) =>
                {
                    CompleteTransformation();
                };

                TransformAdorners.Children.Add(newBox);
            }
        }

        private void MoveBoxKey(object sender, KeyEventArgs e)
        {
            // The key is marked handled before the switch, so every key pressed over a focused box
            // is consumed, not only the arrows.
            e.Handled = true;

            transformBox keyBox = (transformBox)sender;

            switch (e.Key)
            {
                case Key.Left:
                    // Each arrow press moves the box one unit and commits at once. Keys other than
                    // the arrows return without committing.
                    keyBox.transformPositionX--;
                    break;
                case Key.Up:
                    keyBox.transformPositionY--;
                    break;
                case Key.Right:
                    keyBox.transformPositionX++;
                    break;
                case Key.Down:
                    keyBox.transformPositionY++;
                    break;
                default:
                    return;
            }
            CompleteTransformation();
        }

        /// <summary>
        /// These flags keep a Shift-drag on the axis it first picked until CompleteTransformation
        /// clears them at the end of the transform.
        /// </summary>
        bool _lockedToX = false;
        bool _lockedToY = false;
        private void MoveBox(object sender, MouseEventArgs e)
        {
            transformBox senderBox = (transformBox)sender;
            if (Mouse.LeftButton == MouseButtonState.Pressed && senderBox.isSelected && !senderBox.isMouseOverHandle && senderBox.IsMouseCaptured)
            {
                Point mousePosition = e.GetPosition(TransformAdorners);
                // Subtracting the stored offset turns the mouse position back into a box position.
                // Continuing the earlier example, a mouse at 150 gives 150 - 50 + 20 = 120, so the
                // box moves 20, the same as the pointer. The newPosition values are only used to
                // measure travel; the xTransform and yTransform values are the ones applied.
                double newPositionX = Math.Round(mousePosition.X - initialPoint.X + (senderBox.Width / 2));
                double newPositionY = Math.Round(mousePosition.Y - initialPoint.Y + (senderBox.Height / 2));

                double xTransform = Math.Round(mousePosition.X - initialPoint.X + (senderBox.Width / 2));
                double yTransform = Math.Round(mousePosition.Y - initialPoint.Y + (senderBox.Height / 2));

                if (Keyboard.IsKeyDown(Key.LeftShift))
                {
                    double xTraveled = Math.Abs(newPositionX - senderBox.transformPositionX);
                    double yTraveled = Math.Abs(newPositionY - senderBox.transformPositionY);

                    // With Shift held, X locks when horizontal travel beats vertical travel by
                    // more than 10; Y locks as soon as vertical travel is at least equal. A travel
                    // of 25 across and 5 down locks X. A travel of 12 across and 5 down matches
                    // neither branch, so the box stays still until the gap grows.
                    if ((xTraveled > yTraveled + 10 || _lockedToX) && !_lockedToY)
                    {
                        senderBox.transformPositionX = xTransform;
                        _lockedToX = true;
                        _lockedToY = false;
                    }
                    else if (((xTraveled <= yTraveled) || _lockedToY) && !_lockedToX)
                    {
                        _lockedToY = true;
                        _lockedToX = false;
                        senderBox.transformPositionY = yTransform;
                    }
                }
                else
                {
                    senderBox.transformPositionX = xTransform;
                    senderBox.transformPositionY = yTransform;
                }

                // Sends the live position to the controller on every move; the view model is only
                // updated when the drag completes.
                sendTransformData(true, senderBox.transformPositionX.ToString(nfi) + "," + senderBox.transformPositionY.ToString(nfi), PropertyType.Position, selectedBox.Name);
            }
        }

        public string toPeriodDecimal(string param)
        {
            // Formats 1.2 with the current culture and takes its second character, which is that
            // culture's decimal separator, then replaces every occurrence of that character in the
            // input with a period. Under a comma culture, "3,5" becomes "3.5".
            double period = 1.2d;
            string sub = period.ToString().Substring(1, 1);

            return param.Replace(sub, ".");
        }
        private void CompleteTransformation()
        {
            // Clears the Shift axis lock, then writes the selected box's position, size and
            // rotation back into the view model in that order.
            _lockedToX = false;
            _lockedToY = false;
            elementPosition pos = new elementPosition(selectedBox.transformPositionX, selectedBox.transformPositionY);
            elementSize size = new elementSize(selectedBox.transformWidth, selectedBox.transformHeight);
            angle theta = new angle(selectedBox.transformRotation);

            _overlayViewModel.currentPosition = pos;
            _overlayViewModel.currentSize = size;
            _overlayViewModel.currentRotation = theta;
        }

        private void ResizeBox(object sender, transformResizeEventArgs e)
        {
            // During a resize only the live size string is sent; the view model is updated later,
            // when the box raises TransformComplete.
            sendTransformData(true, selectedBox.transformWidth.ToString(nfi) + "," + selectedBox.transformHeight.ToString(nfi), PropertyType.Size, selectedBox.Name);
        }

        private void sendTransformData(bool isTransforming, string value, PropertyType property, string name)
        {
            // The resulting string joins four fields with the literal separator text. A box named
            // "logo" dragged to 120,45 gives
            // "truetransformSeparator120,45transformSeparatorpositiontransformSeparatorlogo".
            string separator = "transformSeparator";
            string isTransformingString = isTransforming.ToString().ToLower();
            string propertyString = property.ToString().ToLower();

            globalFields._controller.transformData = isTransformingString + separator + value + separator + propertyString + separator + name;
        }


        private void selectBox(transformBox newSelectedBox, bool invokedByListBox)
        {
            if (selectedBox != null)
            {
                // The old box is deselected and unflagged before the new one takes its place, so
                // only one box reports isSelected.
                selectedBox.deSelect();
            }

            if (selectedBox != null)
                selectedBox.isSelected = false;

            selectedBox = newSelectedBox;

            selectedBox.select();

            ElementItem matchingItem = _overlayViewModel.items.Find(x => x.elementName == selectedBox.Name);

            // Focus moves to the box so that arrow keys reach MoveBoxKey.
            Keyboard.Focus(selectedBox);


            // A selection that came from clicking a box is pushed back into the list. That raises
            // ElementsListBox_OnSelectionChanged, which rebuilds the adorners and calls this
            // method again with invokedByListBox set, which ends the round trip.
            if (matchingItem != null && !invokedByListBox)
            {
                ElementsListBox.SelectedItem = matchingItem;
                ElementsListBox.ScrollIntoView(matchingItem);
            }
        }

        /// <summary>
        /// The box currently being edited; it is null after the selection is cleared.
        /// </summary>
        public transformBox selectedBox { get; set; }

        /// <summary>
        /// Triggered when messages menu IconButton is clicked, opens a terminal-like status log.
        /// </summary>
        /// <param name="sender">Source object.</param>
        /// <param name="e">EventArgs.</param>
        private void ShowMessages(object sender, RoutedEventArgs e)
        {
            messagesWindow messageView = new messagesWindow(_overlayViewModel.arguments);
            messageView.ShowDialog();
        }

        /// <summary>
        /// Triggered when element is marked to be moved down in the order of the elements list.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void ElementDown(object sender, RoutedEventArgs e)
        {
            lastIndex = ElementsListBox.SelectedIndex;
        }

        /// <summary>
        /// Triggered when sidebar has resized
        /// </summary>
        /// <param name="sender">Source object.</param>
        /// <param name="e">Event args.</param>
        private void ResizeSidebar(object sender, DragDeltaEventArgs e)
        {
            // The list row height stays between 120 and 40 less than the properties grid height.
            // For example, a height of 200 dragged up by 100 would give 100, so it is set to 120.
            if ((ListBoxRow.Height.Value + e.VerticalChange) < 120)
            {
                ListBoxRow.Height = new GridLength(120);
            }
            else if ((ListBoxRow.Height.Value + e.VerticalChange) > propertiesGrid.ActualHeight - 40)
            {
                ListBoxRow.Height = new GridLength(propertiesGrid.ActualHeight - 40);
            }
            else
            {
                ListBoxRow.Height = new GridLength(ListBoxRow.Height.Value + e.VerticalChange);
            }
        }

        /// <summary>
        /// Triggered when editor thumb is moved, uses velocity to determine if movement should occur
        /// </summary>
        /// <param name="sender">Source of the thumb movement event.</param>
        /// <param name="e">Event arguments.</param>
        private void ResizeEditor(object sender, DragDeltaEventArgs e)
        {
            // Dragging right is ignored once the right grid is narrower than 270, and dragging
            // left is ignored once the editor is narrower than 500.
            if (((RightGrid.ActualWidth < 270 && e.HorizontalChange > 0) || (EditorGrid.ActualWidth < 500 && e.HorizontalChange < 0)))
            {
                return;
            }
            // The thumb sits left of the right column, so a negative horizontal change widens it.
            // A width of 300 with a change of -20 becomes 320.
            RightColumnDefinition.Width = new GridLength(RightColumnDefinition.Width.Value - e.HorizontalChange);
        }

        /// <summary>
        /// Triggered when window size is changed.
        /// </summary>
        /// <param name="windowWidth">New window width.</param>
        public void sizeChanged(double windowWidth)
        {
            // Keeps at least 500 units for the editor; a window 1200 wide caps the right column at
            // 700.
            if (RightColumnDefinition.Width.Value > windowWidth - 500)
            {
                RightColumnDefinition.Width = new GridLength(windowWidth - 500);
            }
            // The list row is only capped when the grid is taller than 40, so the new height is
            // never zero or negative.
            if (ListBoxRow.Height.Value > (propertiesGrid.ActualHeight - 40) && propertiesGrid.ActualHeight > 40)
            {
                ListBoxRow.Height = new GridLength(propertiesGrid.ActualHeight - 40);
            }
        }

        /// <summary>
        /// Keeps the menu tab selected while no overlay is loaded.
        /// </summary>
        /// <param name="sender">Source object.</param>
        /// <param name="e">EventArgs.</param>
        private void MasterTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While no overlay is loaded, any tab change is turned back to the menu tab.
            if (((overlayViewModel)DataContext).isLoaded)
            {
                return;
            }
            else
            {
                MasterTabControl.SelectedIndex = 0;
            }
        }

        private void BlankAreaPressed(object sender, MouseButtonEventArgs e)
        {
            // A press over any adorner is left to that box's own handlers; only a press over empty
            // space clears the selection.
            foreach (var child in TransformAdorners.Children)
            {
                if (((transformBox)child).IsMouseOverBox)
                {
                    return;
                }
            }
            deSelect();
        }

        private void deSelect()
        {
            // An index of -1 raises SelectionChanged with no added items, which clears the
            // properties panel and the selected box.
            ElementsListBox.SelectedIndex = -1;
        }

        private void ShowUseOverlay(object sender, RoutedEventArgs e)
        {
            // Both the use-overlay and messages windows open modally and block the editor until
            // they are closed.
            useOverlayDialog dialog = new useOverlayDialog();
            dialog.ShowDialog();
        }
    }
}
