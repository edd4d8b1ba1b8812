using FieldDataServer;
using FieldDataServer.ManagementContract;

namespace OpcWorking
{
    /// <summary>
    /// Рабочий OPC: источник тегов и управление подписками
    /// </summary>
    public interface IOpcWorker : IWorker, IOpcManagement
    {
    }
}
