using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace FieldDataServer
{
    /// <summary>
    /// Хост службы: описания контрактов строятся без типа службы (WCF в Mono зацикливается на контрактах,
    /// унаследованных от IDisposable, если ему передан тип службы)
    /// </summary>
    public class FieldDataServerHost : ServiceHost
    {
        /// <summary>
        /// Hands the already-built server instance to the base host, which runs it as a single
        /// instance.
        /// </summary>
        public FieldDataServerHost(FieldDataServer fieldDataServer) : base(fieldDataServer)
        {
        }

        /// <summary>
        /// Contracts are the singleton's interfaces marked [ServiceContract], keyed by
        /// configuration name; two contracts with the same configuration name make ToDictionary
        /// throw.
        /// </summary>
        protected override ServiceDescription CreateDescription(out IDictionary<string, ContractDescription> implementedContracts)
        {
            var serviceType = SingletonInstance.GetType();
            implementedContracts = serviceType.GetInterfaces()
                .Where(contract => contract.IsDefined(typeof(ServiceContractAttribute), false))
                .Select(contract => ContractDescription.GetContract(contract))
                .ToDictionary(contract => contract.ConfigurationName);
            var description = ServiceDescription.GetService(serviceType);
            var behavior = description.Behaviors.Find<ServiceBehaviorAttribute>();
            // The service type must carry [ServiceBehavior], or behavior stays null here.
            if (behavior == null)
                description.Behaviors.Add(behavior = (ServiceBehaviorAttribute)System.Attribute.GetCustomAttribute(serviceType, typeof(ServiceBehaviorAttribute)));
            // Binds every call to the instance passed to the constructor.
            behavior.SetWellKnownSingleton(SingletonInstance);
            return description;
        }
    }
}
