// Part of the upper-level contracts' stand-in: Mono's WCF client does not read the reply of an operation
// that returns Task or Task<T>; this keeps the request formatter and reads the reply's result element itself.
using System;
using System.Runtime.Serialization;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading.Tasks;

[AttributeUsage(AttributeTargets.Method)]
public class TaskReplyAttribute : Attribute, IOperationBehavior
{
    public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
    {
        var returnType = operationDescription.DeclaringContract.ContractType.GetMethod(operationDescription.Name).ReturnType;
        clientOperation.Formatter = new TaskReplyFormatter(clientOperation.Formatter,
            returnType.IsGenericType ? returnType.GetGenericArguments()[0] : null);
    }

    public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters) { }
    public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation) { }
    public void Validate(OperationDescription operationDescription) { }

    private class TaskReplyFormatter : IClientMessageFormatter
    {
        private readonly IClientMessageFormatter _inner;
        private readonly Type _resultType;

        public TaskReplyFormatter(IClientMessageFormatter inner, Type resultType)
        {
            _inner = inner;
            _resultType = resultType;
        }

        public Message SerializeRequest(MessageVersion messageVersion, object[] parameters)
        {
            return _inner.SerializeRequest(messageVersion, parameters);
        }

        public object DeserializeReply(Message message, object[] parameters)
        {
            if (_resultType == null) return Task.FromResult(0);
            var reader = message.GetReaderAtBodyContents();
            reader.ReadStartElement();
            var result = new DataContractSerializer(_resultType, reader.LocalName, reader.NamespaceURI).ReadObject(reader);
            return typeof(Task).GetMethod("FromResult").MakeGenericMethod(_resultType).Invoke(null, new[] { result });
        }
    }
}
