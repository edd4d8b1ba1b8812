using System.Windows;

namespace ManagementPanel
{
    /// <summary>
    /// Приложение панели управления: открывает главное окно (StartupUri)
    /// </summary>
    public partial class App : Application
    {
    }
}
