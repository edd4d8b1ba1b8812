/*
 * Second wizard step. For each found server, it browses the tag hierarchy and stores the tag ids
 * by server, then shows the selected server's tags as visual items. PrepareStep refreshes the
 * server list, and Work browses all servers and rebuilds the shown list. Changing SelectedServer
 * rebuilds the list from the stored ids without calling the service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FieldDataServer.ManagementContract;
using FieldDataServiceContract;
using ManagementPanel.Wizard;

namespace ManagementPanel.WizardOpc.Steps
{
    public class StepSearchTagGroups : StepSearchOpcServers
    {
        #region Ctors

        public StepSearchTagGroups(IFieldDataServerManagement serverManagement) : base(serverManagement)
        {
            TagsByServer = new Dictionary<string, OpcTagId[]>();
            Tags = new ObservableCollection<TagItemVisualModel>();
        }

        #endregion

        #region Propeties

        /// <summary>
        /// Keyed by server name. A server appears only after BrowseTags has reached it.
        /// </summary>
        public Dictionary<string, OpcTagId[]> TagsByServer { get; set; }

        private string _selectedServer;

        public string SelectedServer
        {
            get
            {
                return _selectedServer;
            }
            set
            {
                _selectedServer = value;
                OnPropertyChanged("SelectedServer");
                // Rebuilds Tags at once, so selecting a server that has not been browsed yet shows
                // an empty list.
                UpdateTags();
            }
        }

        public ObservableCollection<TagItemVisualModel> Tags { get; set; }

        #endregion

        #region Methods

        public override void PrepareStep()
        {
            try
            {
                RefreshOpcServers();
            }
            catch (Exception e)
            {
                OnPrepared(new PreparedEventArgs
                    {
                        HasError = true,
                        Message = e.Message
                    });

                return;
            }

            OnPrepared(new PreparedEventArgs
                {
                    Message = string.Empty
                });
        }

        public override void Work()
        {
            try
            {
                BrowseTags();
                // Browsing does not touch Tags, so the shown list is rebuilt afterwards for the
                // current selection.
                UpdateTags();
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

        #region Tags

        /// <summary>
        /// Browses the servers one by one. On failure, the message is prefixed with the server
        /// being browsed, and servers handled before it keep their new entries.
        /// </summary>
        protected void BrowseTags()
        {
            var currentServer = string.Empty;
            try
            {               
                foreach (var server in Servers)
                {
                    currentServer = server;

                    var allTagIds = ServerManagement.BrowseHierarchy(server);
                    // Overwrites any earlier result for the same server.
                    TagsByServer[server] = allTagIds;
                }
            }
            catch (System.ServiceModel.FaultException<OperationFault> fe)
            {
                throw new Exception(string.Format("{0}: {1}", currentServer, fe.Detail.Message));
            }
            catch (Exception e)
            {                
                throw new Exception(string.Format("{0}: {1}", currentServer, e.Message));
            }
        }

        private void UpdateTags()
        {
            // Cleared first, so the list is empty when nothing is selected or the server has no
            // stored ids.
            Tags.Clear();
            if(SelectedServer == null || !TagsByServer.ContainsKey(SelectedServer))
                return;

            foreach (var tagId in TagsByServer[SelectedServer])
                Tags.Add(OpcObserver.GetTagVisual(tagId));           
        }

        #endregion
        #endregion
    }
}
