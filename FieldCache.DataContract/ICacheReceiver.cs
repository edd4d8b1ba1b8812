using System.ServiceModel;
using ReceivePart;

namespace FieldCache.DataContract
{
    /// <summary>
    /// Service which receives all updates to a field data residents cache (Local Cache or Shared Cache).
    /// </summary>
    [ServiceContract]
    public interface ICacheReceiver
    {
        /// <summary>
        /// Receive updated field data from a field data service.
        /// </summary>
        /// <param name="fieldDataPackage">Updated field data</param>
			[OperationContract]
        void WriteData(FieldDataPackage fieldDataPackage);

		[OperationContract]
		void WriteDataStr(FieldDataPackageStr fieldDataPackage);

        [OperationContract]
        CommandRequest[] GetCommandRequests(int fdsId);

        /// <summary>
        /// String-tagged commands are fetched separately from GetCommandRequests, taking the same
        /// fdsId argument.
        /// </summary>
        [OperationContract]
        CommandRequestStr[] GetCommandStrRequests(int fdsId);

        [OperationContract]
        ComplexCommandRequest[] GetComplexCommands(int fdsId);
        
        /// <summary>
        /// Each method here needs OperationContract; one without it is not exposed by the service.
        /// </summary>
        [OperationContract]
		int GetNewResidentId();
    }
}
