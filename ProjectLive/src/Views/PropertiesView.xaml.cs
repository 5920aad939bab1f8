/*
 * Builds a properties panel for one overlay element, one row of label and editor per property. The
 * constructor asks elementHelper which PropertyType values the element type has and hands each one
 * to CreatePropertySelector, which adds rows to PropertyStackPanel in that order. Every editor
 * binds to a "current…" property of OverlayEditor._overlayViewModel, the shared view model set as
 * DataContext, so edits go straight into it. The file-picker buttons write chosen paths to the
 * same view model, and the position and size selectors declared in the markup are set directly by
 * the image picker and by the center and fill handlers.
 */
using System;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using CefSharp;
using Project_Live.Classes;
using Project_Live.Classes.Custom_Controls;
using Project_Live.Classes.Types;
using Project_Live.ViewModels;

namespace Project_Live.Views
{
	/// <summary>
	/// Interaction logic for PropertiesView.xaml
	/// </summary>
	public partial class PropertiesView
	{
		public static double lastY = 0;
		public static double lastX = 0;
		public static double lastYSize = 0;
		public static double lastXSize = 0;

		private static readonly List<PropertyType> UniversalPropertyTypes = elementHelper.universalPropertyTypes;
		/// <summary>
		/// The overlay's center point as passed to the constructor. CenterScreenClick and
		/// FillScreenClick read these values, and the parameterless constructor leaves both at 0.
		/// </summary>
		public int overlayCenterX { get; set; }
		public int overlayCenterY { get; set; }

		/// <summary>
		/// Each read builds a new Grid with an 85-pixel label column and a star-sized editor
		/// column. Because every case gets its own instance, cases that add a third column for a
		/// button or unit label change only their own row.
		/// </summary>
		public Grid PublicGrid
		{
			get
			{
				Grid propertyGridItem = new Grid();
				ColumnDefinition column1 = new ColumnDefinition { Width = new GridLength(85) };
				ColumnDefinition column2 = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
				propertyGridItem.ColumnDefinitions.Add(column1);
				propertyGridItem.ColumnDefinitions.Add(column2);

				return propertyGridItem;
			}
		}

		/// <summary>
		/// Same two-column layout as PublicGrid, but the caller sets the label column width. Rows
		/// with longer labels, such as "Bar Color" or "Top Margin", pass 100.
		/// </summary>
		public Grid CustomGrid(int width)
		{
			Grid propertyGridItem = new Grid();
			ColumnDefinition column1 = new ColumnDefinition { Width = new GridLength(width) };
			ColumnDefinition column2 = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
			propertyGridItem.ColumnDefinitions.Add(column1);
			propertyGridItem.ColumnDefinitions.Add(column2);

			return propertyGridItem;
		}

		/// <summary>
		/// Gap between the label column and each editor. Editors use it as their left margin. The
		/// right margin is 20 when the editor ends the row and 0 when a button or unit column
		/// follows it.
		/// </summary>
		private double _leftMargin = 12;
		/// <summary>
		/// x and y are stored as the overlay center for the center and fill buttons. The type
		/// decides which property rows are built.
		/// </summary>
		public PropertiesView(ElemType type, int x, int y)
		{
			InitializeComponent();

			// Every Binding created below has a path but no source, so it resolves against this
			// DataContext. If _overlayViewModel is still null at this point, none of the editors
			// has a source to read or write.
			this.DataContext = OverlayEditor._overlayViewModel;
			overlayCenterX = x;
			overlayCenterY = y;

			InitializeProperties(type);
		}

		/// <summary>
		/// Loads only the markup. No property rows are built, and the center stays at 0, so Center
		/// and Fill move the element to 0,0.
		/// </summary>
		public PropertiesView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Builds the rows for one element type. Calling it a second time would append a second set
		/// of rows, because nothing clears PropertyStackPanel first.
		/// </summary>
		private void InitializeProperties(ElemType type)
		{
			//add control to UI based on user settings
			elementHelper helpers = new elementHelper();

			// Rows appear in the order GetElementProperties returns them. A header such as "Text
			// Outline" sits above the rows that come after it, so that order decides which section
			// a row like "Color" falls under. A repeated value produces a repeated row.
			foreach (PropertyType propertyType in helpers.GetElementProperties(type))
			{
				CreatePropertySelector(propertyType);
			}
		}

