/*
 * Wraps an operation name and message in an OperationFault and returns it as a typed WCF
 * FaultException, so a service can send a structured error to its clients.
 */
using System.ServiceModel;
using FieldDataServiceContract;

namespace PlantWorking
{
    public static class ExceptionHlp
    {
        public static FaultException<OperationFault> OperationFaultException(string operationName, string message)
        {
            var operationFault = new OperationFault
                                     {
                                         OperationName = operationName, 
                                         Message = message
                                     };
            return new FaultException<OperationFault>(operationFault);
        }
    }
}
