using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;

namespace Modbus.Servers
{
    /// <summary>
    /// Сервер для последовательного интерфейса
    /// </summary>
    public class ServerRtu : ServerBase
    {
        /// <summary>
        /// Словарь Дескрипторов запросов
        /// </summary>
        private static readonly Dictionary<FunctionCodeEnum, RequestDescriptor> RequestDescriptors = GetRequestDescriptors();

        /// <summary>
        /// Класс для доступа к интерфейсу RS 485
        /// </summary>
        public ISerialPort SerialPort { get; set; }

        /// <summary>
        /// Запускает сервер
        /// </summary>
        public override void Start()
        {
            // Checked before subscribing so that a missing port fails with a clear message instead
            // of a NullReferenceException inside the handler.
            if (SerialPort == null) throw new InvalidOperationException("Невозможно подключиться потому что SerialPort == null");
            // The handler is attached before Open, so no DataReceived event can fire without it.
            SerialPort.DataReceived += SerialPortOnDataReceived;
            SerialPort.Open();

        }



        /// <summary>
        /// Обработчик события о наличии данных
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="serialDataReceivedEventArgs"></param>
        private void SerialPortOnDataReceived(object sender, SerialDataReceivedEventArgs serialDataReceivedEventArgs)
        {
            // The event can still arrive after Stop has closed the port; such calls do nothing.
            if (!SerialPort.IsOpen) return;
            IStream stream = SerialPort.BaseStream;
            // Any failure here is only traced, and no reply is sent. Failures include an unknown
            // function, a bad CRC, a short read or a processor error. The finally block discards
            // the input buffer so leftover bytes of a broken or partial frame are not taken as the
            // start of the next request.
            try
            {
                ApplicationDataUnit request = ReadRequest(stream);
                RequestBase requestInst = Parse(request);
                ResponseBase response = Processor.Process(requestInst);
                // The reply is framed as RTU, with the unit id taken from the response.
                var okAdu = new AduRtu
                                {
                                    UnitId = response.UnitId,
                                    Pdu = response.GetPdu()
                                };
                var bytes = okAdu.GetBytes();
                stream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
            finally { SerialPort.DiscardInBuffer(); }
        }


        /// <summary>
        /// Останавливает сервер
        /// </summary>
        public override void Stop()
        {
            SerialPort.DataReceived -= SerialPortOnDataReceived;
            SerialPort.Close();

        }

        /// <summary>
        /// Считывает запрос из потока
        /// </summary>
        /// <param name="stream"></param>
        /// <returns>PDU запрос</returns>
        public override ApplicationDataUnit ReadRequest(IStream stream)
        {
            // Frame layout: [UnitId][function code + rest of Head][optional byte count + data][2
            // CRC bytes]. The PDU built here excludes UnitId and CRC. The CRC is read and checked
            // last because it closes the frame.
            var result = new AduRtu { UnitId = (byte)stream.ReadByte() };

            //считали unit[UnitId] закинем это в буфер
            var buffer = new List<byte>();

            //получим код необходимой функции
            FunctionCodeEnum funcCode = GetFuncCode(stream);

            //Проверим существует ли запрашиваемый тип
            RequestDescriptor requestDescriptor;
            // Unknown codes are rejected before any further bytes are read, and the exception
            // carries the code.
            if (!RequestDescriptors.TryGetValue(funcCode, out requestDescriptor))
                throw new UnknownCommandException("Неизвестный тип команды") { FuncCode = (byte)funcCode };


            //считываем весь [Head] согласно типу. Помещаем [funcCode] на первое место
            buffer.AddRange(GetHead(stream, requestDescriptor, funcCode));

            //если существует [DataPack] - тоже его считываем
            if (requestDescriptor.HasDataPack) buffer.AddRange(GetDataPack(stream));

            //Сформируем PDU
            result.Pdu = buffer.ToArray();


            //Проверяем [CRC]

            CheckCrc(result, stream);


            return result;
        }


        /// <summary>
        /// Считывает - [Head] согласно типу. Помещает [funcCode] на первое место
        /// </summary>
        /// <param name="stream">поток для считывания</param>
        /// <param name="requestDescriptor">Дескриптор типа</param>
        /// <param name="funcCode">Код функции</param>
        /// <returns></returns>
        private static byte[] GetHead(IStream stream, RequestDescriptor requestDescriptor, FunctionCodeEnum funcCode)
        {
            // HeadLength includes the function code, which is already consumed, hence minus one.
            // For ReadHoldingRegisters (5), four more bytes are read and 5 bytes are returned with
            // the code first.
            byte[] bytes = StreamHlp.Read(stream, requestDescriptor.HeadLength - 1);
            return new byte[] { (byte)funcCode }.Concat(bytes).ToArray();
        }


        /// <summary>
        /// Считывает [DataPack]
        /// </summary>
        /// <param name="stream">поток для считывания</param>
        /// <returns></returns>
        private static byte[] GetDataPack(IStream stream)
        {
            // ReadByte returns -1 at the end of the stream. The byte count stays in the PDU ahead
            // of the data: a count of 4 yields 5 bytes.
            int length = stream.ReadByte();
            if (length < 0)
                throw new DataLengthException("Не удалось считать длину блока данных") { ActualLength = length };
            byte[] bytes = StreamHlp.Read(stream, length);
            return new byte[] { (byte)length }.Concat(bytes).ToArray();
        }

        /// <summary>
        /// Проверяет контрольную сумму пакета
        /// </summary>
        /// <param name="adu"></param>
        /// <param name="stream"></param>
        /// <returns></returns>
        private void CheckCrc(AduRtu adu, IStream stream)
        {
            // The two CRC bytes follow directly after the PDU.
            var crc = StreamHlp.Read(stream, 2);
            var currentCrc = adu.GetCrc();
            if (!currentCrc.SequenceEqual(crc))
            {
                // The message lists the computed CRC first, then the received one.
                string message = string.Format("Контролльная сумма не соответствует содержимому ответа. Ожидается [{0}, {1}] вместо [{2}, {3}] "
                    , currentCrc[0], currentCrc[1], crc[0], crc[1]);
                throw new WrongCrcException(message) { AduRtu = adu, ActualCrc = crc };
            }
        }

        /// <summary>
        /// Возвращает код функции
        /// </summary>
        /// <param name="stream">Имя функции протокола</param>
        /// <returns></returns>
        private static FunctionCodeEnum GetFuncCode(IStream stream)
        {
            // Any byte value is cast; codes missing from RequestDescriptors are rejected by the
            // caller.
            return (FunctionCodeEnum)stream.ReadByte();
        }


        /// <summary>
        /// возвращает словарь Дескрипторов запросов
        /// </summary>
        /// <returns>Словарь Дескрипторов запросов</returns>
        private static Dictionary<FunctionCodeEnum, RequestDescriptor> GetRequestDescriptors()
        {
            // HeadLength counts the function code: 1 means the code alone, and 5 means the code
            // plus two 16-bit fields. A true second argument means a byte count and that many data
            // bytes follow the Head. A function code absent from this table is never accepted.
            return new Dictionary<FunctionCodeEnum, RequestDescriptor>
                       {
                           { FunctionCodeEnum.ReadCoils, new RequestDescriptor(5) },
                           { FunctionCodeEnum.ReadDiscreteInputs, new RequestDescriptor(5) },
                           { FunctionCodeEnum.ReadHoldingRegisters, new RequestDescriptor(5) },
                           { FunctionCodeEnum.ReadInputRegisters, new RequestDescriptor(5) },
                           { FunctionCodeEnum.WriteSingleCoil, new RequestDescriptor(5) },
                           { FunctionCodeEnum.WriteSingleRegister, new RequestDescriptor(5) },
                           { FunctionCodeEnum.ReadExceptionStatus, new RequestDescriptor(1) },
                           { FunctionCodeEnum.Diagnostic, new RequestDescriptor(5) },
                           { FunctionCodeEnum.GetComEventCounter, new RequestDescriptor(1) },
                           { FunctionCodeEnum.GetComEventLog, new RequestDescriptor(1) },
                           { FunctionCodeEnum.WriteMultipleCoils, new RequestDescriptor(5, true) },
                           { FunctionCodeEnum.WriteMultipleRegisters, new RequestDescriptor(5, true) },
                           { FunctionCodeEnum.ReportSlaveId, new RequestDescriptor(1) },
                           { FunctionCodeEnum.ReadFileRecord, new RequestDescriptor(1, true)},
                           { FunctionCodeEnum.WriteFileRecord, new RequestDescriptor(1, true)},
                           { FunctionCodeEnum.MaskWriteRegister, new RequestDescriptor(7)},
                           { FunctionCodeEnum.ReadWriteMultipleRegisters, new RequestDescriptor(9, true)}

                       };
        }

        /// <summary>
        /// Дескриптор запроса
        /// </summary>
        private class RequestDescriptor
        {
            /// <summary>
            /// Инициализирует новый дескриптор
            /// </summary>
            /// <param name="headLength">Длина [Head] вместе с кодом функции</param>
            /// <param name="hasDataPack">Есть ли [DataPack]</param>
            internal RequestDescriptor(int headLength, bool hasDataPack = false)
            {
                // Descriptors are immutable once built, and the table is shared by all instances.
                HeadLength = headLength;
                HasDataPack = hasDataPack;
            }

            /// <summary>
            /// Длина [Head] вместе с кодом функции
            /// </summary>
            public int HeadLength { get; private set; }

            /// <summary>
            /// Есть ли [DataPack]
            /// </summary>
            public bool HasDataPack { get; private set; }
        }
    }
}
