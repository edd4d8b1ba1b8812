/*
 * Handles the Modbus observer's user interaction with modal WPF dialogs. Each Get or Select method
 * creates a new dialog, seeds it with the given choices where it has any, shows it modally, and
 * returns the dialog's result only when ShowDialog returns true. Cancelling or closing the dialog
 * returns null, and the observer then skips the server call. Errors appear in a standard error
 * message box.
 */
using FieldDataServer.ManagementContract;
using ManagementPanel.Dialogs;
using System.Windows;

namespace ManagementPanel
{
    public class ModbusObserverDataProvider : IModbusObserverDataProvider
    {
        public ComPortDescription GetComPort(string[] systemComPorts)
        {
            var addComPortDialog = new AddComPortDialog();
            addComPortDialog.Init(systemComPorts);
            var dialogResult = addComPortDialog.ShowDialog();
            // The result is a nullable bool, so != true treats both false and null as cancel.
            return dialogResult != true ? null : addComPortDialog.ResultComPort;
        }

        public TcpNodeDescription GetTcpNode()
        {
            var addTcpNodeDialog = new AddTcpNodeDialog();
            var dialogResult = addTcpNodeDialog.ShowDialog();
            return dialogResult == true ? addTcpNodeDialog.ResultNode : null;
        }

        public void ShowTagValueDialog(ITagValue[] modbusTagValues)
        {
            var tagValueDialog = new ModbusTagValueDialog();

            // The array must be non-null; an empty array opens an empty dialog. The values are
            // added before ShowDialog because that call blocks until the dialog closes.
            foreach (var tagValue in modbusTagValues)
            {
                tagValueDialog.ModbusTagValues.Add(tagValue);
            }

            tagValueDialog.ShowDialog();
        }

        public void ShowErrorDialog(string errorMessage)
        {
            MessageBox.Show(errorMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public DeviceDescription GetDevice(DeviceTypeDescription[] deviceDescriptions)
        {
            var addDeviceDialog = new AddDeviceDialog();
            // The dialog is initialised with the device-type choices before it is shown, so the
            // user can pick one.
            addDeviceDialog.Initialize(deviceDescriptions);
            var dialogResult = addDeviceDialog.ShowDialog();
            return dialogResult != true ? null : addDeviceDialog.ResultDevice;
        }

        public ModbusTagDescription GetTag()
        {
            var addModbusTagDialog = new AddModbusTagDialog();
            var dialogResult = addModbusTagDialog.ShowDialog();
            return dialogResult != true ? null : addModbusTagDialog.ResultTagDescription;
        }


        public TagListDescription SelectTagList(TagListDescription[] tagLists)
        {
            var selectTagListDialog = new SelectTagListDialog();
            // Only a list the user confirms is returned, and the observer then sends that list's
            // Id to the server.
            selectTagListDialog.Initialize(tagLists);
            var dialogResult = selectTagListDialog.ShowDialog();
            return dialogResult != true ? null : selectTagListDialog.SelectedTagList;
        }
    }
}
