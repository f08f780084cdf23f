using System.Windows;

namespace Example
{
    /// <summary>
    /// The example application; App.xaml merges the controls' theme and opens <see cref="MainWindow"/>.
    /// </summary>
    public partial class App : Application
    {
    }
}
