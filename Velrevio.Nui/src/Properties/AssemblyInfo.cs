using System.Windows;

// The default styles (Themes/Generic.xaml) are in this assembly; there are no theme-specific ones.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
