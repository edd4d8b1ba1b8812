using FieldDataServer;
using FieldDataServer.ManagementContract;

namespace ModbusWorking
{
    /// <summary>
    /// Рабочий Modbus: источник тегов и управление узлами, устройствами и тегами
    /// </summary>
    public interface IModbusWorker : IWorker, IModbusManagement
    {
    }
}
