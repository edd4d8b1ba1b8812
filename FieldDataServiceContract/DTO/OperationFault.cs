using System.Runtime.Serialization;

namespace FieldDataServiceContract
{
    /// <summary>
    /// Описывает ошибку во время выполнения операции
    /// </summary>
    [DataContract]
    public class OperationFault
    {
        /// <summary>
        /// Имя операции, при выполнении которой возникла ошибка
        /// </summary>
        [DataMember]
        public string OperationName { get; set; }
        
        /// <summary>
        /// Описание ошибки
        /// </summary>
        [DataMember]
        public string Message { get; set; }
    }
}
