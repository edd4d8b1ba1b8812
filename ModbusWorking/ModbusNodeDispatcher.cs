/*
 * Polls the devices on one bus through an agent and publishes their decoded tag values to
 * subscribers. Start connects the agent's port and then starts the timer. Each tick runs
 * DispatchRequests, which reads every registered device in turn. The helper decodes each device's
 * readable tags, and ValuesUpdated is raised once with a device-id to descr-id dictionary. Write
 * builds one multiple-write request from the tag's region and value type. Reads and writes both
 * lock on the agent object, so a tick and a write never use it at the same time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FieldDataServer.ManagementContract;
using Modbus;
using Utils;

namespace ModbusWorking
{
    /// <summary>
    /// Публикует свежие значения Tag'ов.
    /// </summary>
    /// <param name="freshValues">Свежие значения. Key = device id --> descr id --> Val</param>
    public delegate void TagValuesUpdateCallback(Dictionary<Guid, Dictionary<Guid, TagValueBase>> freshValues);

    public interface INodeDispatcher : IDisposable
    {
        Guid Id { get; set; }

        Dictionary<Guid, DeviceDescription> Devices { get; }

        void Start();

        void DispatchRequests();

        /// <summary>
        /// Подписаться на обновление значений тегов.
        /// </summary>
        event TagValuesUpdateCallback ValuesUpdated;

        /// <summary>
        /// Разово считать значения из одного устройства.
        /// </summary>
        /// <param name="device">Устройство</param>
        Dictionary<Guid, TagValueBase> ReadDevice(DeviceDescription device);

        void Write(byte deviceAddress, ModbusTagDescription tagDescription, object value);
    }

    public interface IPortDispatcherFactory
    {
        INodeDispatcher GetDispatcher(NodeBase node);
    }

    public interface IAgentFactory
    {
        IAgent GetAgent(NodeBase nodeBase);
    }

    /// <summary>
    /// Порт диспетчер - диспетчер, обрабатывающий запросы к шине данных
    /// </summary>
    public sealed class ModbusNodeDispatcher : INodeDispatcher
    {
        /// <summary>
        /// Таймер обработки запросов
        /// </summary>
        private ITimer _timer;

        /// <summary>
        /// Агент порта.
        /// </summary>
        private IAgent _agent;

        /// <summary>
        /// Хелпер для Modbus таблиц.
        /// </summary>
        private IModbusHlp _modbusHlp;


        public Guid Id { get; set; }

        /// <summary>
        /// Устройства на шине.
        /// </summary>
        public Dictionary<Guid, DeviceDescription> Devices { get; private set; }

        /// <summary>
        /// Создать Диспетчер порта.
        /// </summary>
        public ModbusNodeDispatcher()
        {
            // Starts empty, and this class never adds to it. With no devices, a tick still raises
            // ValuesUpdated with an empty dictionary. The parameterless constructor leaves the
            // agent, timer and helper null, so Start, reads and writes need the three-argument
            // constructor.
            Devices = new Dictionary<Guid, DeviceDescription>();
        }

        /// <summary>
        /// Создать Диспетчер порта.
        /// </summary>
        /// <param name="agent">порт агент для отправки запросов по шине</param>
        /// <param name="timer">таймер задающий цикл опроса</param>
        /// <param name="modbusHlp">хелпер для Modbus таблиц</param>
        public ModbusNodeDispatcher(IAgent agent, ITimer timer, IModbusHlp modbusHlp)
            : this()
        {
            _agent = agent;
            _timer = timer;
            // The tick state is ignored, and each tick runs a full poll of all devices.
            _timer.Tick += state => DispatchRequests();
            _modbusHlp = modbusHlp;
        }
    
        #region Обработка запросов

        public void DispatchRequests()
        {
           // Copies the devices first, so the loop walks a fixed snapshot even if Devices changes
           // during a slow read.
           var devices = Devices.Values.ToArray();
           var freshValues = new Dictionary<Guid, Dictionary<Guid, TagValueBase>>();

            foreach (var device in devices)
            {
                // If one device's read throws, the exception leaves DispatchRequests, the
                // remaining devices are skipped, and no event is raised for that tick.
                freshValues[device.Id] = ReadDevice(device);
            }

            OnValuesUpdated(freshValues);
        }

        /// <summary>
        /// Считывание тегов по одному устройству.
        /// </summary>
        /// <param name="device">Устройство.</param>
        /// <returns>descr id --> Val</returns>
        public Dictionary<Guid, TagValueBase> ReadDevice(DeviceDescription device)
        {
            Map map;
            // Locking on the agent keeps a timer poll and an external Write or ReadDevice from
            // sending requests over the same port at once.
            lock (_agent)
                map = _agent.Read(device);

            // Only tags with the Read flag are decoded; tags without it are left out of the
            // result.
            var tags = device.TagDescriptions.Where(tag => tag.AccessRights.HasFlag(AccessRights.Read)).ToArray();
            // The result is keyed on DescriptionId, so two values sharing one DescriptionId make
            // ToDictionary throw.
            return _modbusHlp.GetTagValues(tags, map).Cast<TagValueBase>().ToDictionary(tag => tag.DescriptionId);
        }

        /// <summary>
        /// Запись значения тега.
        /// </summary>
        /// <param name="deviceAddress">Адрес стройства.</param>
        /// <param name="tagDescription">Описание тега.</param>
        /// <param name="value">Значение.</param>
        public void Write(byte deviceAddress, ModbusTagDescription tagDescription, object value)
        {
            // The request is built outside the lock, so an unknown region or type throws before
            // the agent is touched. The agent's response is discarded.
            var request = GetRequest(deviceAddress, tagDescription, value);

            lock (_agent)
                _agent.ServeRequest(request);
        }

        public static RequestBase GetRequest(byte deviceAddress, ModbusTagDescription tagDescription, object value)
        {
            MultipleWriteRequestBase request;

            // Only holding registers and coils are writable here; any other region throws.
            switch (tagDescription.ModbusRegion)
            {
                case ModbusRegionEnum.HoldingRegisters:
                    request = new WriteMultipleRegistersRequest()
                                  {
                                      Values = GetRegisters(tagDescription.ValueType, value)
                                  };
                    break;
                case ModbusRegionEnum.Coils:
                    // The value must be a boxed bool, and exactly one coil is written.
                    request = new WriteMultipleCoilsRequest { Values = new[] { (bool)value } };
                    break;
                default:
                    throw new ArgumentOutOfRangeException("ModbusRegion", tagDescription.ModbusRegion, "Не регион тега");
            }
            // Unit id and start address are set after the switch because both request kinds share
            // MultipleWriteRequestBase.
            request.UnitId = deviceAddress;
            request.StartAddress = tagDescription.StartAddress;
            return request;
        }

        private static UInt16[] GetRegisters(string valueType, object value)
        {
            // The value must box exactly the named type, because unboxing to another type throws
            // InvalidCastException. For example, "Int16" with (short)-1 becomes the single
            // register 65535 through the unchecked cast.
            switch (valueType)
            {
                case "Int16":
                    return new ushort[] {unchecked((ushort)(short)value)};
                case "UInt16":
                    return new ushort[] { (ushort)value };
                case "Int32":
                    // 32-bit and wider types are split into several registers by BitHlp.
                    return BitHlp.ToRegisters((int)value);
                case "UInt32":
                    return BitHlp.ToRegisters((uint)value);
                case "Single":
                    return BitHlp.ToRegisters((Single)value);
                case "Double":
                    return BitHlp.ToRegisters((Double)value);
                default:
                    throw new ArgumentOutOfRangeException("valueType", valueType, "Не известный тип тега");
            }
        }

        #endregion

        #region

        /// <summary>
        /// Публикует свежие значения Tag'ов.
        /// </summary>
        public event TagValuesUpdateCallback ValuesUpdated;

        private void OnValuesUpdated(Dictionary<Guid, Dictionary<Guid, TagValueBase>> freshValues)
        {
            // Copying the handler to a local keeps the null check valid even if the last
            // subscriber unsubscribes before the call.
            var handler = ValuesUpdated;
            if (handler != null) handler(freshValues);
        }

        #endregion

        #region IDispose

        public void Dispose()
        {
            // Null-checking and then nulling each field makes a repeated Dispose do nothing. The
            // timer is disposed before the agent it drives.
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
            if (_agent != null)
            {
                _agent.Dispose();
                _agent = null;
            }
        }

        #endregion


        public void Start()
        {
            // The port is connected before the timer starts, so the first tick reads through an
            // open port.
            _agent.ConnectPort();
            _timer.Start(null);
        }
    }
}
