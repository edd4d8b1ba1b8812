/*
 * Tag binding step for the OPC wizard. All of its behaviour comes from StepBindTagsBase, built
 * with the given management service.
 */
using FieldDataServer.ManagementContract;
using ManagementPanel.Wizard;

namespace ManagementPanel.WizardOpc.Steps
{
    public class StepBindTags : StepBindTagsBase
    {
        #region Ctors

        public StepBindTags(IFieldDataServerManagement serverManagement) : base(serverManagement)
        {
        }

        #endregion
    }
}