		/// <summary>
		/// Adds the controls for one property. Most cases add a single labelled row. Some first add
		/// a full-width section title, and VisibleDuration also adds a test button. A PropertyType
		/// with no case here adds nothing.
		/// </summary>
		private void CreatePropertySelector(PropertyType propertyType)
		{
			switch (propertyType)
			{
				case PropertyType.FontFamily:
					#region font family
					Grid gridFontFamily = PublicGrid;
					TextBlock fontTitle = new TextBlock { Text = "Font" };
					fontTextBox fontFamilyTextBox = new fontTextBox()
					{
						Height = 28,
						Margin = new Thickness(_leftMargin, 4, 20, 4)
					};
					// TwoWay with PropertyChanged pushes the chosen font to the view model as soon
					// as the control's SelectedFont changes, rather than when focus leaves it.
					fontFamilyTextBox.SetBinding(fontTextBox.SelectedFontProperty,
						new Binding("currentFontFamily")
						{
							UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
							Mode = BindingMode.TwoWay
						});

					gridFontFamily.Children.Add(fontTitle);
					Grid.SetColumn(fontTitle, 0);
					gridFontFamily.Children.Add(fontFamilyTextBox);
					Grid.SetColumn(fontFamilyTextBox, 1);
					PropertyStackPanel.Children.Add(gridFontFamily);
					break;
				#endregion

				case PropertyType.FontSize:
					#region font size
					Grid gridFont = PublicGrid;
					TextBlock fontSizeTitle = new TextBlock();
					fontSizeTitle.Text = "Font Size";
					numericUpDown fontSizeSelector = new numericUpDown();
                    fontSizeSelector.Height = 28;
                    fontSizeSelector.Margin = new Thickness( _leftMargin, 4, 20, 4);
                    // The Pixels value type and the 0 to 1638 bounds are handed to the
                    // numericUpDown control; any clamping or formatting of them happens inside
                    // that control.
                    fontSizeSelector.valueType = numericUpDown.numberValueType.Pixels;
                    fontSizeSelector.minValue = 0;
                    fontSizeSelector.maxValue = 1638;
					// The TwoWay binding lets changes made elsewhere in the view model, as well as
					// the user's edits, show up in the selector.
					fontSizeSelector.SetBinding(numericUpDown.CurrentValueProperty, new Binding("currentFontSize")
					{
						UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
						Mode = BindingMode.TwoWay
					});

					gridFont.Children.Add(fontSizeTitle);
					Grid.SetColumn(fontSizeTitle, 0);
					gridFont.Children.Add(fontSizeSelector);
					Grid.SetColumn(fontSizeSelector, 1);
					PropertyStackPanel.Children.Add(gridFont);

					break;
				#endregion

				case PropertyType.Text:
					#region text

					Grid gridText = PublicGrid;
					TextBlock textTitle = new TextBlock();
					textTitle.Text = "Text";
					// The label aligns to the top so it stays level with the first line of the
					// 84-pixel multi-line box instead of centring against it.
					textTitle.VerticalAlignment = VerticalAlignment.Top;
					// AcceptsReturn lets Enter add line breaks to the text. AcceptsTab is false,
					// so Tab still moves focus out of the box.
					roundedTextBox textTextBox = new roundedTextBox()
					{
						Height = 84,
						Margin = new Thickness(_leftMargin, 4, 20, 4),
						TextWrapping = TextWrapping.Wrap,
						AcceptsReturn = true,
						AcceptsTab = false,
						VerticalContentAlignment = VerticalAlignment.Top
					};

					// TextBox.Text binds two-way by default in WPF, and the PropertyChanged
					// trigger sends every keystroke to currentText instead of waiting for focus to
					// leave.
					textTextBox.SetBinding(TextBox.TextProperty, new Binding("currentText")
					{
						UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
					});

					gridText.Children.Add(textTitle);
					Grid.SetColumn(textTitle, 0);
					gridText.Children.Add(textTextBox);
					Grid.SetColumn(textTextBox, 1);
					// The Text, Text Path and Data rows all follow currentIsLocalText. This row
					// uses visibilityConverter and the other two use visibilityConverterOpp, so
					// keep all three bindings on the same flag.
					gridText.SetBinding(VisibilityProperty, new Binding("currentIsLocalText")
					{
						Converter = new visibilityConverter()
					});
					PropertyStackPanel.Children.Add(gridText);
					break;
				#endregion

				case PropertyType.Path:
					#region path
					Grid gridPath = PublicGrid;
					// Adds a 56-pixel third column for the pencil button. The button is 28 wide
					// with margins of 4 and 20, which takes 52 of those 56 pixels.
					ColumnDefinition buttonColumn = new ColumnDefinition();
					buttonColumn.Width = new GridLength(56);
					gridPath.ColumnDefinitions.Add(buttonColumn);
					TextBlock pathTitle = new TextBlock { Text = "Path" };
					// The box is read-only, so the path can only change through OnPathClick, which
					// writes currentPath on the view model. This box then updates through its
					// binding.
					roundedTextBox pathTextBox = new roundedTextBox
					{
						Height = 28,
						IsReadOnly = true,
						Margin = new Thickness(_leftMargin, 4, 0, 4)
					};

					pathTextBox.SetBinding(TextBox.TextProperty, new Binding("currentPath"));

					circleButton pathButton = new circleButton
					{
						Width = 28,
						Height = 28,
						Margin = new Thickness(4, 0, 20, 0),
						IsTabStop = false
					};
					// Opens the image picker. Besides setting the path, that handler also resizes
					// and repositions the element.
					pathButton.Click += OnPathClick;

					Image pencilIconImage = new Image { Height = 20, Width = 20 };
					// Loads the icon from the application's embedded resources through a pack URI.
					// Each row that shows the pencil builds its own BitmapImage from the same
					// resource.
					BitmapImage pathPencilIcon = new BitmapImage(new Uri("pack://application:,,,/Resources/pencilIcon.png"));
					pencilIconImage.Source = pathPencilIcon;
					pathButton.Content = pencilIconImage;

					gridPath.Children.Add(pathTitle);
					Grid.SetColumn(pathTitle, 0);
					gridPath.Children.Add(pathTextBox);
					Grid.SetColumn(pathTextBox, 1);
					gridPath.Children.Add(pathButton);
					Grid.SetColumn(pathButton, 2);
					PropertyStackPanel.Children.Add(gridPath);
					break;
				#endregion

				case PropertyType.TextPath:
					#region text path
					Grid gridTextPath = PublicGrid;
					// Same three-column layout as the Path row, but its button opens
					// OnTextPathClick, which has no file-type filter.
					ColumnDefinition textPathButtonColumn = new ColumnDefinition();
					textPathButtonColumn.Width = new GridLength(56);
					gridTextPath.ColumnDefinitions.Add(textPathButtonColumn);
					TextBlock textPathTitle = new TextBlock { Text = "Text Path" };
					roundedTextBox textPathTextBox = new roundedTextBox
					{
						Height = 28,
						IsReadOnly = true,
						Margin = new Thickness(_leftMargin, 4, 0, 4)
					};

					textPathTextBox.SetBinding(TextBox.TextProperty, new Binding("currentTextPath"));

					circleButton textPathButton = new circleButton
					{
						Width = 28,
						Height = 28,
						Margin = new Thickness(4, 0, 20, 0),
						IsTabStop = false
					};
					textPathButton.Click += OnTextPathClick;

					Image textPathPencilIconImage = new Image { Height = 20, Width = 20 };
					BitmapImage textPathPencilIcon = new BitmapImage(new Uri("pack://application:,,,/Resources/pencilIcon.png"));
					textPathPencilIconImage.Source = textPathPencilIcon;
					textPathButton.Content = textPathPencilIconImage;

					gridTextPath.Children.Add(textPathTitle);
					Grid.SetColumn(textPathTitle, 0);
					gridTextPath.Children.Add(textPathTextBox);
					Grid.SetColumn(textPathTextBox, 1);
					gridTextPath.Children.Add(textPathButton);
					Grid.SetColumn(textPathButton, 2);

					// Uses the same flag as the Text row, so flipping the Custom Text switch swaps
					// this file-path row with the inline text box.
					gridTextPath.SetBinding(VisibilityProperty, new Binding("currentIsLocalText")
					{
						Converter = new visibilityConverterOpp()
					});

					PropertyStackPanel.Children.Add(gridTextPath);
					break;
				#endregion

				case PropertyType.ForeColor:
					#region color
					Grid gridForeColor = PublicGrid;
					TextBlock colorTitle = new TextBlock();
					colorTitle.Text = "Color";
					colorSelectionTextbox colorSelectionCb = new colorSelectionTextbox();
                    colorSelectionCb.Height = 28;
                    colorSelectionCb.Margin = new Thickness( _leftMargin, 4, 20, 4);
					colorSelectionCb.SetBinding(colorSelectionTextbox.SelectedColorProperty, new Binding("currentColor")
					{
						UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
						Mode = BindingMode.TwoWay
					});

					gridForeColor.Children.Add(colorTitle);
					Grid.SetColumn(colorTitle, 0);
					gridForeColor.Children.Add(colorSelectionCb);
					Grid.SetColumn(colorSelectionCb, 1);
					PropertyStackPanel.Children.Add(gridForeColor);
					break;
				#endregion

				case PropertyType.TextOutlineThickness:
					// Section title for the outline settings. It uses a plain Grid with no columns
					// so the title spans the full width. FindResource throws if the
					// "SourceSansSemiBold" resource cannot be found from this view.
					Grid gridTextOutlineTitle = new Grid();
					TextBlock outlineThicknessTitle = new TextBlock
					{
						Text = "Text Outline",
						FontSize = 17,
						Margin = new Thickness(20, 8, 0, 6),
						VerticalAlignment = VerticalAlignment.Center,
						FontFamily = (FontFamily)FindResource("SourceSansSemiBold")
				};
					gridTextOutlineTitle.Children.Add(outlineThicknessTitle);

					// The thickness selector takes the same Pixels type and 0 to 1638 bounds as
					// the font size rows.
					Grid thicknessGrid = PublicGrid;
					TextBlock thicknessTitle = new TextBlock
					{
						Text = "Thickness"
					};

					numericUpDown thicknessSelector = new numericUpDown
					{
						Height = 28,
						Margin = new Thickness(_leftMargin, 4, 20, 4),
						valueType = numericUpDown.numberValueType.Pixels,
						minValue = 0,
						maxValue = 1638
					};

					thicknessSelector.SetBinding(numericUpDown.CurrentValueProperty, new Binding("currentTextOutlineThickness")
					{
						UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
						Mode = BindingMode.TwoWay
					});

					thicknessGrid.Children.Add(thicknessTitle);
					Grid.SetColumn(thicknessTitle, 0);
					thicknessGrid.Children.Add(thicknessSelector);
					Grid.SetColumn(thicknessSelector, 1);

					// The title is added before the thickness row, so the heading sits directly
					// above it in the stack.
					PropertyStackPanel.Children.Add(gridTextOutlineTitle);
					PropertyStackPanel.Children.Add(thicknessGrid);
					break;

				case PropertyType.TextOutlineColor:
					#region text outline color
					// Labelled only "Color". It reads as the outline color only because it follows
					// the "Text Outline" heading in the property order.
					Grid gridTextOutlineColor = PublicGrid;
					TextBlock textOutlineColorTitle = new TextBlock();
					textOutlineColorTitle.Text = "Color";
					colorSelectionTextbox textOutlineColor = new colorSelectionTextbox();
                    textOutlineColor.Height = 28;
                    textOutlineColor.Margin = new Thickness( _leftMargin, 4, 20, 4);
					textOutlineColor.SetBinding(colorSelectionTextbox.SelectedColorProperty, new Binding("currentTextOutlineColor")
					{
						UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
						Mode = BindingMode.TwoWay
					});

					gridTextOutlineColor.Children.Add(textOutlineColorTitle);
					Grid.SetColumn(textOutlineColorTitle, 0);
					gridTextOutlineColor.Children.Add(textOutlineColor);
					Grid.SetColumn(textOutlineColor, 1);

					PropertyStackPanel.Children.Add(gridTextOutlineColor);
					break;

				#endregion
				
				case PropertyType.TextAlignment:
					#region align
					Grid gridAlign = PublicGrid;
					TextBlock alignTitle = new TextBlock { Text = "Align" };
					// The three strings are the items the SelectedItem binding compares against.
					// textAlignValueConverter must turn the view model value into exactly one of
					// these strings, or no item shows as selected.
					roundedComboBox alignCb = new roundedComboBox();
					alignCb.Items.Add("Left");
					alignCb.Items.Add("Center");
					alignCb.Items.Add("Right");
					// Selector.SelectedItem binds two-way by default, so choosing an item sends
					// the string back through the converter's reverse conversion into
					// currentTextAlignment.
					alignCb.SetBinding(Selector.SelectedItemProperty, new Binding("currentTextAlignment")
					{
						Converter = new textAlignValueConverter()
					});
                    alignCb.Margin = new Thickness( _leftMargin, 4, 20, 4);
					gridAlign.Children.Add(alignTitle);
					Grid.SetColumn(alignTitle, 0);
					gridAlign.Children.Add(alignCb);
					Grid.SetColumn(alignCb, 1);
					PropertyStackPanel.Children.Add(gridAlign);
					break;
				#endregion

				case PropertyType.IsCustomText:
					#region is local text

					// "Text Data" section title, built like the other full-width headings.
					Grid gridTextDataTitle = new Grid();
					TextBlock textLocalTextTitle = new TextBlock
					{
						Text = "Text Data",
						FontSize = 17,
						Margin = new Thickness(20, 8, 0, 6),
						VerticalAlignment = VerticalAlignment.Center,
						FontFamily = (FontFamily)FindResource("SourceSansSemiBold")
					};
					gridTextDataTitle.Children.Add(textLocalTextTitle);

					Grid gridLocalText = PublicGrid;
					// The empty label keeps column 0 so the switch lines up with the editors in
					// the other rows.
					TextBlock localTextTitle = new TextBlock {Text = ""};
					toggleSwitch localTextSwitch = new toggleSwitch();
					localTextSwitch.toggleBoxText = "Custom Text";
					// Writing currentIsLocalText from this switch is what shows or hides the Text,
					// Text Path and Data rows through their visibility bindings.
					localTextSwitch.SetBinding(toggleSwitch.IsToggledProperty,
						new Binding("currentIsLocalText")
						{
							Mode = BindingMode.TwoWay
						});
                    localTextSwitch.Margin = new Thickness( _leftMargin, 4, 20, 4);
					gridLocalText.Children.Add(localTextTitle);
					Grid.SetColumn(localTextTitle, 0);
					gridLocalText.Children.Add(localTextSwitch);
					Grid.SetColumn(localTextSwitch, 1);
					PropertyStackPanel.Children.Add(gridTextDataTitle);
					PropertyStackPanel.Children.Add(gridLocalText);
					break;
				#endregion

				case PropertyType.FlightDataSource:
					#region selection
					Grid gridFlightType = PublicGrid;
					TextBlock flightTypeTitle = new TextBlock { Text = "Data" };
					// Each displayed string must match what flightDataConverter produces for the
					// view model's value. Adding a data source means adding both a string here and
					// a mapping in that converter.
					roundedComboBox flightTypeCb = new roundedComboBox();
					flightTypeCb.Items.Add("None");
					flightTypeCb.Items.Add("Aircraft Type");
					flightTypeCb.Items.Add("Altitude");
					flightTypeCb.Items.Add("Heading");
					flightTypeCb.Items.Add("Ground Speed");
					flightTypeCb.Items.Add("Airspeed");
					flightTypeCb.Items.Add("Vertical Speed");
					flightTypeCb.Items.Add("Latitude");
					flightTypeCb.Items.Add("Longitude");
					flightTypeCb.Items.Add("Departure");
					flightTypeCb.Items.Add("Arrival");
					flightTypeCb.Items.Add("Callsign");
					flightTypeCb.Items.Add("DTG");
					flightTypeCb.Items.Add("Flight Distance");
					flightTypeCb.Items.Add("Flight Percentage");
					flightTypeCb.Items.Add("ETA");
					flightTypeCb.Items.Add("TTG");
					flightTypeCb.Items.Add("Simulator Zulu");
					flightTypeCb.Items.Add("Real Zulu");
					flightTypeCb.Items.Add("FPS");
					flightTypeCb.Items.Add("METAR");

					// Like the align box, SelectedItem binds two-way by default, so a new
					// selection goes back to currentFlightDataSource through the converter.
					flightTypeCb.SetBinding(Selector.SelectedItemProperty, new Binding("currentFlightDataSource")
					{
						Converter = new flightDataConverter()
					});
                    flightTypeCb.Margin = new Thickness( _leftMargin, 4, 20, 4);
					gridFlightType.Children.Add(flightTypeTitle);
					Grid.SetColumn(flightTypeTitle, 0);
					gridFlightType.Children.Add(flightTypeCb);
					Grid.SetColumn(flightTypeCb, 1);

					// Shown or hidden together with the Text Path row, on the opposite side of the
					// flag from the Text row.
					gridFlightType.SetBinding(VisibilityProperty, new Binding("currentIsLocalText")
					{
						Converter = new visibilityConverterOpp()
					});
					PropertyStackPanel.Children.Add(gridFlightType);
					break;
				#endregion

				case PropertyType.BrowserUri:
					#region browser
					Grid gridBrowserURL = PublicGrid;
					TextBlock browserURLTitle = new TextBlock { Text = "URL" };
					roundedTextBox browserURLTextbox = new roundedTextBox
					{
						Height = 28,
						Margin = new Thickness(_leftMargin, 4, 20, 4)
					};
					// TwoWay without an explicit trigger uses the TextBox default of LostFocus, so
					// the view model gets the URL when the box loses focus, not on each keystroke.
					browserURLTextbox.SetBinding(TextBox.TextProperty, new Binding("currentBrowserUri")
					{
						Mode = BindingMode.TwoWay
					});

					gridBrowserURL.Children.Add(browserURLTitle);
					Grid.SetColumn(browserURLTitle, 0);
					gridBrowserURL.Children.Add(browserURLTextbox);
					Grid.SetColumn(browserURLTextbox, 1);
					PropertyStackPanel.Children.Add(gridBrowserURL);
					break;
				#endregion

				case PropertyType.TopText:
					#region top text
					// Title for the top-text section. Its font family, size, color and margin rows
					// come from separate PropertyType cases.
					Grid textEditGridTop = new Grid();
					TextBlock editTopTextTitle = new TextBlock
					{
						Text = "Top Text Properties",
						FontSize = 17,
						Margin = new Thickness(20, 8, 0, 6),
						VerticalAlignment = VerticalAlignment.Center,
						FontFamily = (FontFamily)FindResource("SourceSansSemiBold")
					};
					textEditGridTop.Children.Add(editTopTextTitle);

					Grid gridTopText = PublicGrid;
					TextBlock topTextTitle = new TextBlock { Text = "Top text" };
					roundedTextBox topTextTextbox = new roundedTextBox
					{
						Height = 28,
						Margin = new Thickness(_leftMargin, 4, 20, 4)
					};
					// With the TextBox defaults, this binding is two-way and updates
					// currentTopText when the box loses focus.
					topTextTextbox.SetBinding(TextBox.TextProperty, new Binding("currentTopText"));

					gridTopText.Children.Add(topTextTitle);
					Grid.SetColumn(topTextTitle, 0);
					gridTopText.Children.Add(topTextTextbox);
					Grid.SetColumn(topTextTextbox, 1);
					PropertyStackPanel.Children.Add(textEditGridTop);
					PropertyStackPanel.Children.Add(gridTopText);
					break;
				#endregion

				case PropertyType.LandingRateText:
					#region landingText
					// Title for the landing-rate section. The text box under it is labelled
					// "Suffix" and binds to currentLandingRateText.
					Grid textEditGridBottom = new Grid();
					TextBlock editBottomTextTitle = new TextBlock
					{
						Text = "Landing Rate Text Properties",
						FontSize = 17,
						Margin = new Thickness(20, 8, 0, 6),
						VerticalAlignment = VerticalAlignment.Center,
						FontFamily = (FontFamily)FindResource("SourceSansSemiBold")
					};
					textEditGridBottom.Children.Add(editBottomTextTitle);

					Grid gridBottomText = PublicGrid;
					TextBlock bottomTextTitle = new TextBlock { Text = "Suffix" };
					roundedTextBox bottomTextTextbox = new roundedTextBox
					{
						Height = 28,
						Margin = new Thickness(_leftMargin, 4, 20, 4)
					};
					// Like the top text box, this updates the view model when focus leaves the
					// box.
					bottomTextTextbox.SetBinding(TextBox.TextProperty, new Binding("currentLandingRateText"));

					gridBottomText.Children.Add(bottomTextTitle);
					Grid.SetColumn(bottomTextTitle, 0);
					gridBottomText.Children.Add(bottomTextTextbox);
					Grid.SetColumn(bottomTextTextbox, 1);
					PropertyStackPanel.Children.Add(textEditGridBottom);
					PropertyStackPanel.Children.Add(gridBottomText);
					break;
				#endregion

				case PropertyType.BackgroundImage:
					#region background selection
					// Builds its columns by hand instead of through PublicGrid. The label column
					// is 100 pixels to fit "Background", followed by the star editor column and a
					// 56-pixel button column.
					Grid gridBackgroundImage = new Grid();
					ColumnDefinition columnDefinitionImgTitleBackground = new ColumnDefinition();
					ColumnDefinition columnDefinitionImgSelectionBackground = new ColumnDefinition();
					columnDefinitionImgTitleBackground.Width = new GridLength(100);
					columnDefinitionImgSelectionBackground.Width = new GridLength(1, GridUnitType.Star);
					gridBackgroundImage.ColumnDefinitions.Add(columnDefinitionImgTitleBackground);
					gridBackgroundImage.ColumnDefinitions.Add(columnDefinitionImgSelectionBackground);

					ColumnDefinition columnDefinitionImgButtonBackground = new ColumnDefinition();
					columnDefinitionImgButtonBackground.Width = new GridLength(56);
					gridBackgroundImage.ColumnDefinitions.Add(columnDefinitionImgButtonBackground);

					TextBlock backgroundImageTitle = new TextBlock { Text = "Background" };
					roundedTextBox backgroundImageSelection = new roundedTextBox();
					backgroundImageSelection.Height = 28;
					backgroundImageSelection.IsReadOnly = true;
					backgroundImageSelection.Margin = new Thickness(_leftMargin, 4, 0, 4);
					// Read-only, like the path rows. The value comes only from
					// OnBackgroundImageClick.
					backgroundImageSelection.SetBinding(TextBox.TextProperty, new Binding("currentBackgroundImage"));

					circleButton backgroundImageOpenButton = new circleButton();
					backgroundImageOpenButton.Width = 28;
					backgroundImageOpenButton.Height = 28;
					backgroundImageOpenButton.Margin = new Thickness(4, 0, 20, 0);
					backgroundImageOpenButton.IsTabStop = false;
					backgroundImageOpenButton.Click += OnBackgroundImageClick;

					Image backgroundImageImage = new Image { Height = 20, Width = 20 };
					BitmapImage backgroundImageIcon = new BitmapImage(new Uri("pack://application:,,,/Resources/pencilIcon.png"));
					backgroundImageImage.Source = backgroundImageIcon;
					backgroundImageOpenButton.Content = backgroundImageImage;

					gridBackgroundImage.Children.Add(backgroundImageTitle);
					Grid.SetColumn(backgroundImageTitle, 0);
					gridBackgroundImage.Children.Add(backgroundImageSelection);
					Grid.SetColumn(backgroundImageSelection, 1);
					gridBackgroundImage.Children.Add(backgroundImageOpenButton);
					Grid.SetColumn(backgroundImageOpenButton, 2);
					PropertyStackPanel.Children.Add(gridBackgroundImage);
					break;
				#endregion

				case PropertyType.VisibleDuration:
					#region visible duration
					Grid gridDuration = PublicGrid;
					// The extra 100-pixel column holds the "sec" unit label to the right of the
					// selector.
					ColumnDefinition durationSecondsColumn = new ColumnDefinition();
					durationSecondsColumn.Width = new GridLength(100);
					gridDuration.ColumnDefinitions.Add(durationSecondsColumn);

					TextBlock durationTitle = new TextBlock();
					durationTitle.Text = "Duration";
					TextBlock durationSecondsTitle = new TextBlock();
					durationSecondsTitle.Text = "sec";
					//decimal box

					numericUpDown durationSelector = new numericUpDown();
                    durationSelector.Height = 28;
                    durationSelector.Margin = new Thickness( _leftMargin, 4, 0, 4);
                    // Decimal type with bounds 2 and 10, passed to the control as the allowed
                    // range for the duration in seconds.
                    durationSelector.valueType = numericUpDown.numberValueType.Decimal;
                    durationSelector.minValue = 2;
                    durationSelector.maxValue = 10;
					durationSelector.SetBinding(numericUpDown.CurrentValueProperty, new Binding("currentVisibleDuration")
					{
						UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
						Mode = BindingMode.TwoWay
					});

					gridDuration.Children.Add(durationTitle);
					Grid.SetColumn(durationTitle, 0);
					gridDuration.Children.Add(durationSelector);
					Grid.SetColumn(durationSelector, 1);
					
					gridDuration.Children.Add(durationSecondsTitle);
					Grid.SetColumn(durationSecondsTitle, 2);
					PropertyStackPanel.Children.Add(gridDuration);

					// Adds a second row that holds only the test button, placed straight after the
					// duration row.
					Grid testGrid = new Grid();
					roundedButton testButton = new roundedButton()
					{
						Content = "Test Landing Rate",
						Margin = new Thickness(20, 4, 12, 4)
					};
					// Sets the controller's testLandingRate flag and clears it again after 1000 ms
					// with a System.Timers.Timer. That timer's Elapsed handler runs on a
					// thread-pool thread, not the UI thread. Stop is called on the first tick, so
					// each timer clears the flag once. Each click starts its own timer, and
					// whichever one ticks first clears the flag.
					testButton.Click += (o, e) =>
					{
						globalFields._controller.testLandingRate = true;
						System.Timers.Timer resetLandingTimer = new System.Timers.Timer(1000);
						resetLandingTimer.Start();
						resetLandingTimer.Elapsed += (o1, e1) =>
						{
							globalFields._controller.testLandingRate = false;
							resetLandingTimer.Stop();
						};
					};

					testGrid.Children.Add(testButton);
					PropertyStackPanel.Children.Add(testGrid);

					break;
				#endregion

				case PropertyType.Loop:
					#region loop
					Grid loopGrid = PublicGrid;
					// Empty label, so the checkbox sits in the editor column like the toggle
					// switch does.
					TextBlock loopTitle = new TextBlock {Text = ""};
					roundedCheckbox loopCheckbox = new roundedCheckbox();
					loopCheckbox.Content = "Loop Media";
					// IsChecked is a nullable bool. TwoWay writes the user's check state straight
					// into currentLoop.
					loopCheckbox.SetBinding(ToggleButton.IsCheckedProperty, new Binding("currentLoop")
					{
						Mode = BindingMode.TwoWay
					});
					loopCheckbox.Margin = new Thickness(_leftMargin, 4, 20, 4);
					loopGrid.Children.Add(loopTitle);
					Grid.SetColumn(loopTitle, 0);
					loopGrid.Children.Add(loopCheckbox);
					Grid.SetColumn(loopCheckbox, 1);
					PropertyStackPanel.Children.Add(loopGrid);
					break;
				#endregion

				case PropertyType.BarColor:
					#region bar color

					// Uses the 100-pixel label column so "Bar Color" fits, which also makes this
					// picker start 15 pixels further right than rows built with PublicGrid.
					Grid gridBarColor = CustomGrid(100);
					TextBlock barColorTitle = new TextBlock();
					barColorTitle.Text = "Bar Color";
					colorSelectionTextbox barColorPick = new colorSelectionTextbox();
                    barColorPick.Height = 28;
                    barColorPick.Margin = new Thickness( _leftMargin, 4, 20, 4);
					barColorPick.SetBinding(colorSelectionTextbox.SelectedColorProperty, new Binding("currentBarColor")
					{
						UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
						Mode = BindingMode.TwoWay
					});

					gridBarColor.Children.Add(barColorTitle);
					Grid.SetColumn(barColorTitle, 0);
					gridBarColor.Children.Add(barColorPick);
					Grid.SetColumn(barColorPick, 1);
					PropertyStackPanel.Children.Add(gridBarColor);
					break;
				#endregion

				case PropertyType.BackgroundColor:
					#region bg color
					// Same 100-pixel layout as Bar Color, bound to currentBackgroundColor.
					Grid gridBackgroundColor = CustomGrid(100);
					TextBlock backgroundTitle = new TextBlock();
					backgroundTitle.Text = "Background:";
					colorSelectionTextbox backgroundColorPick = new colorSelectionTextbox();
                    backgroundColorPick.Height = 28;
                    backgroundColorPick.Margin = new Thickness( _leftMargin, 4, 20, 4);
					backgroundColorPick.SetBinding(colorSelectionTextbox.SelectedColorProperty, new Binding("currentBackgroundColor")
					{
						UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
						Mode = BindingMode.TwoWay
					});

					gridBackgroundColor.Children.Add(backgroundTitle);
					Grid.SetColumn(backgroundTitle, 0);
					gridBackgroundColor.Children.Add(backgroundColorPick);
					Grid.SetColumn(backgroundColorPick, 1);
					PropertyStackPanel.Children.Add(gridBackgroundColor);
					break;
				#endregion

				case PropertyType.TopTextFontFamily:
					#region top text font family
					// Same control as the main Font row, but bound to currentTopTextFontFamily, so
					// the two fonts change independently.
					Grid topTextGridFontFamily = PublicGrid;
					TextBlock topTextFontTitle = new TextBlock { Text = "Font" };
					fontTextBox topTextFontFamilyTextBox = new fontTextBox()
					{
						Height = 28,
						Margin = new Thickness(_leftMargin, 4, 20, 4)
					};
					topTextFontFamilyTextBox.SetBinding(fontTextBox.SelectedFontProperty,
						new Binding("currentTopTextFontFamily")
						{
							UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
							Mode = BindingMode.TwoWay
						});

					topTextGridFontFamily.Children.Add(topTextFontTitle);
					Grid.SetColumn(topTextFontTitle, 0);
					topTextGridFontFamily.Children.Add(topTextFontFamilyTextBox);
					Grid.SetColumn(topTextFontFamilyTextBox, 1);
					PropertyStackPanel.Children.Add(topTextGridFontFamily);
					break;
				#endregion

				case PropertyType.TopTextFontSize:
					#region top text font size
					Grid gridTopTextFont = PublicGrid;
					TextBlock TopTextFontSizeTitle = new TextBlock();
					TopTextFontSizeTitle.Text = "Font Size";
					// Same Pixels type and bounds as the other font size selectors, bound to the
					// top-text size.
					numericUpDown TopTextFontSizeSelector = new numericUpDown();
                    TopTextFontSizeSelector.Height = 28;
                    TopTextFontSizeSelector.Margin = new Thickness( _leftMargin, 4, 20, 4);
                    TopTextFontSizeSelector.valueType = numericUpDown.numberValueType.Pixels;
                    TopTextFontSizeSelector.minValue = 0;
                    TopTextFontSizeSelector.maxValue = 1638;
					TopTextFontSizeSelector.SetBinding(numericUpDown.CurrentValueProperty, new Binding("currentTopTextFontSize")
					{
						UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
						Mode = BindingMode.TwoWay
					});

					gridTopTextFont.Children.Add(TopTextFontSizeTitle);
					Grid.SetColumn(TopTextFontSizeTitle, 0);
					gridTopTextFont.Children.Add(TopTextFontSizeSelector);
					Grid.SetColumn(TopTextFontSizeSelector, 1);
					PropertyStackPanel.Children.Add(gridTopTextFont);
					break;
				#endregion

				case PropertyType.TopTextFontColor:
					#region top text color
					Grid gridTopTextColor = PublicGrid;
					TextBlock topTextColorTitle = new TextBlock();
					topTextColorTitle.Text = "Color";
					// The color picker for the top text. Its "Color" label relies on following the
					// top-text heading in the property order.
					colorSelectionTextbox topTextColorSelectionCb = new colorSelectionTextbox();
                    topTextColorSelectionCb.Height = 28;
                    topTextColorSelectionCb.Margin = new Thickness( _leftMargin, 4, 20, 4);
					topTextColorSelectionCb.SetBinding(colorSelectionTextbox.SelectedColorProperty, new Binding("currentTopTextColor")
					{
						UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
						Mode = BindingMode.TwoWay
					});

					gridTopTextColor.Children.Add(topTextColorTitle);
					Grid.SetColumn(topTextColorTitle, 0);
					gridTopTextColor.Children.Add(topTextColorSelectionCb);
					Grid.SetColumn(topTextColorSelectionCb, 1);
					PropertyStackPanel.Children.Add(gridTopTextColor);
					break;
				#endregion

				case PropertyType.LandingRateFontFamily:
					#region bottom text font family
					Grid bottomTextGridFontFamily = PublicGrid;
					TextBlock bottomTextFontTitle = new TextBlock { Text = "Font" };
					// Font picker for the landing-rate text, bound to
					// currentLandingRateFontFamily.
					fontTextBox bottomTextFontFamilyTextBox = new fontTextBox
					{
						Height = 28,
						Margin = new Thickness(_leftMargin, 4, 20, 4)
					};
					bottomTextFontFamilyTextBox.SetBinding(fontTextBox.SelectedFontProperty,
						new Binding("currentLandingRateFontFamily")
						{
							UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
							Mode = BindingMode.TwoWay
						});

					bottomTextGridFontFamily.Children.Add(bottomTextFontTitle);
					Grid.SetColumn(bottomTextFontTitle, 0);
					bottomTextGridFontFamily.Children.Add(bottomTextFontFamilyTextBox);
					Grid.SetColumn(bottomTextFontFamilyTextBox, 1);
					PropertyStackPanel.Children.Add(bottomTextGridFontFamily);
					break;
				#endregion

				case PropertyType.LandingRateFontSize:
					#region bottom text font size
					Grid gridBottomTextFont = PublicGrid;
					TextBlock bottomTextFontSizeTitle = new TextBlock();
					bottomTextFontSizeTitle.Text = "Font Size";
					// Font size for the landing-rate text, with the same bounds as the other size
					// selectors.
					numericUpDown bottomTextFontSizeSelector = new numericUpDown();
                    bottomTextFontSizeSelector.Height = 28;
                    bottomTextFontSizeSelector.Margin = new Thickness( _leftMargin, 4, 20, 4);
                    bottomTextFontSizeSelector.valueType = numericUpDown.numberValueType.Pixels;
                    bottomTextFontSizeSelector.minValue = 0;
                    bottomTextFontSizeSelector.maxValue = 1638;
					bottomTextFontSizeSelector.SetBinding(numericUpDown.CurrentValueProperty, new Binding("currentLandingRateFontSize")
					{
						UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
						Mode = BindingMode.TwoWay
					});

					gridBottomTextFont.Children.Add(bottomTextFontSizeTitle);
					Grid.SetColumn(bottomTextFontSizeTitle, 0);
					gridBottomTextFont.Children.Add(bottomTextFontSizeSelector);
					Grid.SetColumn(bottomTextFontSizeSelector, 1);
					PropertyStackPanel.Children.Add(gridBottomTextFont);
					break;
				#endregion

				case PropertyType.LandingRateFontColor:
					#region landing rate text color
					Grid gridLandingRateColor = PublicGrid;
					TextBlock landingRateColorTitle = new TextBlock();
					landingRateColorTitle.Text = "Color";
					// Color for the landing-rate text, bound two-way like the other color pickers.
					colorSelectionTextbox landingRateColorSelectionCb = new colorSelectionTextbox();
					landingRateColorSelectionCb.Height = 28;
					landingRateColorSelectionCb.Margin = new Thickness( _leftMargin, 4, 20, 4);
					landingRateColorSelectionCb.SetBinding(colorSelectionTextbox.SelectedColorProperty, new Binding("currentLandingRateColor")
					{
						UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
						Mode = BindingMode.TwoWay
					});

					gridLandingRateColor.Children.Add(landingRateColorTitle);
					Grid.SetColumn(landingRateColorTitle, 0);
					gridLandingRateColor.Children.Add(landingRateColorSelectionCb);
					Grid.SetColumn(landingRateColorSelectionCb, 1);
					PropertyStackPanel.Children.Add(gridLandingRateColor);
					break;
				#endregion

				case PropertyType.TopTextTopMargin:
					#region top text top margin
					Grid gridTopTextTopMargin = CustomGrid(100);
					TextBlock TopMarginTitle2 = new TextBlock();
					TopMarginTitle2.Text = "Top Margin";
					numericUpDown topTextTopMarginSelector = new numericUpDown();
					topTextTopMarginSelector.Height = 28;
					topTextTopMarginSelector.Margin = new Thickness( _leftMargin, 4, 20, 4);
					// Percentage type with bounds of -1 and 1, so the margin can be negative as
					// well as positive. What the value means on screen depends on how the view
					// model applies it.
					topTextTopMarginSelector.valueType = numericUpDown.numberValueType.Percentage;
					topTextTopMarginSelector.minValue = -1;
					topTextTopMarginSelector.maxValue = 1;
					topTextTopMarginSelector.SetBinding(numericUpDown.CurrentValueProperty, new Binding("currentTopTextTopMargin")
					{
						UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
						Mode = BindingMode.TwoWay
					});

					gridTopTextTopMargin.Children.Add(TopMarginTitle2);
					Grid.SetColumn(TopMarginTitle2, 0);
					gridTopTextTopMargin.Children.Add(topTextTopMarginSelector);
					Grid.SetColumn(topTextTopMarginSelector, 1);
					PropertyStackPanel.Children.Add(gridTopTextTopMargin);
					break;
				#endregion

				case PropertyType.LandingRateTopMargin:
					#region landing rate top margin
					Grid gridLandingRateTopMargin = CustomGrid(100);
					TextBlock LRTopMarginTitle2 = new TextBlock();
					LRTopMarginTitle2.Text = "Top Margin";
					// Same Percentage type and -1 to 1 bounds as the top-text margin, bound to
					// currentLandingRateTopMargin.
					numericUpDown landingRateTopMarginSelector = new numericUpDown();
					landingRateTopMarginSelector.Height = 28;
					landingRateTopMarginSelector.Margin = new Thickness( _leftMargin, 4, 20, 4);
					landingRateTopMarginSelector.valueType = numericUpDown.numberValueType.Percentage;
					landingRateTopMarginSelector.minValue = -1;
					landingRateTopMarginSelector.maxValue = 1;
					landingRateTopMarginSelector.SetBinding(numericUpDown.CurrentValueProperty, new Binding("currentLandingRateTopMargin")
					{
						UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
						Mode = BindingMode.TwoWay
					});

					gridLandingRateTopMargin.Children.Add(LRTopMarginTitle2);
					Grid.SetColumn(LRTopMarginTitle2, 0);
					gridLandingRateTopMargin.Children.Add(landingRateTopMarginSelector);
					Grid.SetColumn(landingRateTopMarginSelector, 1);
					PropertyStackPanel.Children.Add(gridLandingRateTopMargin);
					break;
				#endregion

			}
		}

