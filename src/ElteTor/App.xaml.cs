using System.Windows;

namespace ElteTor
{
    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application
    {
    }
}
