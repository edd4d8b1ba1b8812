/*
 * First wizard step: it asks the server for the machine's COM ports, registers each one as a
 * Modbus node, and then reloads the port names from the server's Modbus configuration into
 * ComPorts. Work turns every outcome into a single OnFinished call. That call carries a fault's
 * detail message, another exception's message, an error when no ports are left, or success.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using FieldDataServer.ManagementContract;
using FieldDataServiceContract;

namespace ManagementPanel.WizardModbus
{
    public class StepSearchComPorts : ManagementPanel.Wizard.Step
    {
        #region Xml properties

        /// <summary>
        /// A dependency property so the panel can bind to the list; the constructor assigns an
        /// instance, so the empty metadata default never reaches a binding.
        /// </summary>
        public static readonly DependencyProperty ComPortsProperty =
            DependencyProperty.Register("ComPorts", typeof(ObservableCollection<string>),
                                             typeof(StepSearchComPorts), new PropertyMetadata());

        public ObservableCollection<string> ComPorts
        {
            get { return (ObservableCollection<string>)GetValue(ComPortsProperty); }
            set { SetValue(ComPortsProperty, value); }
        }

        #endregion


        #region CTOR

        public StepSearchComPorts(IFieldDataServerManagement serverManagement)
        {
            _serverManagement = serverManagement;
            ComPorts = new ObservableCollection<string>();
        }

        #endregion


        #region IStep members

        public override void Work()
        {
            try
            {
                // Search must run before Refresh, because Refresh reads back from the server the
                // nodes that Search has just added.
                Search();
                Refresh();
            }
            catch (FaultException<OperationFault> ex)
            {
                // The OperationFault clause comes first so the server's own message from Detail is
                // shown rather than the generic exception text.
                OnFinished(new ManagementPanel.Wizard.FinishedEventArgs { HasError = true, Message = ex.Detail.Message });
                return;
            }
            catch (Exception ex)
            {
                OnFinished(new ManagementPanel.Wizard.FinishedEventArgs { HasError = true, Message = ex.Message });
                return;
            }

            // An empty list counts as failure even though no exception occurred, for example when
            // the server reports no system ports.
            if (ComPorts.Count == 0)
            {
                OnFinished(new ManagementPanel.Wizard.FinishedEventArgs { HasError = true, Message = "Не найдено ни одного COM-порта" });
                return;
            }

            OnFinished(new ManagementPanel.Wizard.FinishedEventArgs { HasError = false });
        }

        #endregion

        #region Methods

        private void Search()
        {
            string[] systemComPorts = _serverManagement.GetSystemComPorts();
            foreach (string systemComPort in systemComPorts)
                AddComPort(systemComPort);
        }

        private void Refresh()
        {
            // Clearing first makes the list show only the server's current port nodes instead of
            // merging them with the results of earlier Work runs.
            ComPorts.Clear();
            // OfType keeps only ComPortDescription nodes, so any other kind of Modbus node is left
            // out of the names.
            IEnumerable<string> portNames = _serverManagement.GetModbus()
                                                             .Nodes.OfType<ComPortDescription>()
                                                                                  .Select(comPort => comPort.PortName);
            foreach (string portName in portNames)
            {
                ComPorts.Add(portName);
            }
        }

        private void AddComPort(string systemComPort)
        {
            var comPort = new ComPortDescription(systemComPort);
            _serverManagement.AddNode(comPort);
        }

        #endregion

        /// <summary>
        /// Set once in the constructor and used by every server call in this step.
        /// </summary>
        private readonly IFieldDataServerManagement _serverManagement;
    }
}
