using System.Windows;

// Die Standard-Vorlagen der Controls stehen in Themes/Generic.xaml dieser Assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
