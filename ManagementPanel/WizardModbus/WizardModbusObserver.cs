/*
 * Defines the four-step Modbus wizard. Start builds the steps in a fixed order (port search,
 * device search, plant creation, tag binding), resets the shared state, subscribes the steps and
 * prepares the first one. The window relies on that order when it gives each step to its panel by
 * index.
 */
using System.Collections.Generic;
using FieldDataServer.ManagementContract;
using ManagementPanel.Wizard;

namespace ManagementPanel.WizardModbus
{
    public class WizardModbusObserver : WizardObserver
    {
        /// <summary>
        /// Must match both the number of steps created in Start and the number of StepDescriptions
        /// entries.
        /// </summary>
        const int _stepsCount = 4;

        public override int StepsCount { get { return _stepsCount; } }

        public override string[] StepDescriptions
        {
            get
            {
                return new[]
                           {
                               "Шаг 1",
                               "Шаг 2",
                               "Шаг 3",
                               "Шаг 4",
                           };
            }
        }
        public WizardModbusObserver(IFieldDataServerManagement serverManagement)
            : base(serverManagement)
        {
        }

        public override void Start()
        {
            Steps = new List<Step>
                        {
                            new StepSearchComPorts(ServerManagement),
                            new Steps.StepSearchDevices(ServerManagement),
                            new Steps.StepCreatePlants(ServerManagement), 
                            new Steps.StepBindTags(ServerManagement),
                        };
            Message = "";
            StepIndex = 0;
            IsNextEnabled = false;
            // Subscribing before PrepareStep lets the observer receive whatever the first step
            // raises while it is being prepared.
            SubscribeSteps();
            PrepareStep(StepIndex);
        }

        public override void Dispose()
        {
            base.Dispose();

            // Runs after the base cleanup and leaves Steps empty until Start is called again.
            Steps.Clear();
            StepIndex = 0;
        }
    }
}