		/// <summary>
		/// Has no file-type filter, so any file can be chosen. A cancelled dialog returns false or
		/// null, which leaves currentBackgroundImage unchanged.
		/// </summary>
		private void OnBackgroundImageClick(object sender, RoutedEventArgs e)
		{
			OpenFileDialog bgFileDialog = new OpenFileDialog();
			bool? result = bgFileDialog.ShowDialog();
			if (result == true)
			{
				OverlayEditor._overlayViewModel.currentBackgroundImage = bgFileDialog.FileName;
			}
		}

		/// <summary>
		/// Restricts the choice to image extensions, stores the path, then tries to read the
		/// image's pixel size to set the element's size and position.
		/// </summary>
		private void OnPathClick(object sender, RoutedEventArgs e)
		{
			OpenFileDialog pathFileDialog = new OpenFileDialog();
			pathFileDialog.Filter = "Image Files|*.BMP;*.JPG;*.JPEG;*.GIF;*.PNG;*.APNG;*.WEBP;*.SVG";
			bool? result = pathFileDialog.ShowDialog();
			if (result == true)
			{
				overlayViewModel overlayVM = OverlayEditor._overlayViewModel;
				overlayVM.currentPath = pathFileDialog.FileName;

				//images and default sizes
				try
				{
					// Image.FromFile keeps the file locked until the image is disposed, so the
					// using block releases it once the width and height have been read.
					using (System.Drawing.Image img = System.Drawing.Image.FromFile(pathFileDialog.FileName))
					{
						// For an 800×600 image, the size becomes 800×600 and the position 400,300.
						// The integer division turns an odd width of 801 into 400. Setting the
						// position to half the size places the element's top-left corner at the
						// overlay origin if the position marks the element's center, which is the
						// same convention FillScreenClick uses.
						overlayVM.currentSize = new elementSize(img.Width, img.Height);

						positionXSelector.currentValue = img.Width / 2;
						positionYSelector.currentValue = img.Height / 2;
					}
				}
				catch (OutOfMemoryException)
				{
					// formats GDI+ cannot read keep their current size and position
				}
			}
		}

