using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace FieldDataServiceContract
{
    /// <summary>
    /// Режим выполнения команд при вызове ExecuteCommand
    /// </summary>
    [DataContract]
    public enum ExecuteModeEnum
    {
        /// <summary>
        /// Одновременное выполнение
        /// </summary>
        [System.Runtime.Serialization.EnumMember]
        Concurrently,
        
        /// <summary>
        /// Последовательное выполнение
        /// </summary>
        [System.Runtime.Serialization.EnumMember]
        Sequentially
    }

    /// <summary>
    /// Описывает сервис сбора данных с контроллеров (field data)
    /// </summary>
    [ServiceContract]
    public interface IFieldDataServer
    {
        #region Методы работы с базовым типом данных

        /// <summary>
        /// При попытке обращения к производству, которое не найдено - будет исключение FaultException
        /// </summary>
        [OperationContract(Name = "ReadByPlantGuid")]
        [FaultContractAttribute(typeof(OperationFault))]
        SvTagValueBase[] Read(Guid plantId);

        /// <summary>
        /// При попытке записи не существующего тега будет исключение FaultException
        /// </summary>
        /// <param name="tagValue"></param>
        [OperationContract]
        [FaultContractAttribute(typeof(OperationFault))]
        void Write(SvTagValueBase tagValue);

        /// <summary>
        /// При попытке записи в производство или тег, которые не найдены, будет исключение FaultException
        /// </summary>
        [OperationContract(Name = "WriteToPlant")]
        [FaultContractAttribute(typeof(OperationFault))]
        void Write(Guid plantId, SvTagValueBase tagValue);

        /// <summary>
        /// При попытке подачи импульса в производство или тег, которые не найдены, будет исключение FaultException
        /// 
        /// Устаревший метод, заменить на ExecuteComplexCommand
        /// </summary>
        [OperationContract]
        [FaultContractAttribute(typeof (OperationFault))]
        void Pulse(Guid plantId, SvTagValue<Boolean> tagValue);

        #endregion

        #region Методы работы со строковым типом данных

        /// <summary>
        /// Вказывается только имя производства - не полный адрес в дереве
        /// </summary>
        [OperationContract]
        SvTagStringValue[] ReadStr(Guid plantId);

        /// <summary>
        /// Вказывается только имя производства - не полный адрес в дереве
        /// </summary>
        [OperationContract]
        void WriteStr(Guid plantId, SvTagStringValue tagValue);

        /// <summary>
        /// Вказывается только имя производства - не полный адрес в дереве
        /// 
        /// Устаревший метод, заменить на ExecuteComplexCommand
        /// </summary>
        [OperationContract]
        void PulseStr(Guid plantId, SvTagStringValue tagValue);

        #endregion

        #region Работа со сложными командами

        /// <summary>
        /// Выполнение сложной команды - последовательности простых, выполняющихся 
        /// либо одновременно, либо последовательно
        /// </summary>
        /// <param name="plantId">Идентификатор производства, в котором будут выполняться команды</param>
        /// <param name="complexCommand">Описание сложной команды</param>
        [OperationContract]
        [FaultContractAttribute(typeof (OperationFault))]
        void ExecuteComplexCommand(Guid plantId, ComplexCommand complexCommand);

        #endregion
    }
}
