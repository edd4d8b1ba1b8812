using System;
using FieldDataServer.ManagementContract;
using Modbus;

namespace ModbusWorking
{
    /// <summary>
    /// Reads device maps and serves requests through a port. It extends IDisposable, so every
    /// instance should be disposed once it is no longer needed.
    /// </summary>
    public interface IAgent : IDisposable
    {
        /// <summary>
        /// Считать Map с устройств.
        /// </summary>
        /// <param name="map">Объект хранения</param>
        /// <returns>Возврат обьекта Map</returns>
        Map Read(Map map);

        /// <summary>
        /// Считать Map с устройств.
        /// </summary>
        /// <param name="device">Устройство для считывания.</param>
        /// <returns>Объект Map.</returns>
        Map Read(DeviceDescription device);

        /// <summary>
        /// Соединиться с портом.
        /// </summary>
        void ConnectPort();

        /// <summary>
        /// Отправка запроса на порт
        /// </summary>
        ResponseBase[] ServeRequests(RequestBase[] request);

        /// <summary>
        /// Отправка запроса на порт
        /// </summary>
        ResponseBase ServeRequest(RequestBase request);
    }
}
