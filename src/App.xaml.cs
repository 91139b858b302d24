using System.Windows;

namespace PelviRen
{
    /// <summary>
    /// The start: App.xaml opens MainPage.
    /// </summary>
    public partial class App : Application
    {
    }
}
