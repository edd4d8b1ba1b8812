/*
 * Adds a message collection that notifies listeners when items change.
 */
using System.Collections.ObjectModel;

namespace ManagementPanel.WizardCommon
{
    public interface IMessageLogger : ILogger 
    {
        ObservableCollection<string> Messages { get; }
    }
}
