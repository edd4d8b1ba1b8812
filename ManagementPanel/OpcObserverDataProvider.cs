using System.Linq;
using System.Windows;
using FieldDataServer.ManagementContract;
using ManagementPanel.Dialogs;

namespace ManagementPanel
{
    public class OpcObserverDataProvider : IOpcObserverDataProvider
    {
        public DataResult GetData(DataDescriptor[] dataDescriptors)
        {
            // Shows one dialog per descriptor, in order, titled with the descriptor's name.
            // ToArray forces all of them even after a cancel.
            var values = dataDescriptors.Select(descriptor => new DataValue { Name = descriptor.Name, Value = GetName(string.Empty, descriptor.Name) }).ToArray();
            // False if any dialog was cancelled. An empty descriptor array yields true.
            return new DataResult { HasResult = values.All(value => value.Value != null), DataValues = values };
        }

        public string GetName(string defaultName)
        {
            return GetName(defaultName, "Name");
        }

        private static string GetName(string defaultName, string title)
        {
            var propertiesRequestDialog = new PropertiesRequestDialog { Title = title, NameDataDescriptor = defaultName };
            // ShowDialog returns bool?; only an explicit true counts as accepted, and both false
            // and null give null.
            return propertiesRequestDialog.ShowDialog() == true ? propertiesRequestDialog.NameDataDescriptor : null;
        }

        public void ShowTagValueDialog(OpcTagValueBase[] opcTagValues)
        {
            var opcTagValueDialog = new OpcTagValueDialog();
            foreach (var tagValue in opcTagValues)
                opcTagValueDialog.OpcTagValues.Add(tagValue);
            opcTagValueDialog.ShowDialog();
        }

        public void ShowErrorDialog(string errorMessage)
        {
            MessageBox.Show(errorMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
