/*
 * WCF contract for working with OPC servers. Server names from GetOpcServers are the serverName
 * passed to browsing and subscription calls. A SubscriptionProject returned by
 * CreateOpcSubscription is what UpdateSubscription and Read take back.
 */
using System;
using System.ServiceModel;
using FieldDataServiceContract;

namespace FieldDataServer.ManagementContract
{
    [ServiceContract]
    public interface IOpcManagement : IDisposable
    {
        [OperationContract, FaultContract(typeof (OperationFault))]
        string[] GetOpcServers();

        [OperationContract, FaultContract(typeof (OperationFault))]
        OpcTagId[] BrowseHierarchy(string serverName);

        [OperationContract]
        SubscriptionProject[] GetOpcSubscriptions(string serverName);

        [OperationContract, FaultContract(typeof (OperationFault))]
        SubscriptionProject CreateOpcSubscription(string serverName, string subscriptionName);

        [OperationContract, FaultContract(typeof (OperationFault))]
        SubscriptionProject UpdateSubscription(SubscriptionProject subscription);

        /// <summary>
        /// Clients see this operation as ReadSubscription.
        /// </summary>
        [OperationContract(Name = "ReadSubscription"), FaultContract(typeof (OperationFault))]
        OpcTagValueBase[] Read(SubscriptionProject subscriptionProject);
    }
}
