using System.Collections.Generic;
using FieldDataServer.ManagementContract;
using ManagementPanel.Wizard;
using ManagementPanel.WizardOpc.Steps;

namespace ManagementPanel.WizardOpc
{
    public class WizardOpcObserver : Wizard.WizardObserver
    {
        /// <summary>
        /// Must equal the number of steps built in Start and of descriptions. Next and
        /// IsNextVisible rely on it.
        /// </summary>
        private const int _stepsCount = 5;

        public override int StepsCount { get { return _stepsCount; } }

        public override string[] StepDescriptions { get { return new[] {"Шаг 1", "Шаг 2", "Шаг 3", "Шаг 4", "Шаг 5"}; } } 

        public WizardOpcObserver(IFieldDataServerManagement serverManagement) : base(serverManagement)
        {
        }

        public override void Start()
        {
            StepIndex = 0;
            Steps = new List<Step>
            {
                new StepSearchOpcServers(ServerManagement),
                new StepSearchTagGroups(ServerManagement),
                new StepCreateOpcSubscriptions(ServerManagement),
                new StepCreatePlants(ServerManagement),
                new StepBindTags(ServerManagement)
            };
            IsNextEnabled = false;
            // Subscribing before the first step is prepared lets its Prepared message reach
            // Message.
            SubscribeSteps();
            PrepareStep(StepIndex);
        }

        public override void Dispose()
        {
            // Handlers are detached before the list is cleared, while the steps can still be
            // reached.
            base.Dispose();
            Steps.Clear();
            StepIndex = 0;
        }
    }
}
