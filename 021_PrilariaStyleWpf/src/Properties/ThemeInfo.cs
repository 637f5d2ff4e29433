using System.Windows;

// Die Standardvorlagen (IconButton) stehen in Themes/Generic.xaml dieser Assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
