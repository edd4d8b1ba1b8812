/*
 * First wizard step. It asks the management service for OPC servers, keeps only names containing a
 * fixed marker, and publishes them in the bound Servers collection. PrepareStep only signals
 * readiness, while Work runs the search and reports success or the error text through Finished.
 * The later steps derive from this class and reuse RefreshOpcServers and ServerManagement.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using FieldDataServer.ManagementContract;
using ManagementPanel.Wizard;

namespace ManagementPanel.WizardOpc.Steps
{
    public class StepSearchOpcServers : Step
    {
        #region Propeties

        private ObservableCollection<string> _servers = new ObservableCollection<string>();

        public ObservableCollection<string> Servers
        {
            get { return _servers; }
            // Raises a change notice, so bindings move to the new collection instance.
            set
            {
                _servers = value;
                OnPropertyChanged("Servers");
            }
        }

        protected readonly IFieldDataServerManagement ServerManagement;

        #endregion

        #region Ctors

        public StepSearchOpcServers(IFieldDataServerManagement serverManagement)
        {
            ServerManagement = serverManagement;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Nothing needs preparing; the search runs only from Work.
        /// </summary>
        public override void PrepareStep()
        {
            OnPrepared(new PreparedEventArgs
                {
                    Message = string.Empty
                });
        }

        public override void Work()
        {
            try
            {
                RefreshOpcServers();
            }
            catch (Exception e)
            {
                OnFinished(new FinishedEventArgs
                    {
                        HasError = true,
                        Message = e.Message
                    });
                return;
            }

            OnFinished(new FinishedEventArgs
                {
                    HasError = false,
                    Message = SuccessMessage
                });
        }

        /// <summary>
        /// Throws a plain Exception carrying only the message, with a fault's detail text unwrapped
        /// first.
        /// </summary>
        protected void RefreshOpcServers()
        {
            try
            {
                var servers = ServerManagement.GetOpcServers();
                servers = FilterServers(servers);

                // This check runs before Clear, so when no server matches, the earlier list stays
                // in place.
                if (!servers.Any())
                    throw new Exception("Не найдено ни одного OPC сервера (Lectus) в системе");

                Servers.Clear();
                foreach (var server in servers) 
                    Servers.Add(server);
            }
            catch (System.ServiceModel.FaultException<FieldDataServiceContract.OperationFault> fe)
            {
                throw new Exception(fe.Detail.Message);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        private string[] FilterServers(System.Collections.Generic.IEnumerable<string> servers)
        {
            // The substring match is case-sensitive.
            return servers.Where(server => server.Contains("Lectus")).ToArray();
        }

        #endregion
    }
}
