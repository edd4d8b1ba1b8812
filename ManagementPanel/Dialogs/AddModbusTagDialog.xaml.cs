using System;
using System.Windows;
using FieldDataServer.ManagementContract;

namespace ManagementPanel.Dialogs
{
    public partial class AddModbusTagDialog : Window
    {
        public AddModbusTagDialog()
        {
            // The defaults must match entries of Regions, ValueTypes and AccessRightsValues so the
            // combo boxes show a selection.
            ModbusRegion = ModbusRegionEnum.HoldingRegisters;
            ValueType = "UInt16";
            AccessRights = AccessRights.Read;
            InitializeComponent();
        }

        public string TagName { get; set; }
        public ModbusRegionEnum ModbusRegion { get; set; }
        public ushort StartAddress { get; set; }
        /// <summary>
        /// Kept as a type name string; the values offered are those in ValueTypes.
        /// </summary>
        public string ValueType { get; set; }
        public AccessRights AccessRights { get; set; }
        public Array Regions { get { return Enum.GetValues(typeof(ModbusRegionEnum)); } }
        public Array AccessRightsValues { get { return Enum.GetValues(typeof(AccessRights)); } }
        /// <summary>
        /// A new array is built on every read.
        /// </summary>
        public string[] ValueTypes { get { return new[] { "Boolean", "Int16", "UInt16", "Int32", "UInt32", "Single", "Double" }; } }

        public ModbusTagDescription ResultTagDescription { get; private set; }

        private void AcceptButtonClick(object sender, RoutedEventArgs e)
        {
            // A tag without a name is not accepted and the dialog stays open.
            if (string.IsNullOrEmpty(TagName)) return;
            ResultTagDescription = new ModbusTagDescription
            {
                Name = TagName, ModbusRegion = ModbusRegion, StartAddress = StartAddress, ValueType = ValueType, AccessRights = AccessRights
            };
            DialogResult = true;
            Close();
        }
    }
}
