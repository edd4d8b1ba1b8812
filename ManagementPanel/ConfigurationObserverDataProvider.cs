using System.Windows;
using FieldDataServer.ManagementContract;
using ManagementPanel.Dialogs;

namespace ManagementPanel
{
    /// <summary>
    /// Dialogs for ConfigurationObserver built on MessageBox; confirmations return true only for
    /// Yes.
    /// </summary>
    public class ConfigurationObserverDataProvider : IConfigurationObserverDataProvider
    {
        public void ShowErrorDialog(string errorMessage)
        {
            MessageBox.Show(errorMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public bool ShowSaveConfirmationDialog()
        {
            return MessageBox.Show("Сохранить конфигурацию полевого сервера?", "Save", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        public void ShowSuccessfulSaveDialog()
        {
            MessageBox.Show("Конфигурация сохранена", "Save", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public bool ShowClearConfirmationDialog()
        {
            return MessageBox.Show("Очистить конфигурацию полевого сервера? Запущенные установки будут остановлены.", "Clear", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
        }

        public UploadData ShowLoginDialog()
        {
            var loginDialog = new LoginDialog();
            // ShowDialog returns bool?; both null and false count as cancel, and Upload stops on
            // the null result.
            if (loginDialog.ShowDialog() != true) return null;
            return new UploadData
            {
                LoginData = new LoginData { Login = loginDialog.Login, Password = loginDialog.Password },
                SiteName = loginDialog.SiteName,
                FieldDataserverName = loginDialog.FdsName
            };
        }
    }
}
