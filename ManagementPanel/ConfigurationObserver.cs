/*
 * Runs the panel's save, clear and upload operations on the server configuration. Each operation
 * first gets confirmation or input through the data provider, then calls the management service.
 * Clear also refreshes the OPC, plants and Modbus observers so their views match the emptied
 * server. In SaveConfig and Clear, a service fault that carries an OperationFault detail is
 * reported by its detail message, and any other exception by its own message, through the
 * provider's error dialog. Upload reports its errors in a plain message box instead.
 */
using System;
using System.ServiceModel;
using FieldDataServer.ManagementContract;

namespace ManagementPanel
{
    public class ConfigurationObserver
    {
        private readonly IFieldDataServerManagement _serverManagement;
        private readonly IConfigurationObserverDataProvider _dataProvider;
        private readonly OpcObserver _opcObserver;
        private readonly PlantsObserver _plantsObserver;
        private readonly ModbusObserver _modbusObserver;

        /// <summary>
        /// The provider and all three observers stay null here, and every public operation uses the
        /// provider. Only the five-argument constructor gives an instance on which SaveConfig,
        /// Clear and Upload can run.
        /// </summary>
        public ConfigurationObserver(IFieldDataServerManagement serverManagement) : this(serverManagement, null, null, null,
            null)
        {
        }

        public ConfigurationObserver(IFieldDataServerManagement serverManagement,
            IConfigurationObserverDataProvider dataProvider, OpcObserver opcObserver, PlantsObserver plantsObserver,
            ModbusObserver modbusObserver)
        {
            _serverManagement = serverManagement;
            _dataProvider = dataProvider;
            _opcObserver = opcObserver;
            _plantsObserver = plantsObserver;
            _modbusObserver = modbusObserver;
        }

        public void SaveConfig()
        {
            try
            {
                // If the user declines, the method returns before any service call, so nothing is
                // saved and no success dialog appears.
                if (!_dataProvider.ShowSaveConfirmationDialog())
                    return;
                _serverManagement.Save();
                _dataProvider.ShowSuccessfulSaveDialog();
            }
            catch (FaultException<FieldDataServiceContract.OperationFault> exception)
            {
                OnOperationException(new ExceptionArgs {Message = exception.Detail.Message});
            }
            catch (Exception exception)
            {
                OnOperationException(new ExceptionArgs {Message = exception.Message});
            }
        }

        public void Clear()
        {
            try
            {
                if (!_dataProvider.ShowClearConfirmationDialog())
                    return;
                // Started plants are stopped before the server configuration is cleared. The three
                // refreshes then re-read the now-empty server state. If any step throws, the steps
                // after it are skipped and only the error dialog is shown.
                _serverManagement.StopStartedPlants();
                _serverManagement.Clear();
                _opcObserver.RefreshSubscriptionProjects();
                _plantsObserver.RefreshPlantDescriptions();
                _modbusObserver.Update();
            }
            catch (FaultException<FieldDataServiceContract.OperationFault> exception)
            {
                OnOperationException(new ExceptionArgs {Message = exception.Detail.Message});
            }
            catch (Exception exception)
            {
                OnOperationException(new ExceptionArgs {Message = exception.Message});
            }
        }


        private void OnOperationException(ExceptionArgs e)
        {
            _dataProvider.ShowErrorDialog(e.Message);
        }

        public void Upload()
        {
            // The login dialog runs outside the try block, so an exception it throws reaches the
            // caller. A null result means the user cancelled, and nothing is uploaded.
            var uploadData = _dataProvider.ShowLoginDialog();
            if (uploadData == null) return;
            try
            {
                _serverManagement.UploadConfig(uploadData);
            }
            catch (Exception exception)
            {
                // This shows the exception's own Message in a WPF message box. It does not unwrap
                // the OperationFault detail the way SaveConfig and Clear do.
                System.Windows.MessageBox.Show(exception.Message);
            }
        }
    }
}