		/// <summary>
		/// Has no file-type filter. The chosen path goes to currentTextPath, and the read-only Text
		/// Path box updates through its binding.
		/// </summary>
		private void OnTextPathClick(object sender, RoutedEventArgs e)
		{
			OpenFileDialog textPathDialog = new OpenFileDialog();
			bool? result = textPathDialog.ShowDialog();
			if (result == true)
			{
				OverlayEditor._overlayViewModel.currentTextPath = textPathDialog.FileName;
			}
		}


		private void PropertiesView_OnLoaded(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Moves the element to the overlay center stored by the constructor, for example 960,540
		/// for x = 960 and y = 540.
		/// </summary>
		private void CenterScreenClick(object sender, RoutedEventArgs e)
		{
			positionXSelector.currentValue = overlayCenterX;
			positionYSelector.currentValue = overlayCenterY;
		}

		/// <summary>
		/// Centers the element and sets its size to twice the center coordinates. With a center of
		/// 960,540, the element becomes 1920×1080 and is positioned at 960,540.
		/// </summary>
		private void FillScreenClick(object sender, RoutedEventArgs e)
		{
			positionXSelector.currentValue = overlayCenterX;
			positionYSelector.currentValue = overlayCenterY;
			SizeXSelector.currentValue = overlayCenterX * 2;
			SizeYSelector.currentValue = overlayCenterY * 2;
		}
	}
}
