/*
 * Tag-binding step of the Modbus wizard; it only passes the server management interface to
 * StepBindTagsBase, which supplies the behaviour.
 */
using System.Windows;
using FieldDataServer.ManagementContract;
using ManagementPanel.Wizard;

namespace ManagementPanel.WizardModbus.Steps
{
    public class StepBindTags : StepBindTagsBase
    {
        #region Constructors

        public StepBindTags(IFieldDataServerManagement serverManagement)
            : base(serverManagement)
        {
        }

        #endregion
    }
}
