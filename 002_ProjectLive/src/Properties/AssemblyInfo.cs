using System.Windows;

// Theme styles for the custom controls (circleButton, the rounded* controls) are in
// Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
