/*
 * Pairs a status message with the action to run for one autorun step.
 */
using System;

namespace ManagementPanel.WizardCommon
{
    public class AutorunStepToExecute
    {
        public string StepMessage { get; set; }

        public Action StepAction { get; set; }
    }
}
