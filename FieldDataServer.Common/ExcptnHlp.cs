using System;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace FieldDataServer.Common
{
    // Класс обертка для генерации FaultException с вложенными классами
    public class ExcptnHlp
    {
        // Helper метод для генерации ошибок связанных с операциями в функционале
        // сервера
        public static FaultException<FieldDataServiceContract.OperationFault> OperationFaultException(string operationName, string message)
        {
            // The fault travels as the typed detail of FaultException, so the client gets
            // OperationName and Message rather than a bare error.
            FieldDataServiceContract.OperationFault fault = new FieldDataServiceContract.OperationFault();
            fault.OperationName = operationName;
            fault.Message = message;
            return new FaultException <FieldDataServiceContract.OperationFault>(fault);
        }
        
        // Helper метод для ошибок связанных со значением идентификаторов
        public static FaultException<IdValueError> IdNotNullException(Guid id)
        {
            IdValueError fault = new IdValueError();
            fault.Id = id;
            // The message says the id was expected to be uninitialized and includes the value
            // actually received.
            fault.Message = String.Format("Ожидается что идентификатор должен быть неинициализированным. В реальности Id = {0}", id);
            return new FaultException<IdValueError>(fault);
        }


    }

    // Класс описывающий ошибку идентификатора
    [DataContract]
    public class IdValueError
    {
        // Значение идентификатора
        [DataMember]
        public Guid Id
        {
            get;
            set;
        }

        // Сообщение
        [DataMember]
        public string Message
        {
            get;
            set;
        }
    }
}
