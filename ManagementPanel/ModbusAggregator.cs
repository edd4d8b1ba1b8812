/*
 * Declares the controller connection kinds and the contracts that user-interface providers
 * implement for Modbus, configuration, OPC and plant work. Each contract mixes three kinds of
 * call: selection calls that receive an array of options and return the chosen item, confirmation
 * dialogs that return a bool, and void calls that only display values, errors or warnings.
 */
using ManagementPanel.Dialogs;
using ManagementPanel.Dialogs.VisualModels;
using ManagementPanel.WizardCommon;
using FDServ = FieldDataServer.ManagementContract;

namespace ManagementPanel
{
    /// <summary>
    /// Values are set explicitly, so the numbers stay 0, 1 and 2 even if members are reordered.
    /// </summary>
    public enum ControllerConnectionType
    {
        ModbusRTU = 0, ModbusTCP = 1, OPC = 2
    }

      public interface IModbusObserverDataProvider
    {
        /// <summary>
        /// Takes the system's COM port names and returns the description of the port to use.
        /// </summary>
        FDServ.ComPortDescription GetComPort(string[] systemComPorts);

        FDServ.TcpNodeDescription GetTcpNode();

        void ShowTagValueDialog(FDServ.ITagValue[] modbusTagValues);

        void ShowErrorDialog(string errorMessage);

        FDServ.DeviceDescription GetDevice(FDServ.DeviceTypeDescription[] deviceDescriptions);

        FDServ.ModbusTagDescription GetTag();

        FDServ.TagListDescription SelectTagList(FDServ.TagListDescription[] tagLists);
    }

    public interface IConfigurationObserverDataProvider
    {
        void ShowErrorDialog(string errorMessage);
        bool ShowSaveConfirmationDialog();
        void ShowSuccessfulSaveDialog();
        bool ShowClearConfirmationDialog();
        FDServ.UploadData ShowLoginDialog();
    }

    public interface IOpcObserverDataProvider
    {
        DataResult GetData(DataDescriptor[] dataDescriptor);
        string GetName(string defaultName);
        void ShowTagValueDialog(FDServ.OpcTagValueBase[] opcTagValues);
        void ShowErrorDialog(string errorMessage);
    }

    public interface IPlantsObserverDataProvider
    {
        FDServ.AddPlantDescriptionForm GetPlantTemplateDescription(FDServ.PlantTemplateDescription[] plantTemplates);

        FDServ.TagSourceExpandedInfo GetSelectedTagSource(FDServ.TagSourceExpandedInfo[] subscriptionProjects);
        
        /// <summary>
        /// Receives the current bindings along with both tag sets and returns the resulting array
        /// of pairs.
        /// </summary>
        BindedPair[] GetBinds(FDServ.SvTagDescription[] plantTags, FDServ.ITagDescription[] subscriptionTags, BindedPair[] bindings);
        
        void ShowErrorDialog(string errorMessage);
        void ShowWarningDialog(string warningMessage);

        void ShowTags(FieldDataServiceContract.SvTagValueBase[] tags);

        void ShowTags(SvTagVisual[] tag);

        void WriteRequest(SvTagVisual tagToWrite);

        void ReadRequest(SvTagVisual tagToRead);
    }

    public interface ITagValueDisplayService
    {
        void ShowValue(FieldDataServiceContract.SvTagValueBase tagValue);

        FieldDataServiceContract.SvTagValueBase ReadValue(SvTagVisual tag);
    }
}
