/*
 * Modbus RTU client over a serial port. A single request opens the port, clears stale input,
 * writes the frame and reads the reply in order: address, function code, then either an exception
 * code or PDU data whose length comes from ResponsePduLength or a byte-count byte, and finally the
 * two check bytes. A batch sends each request in turn on one open port and resends those still in
 * error for up to three rounds. Failures become EmptyAduRtu objects carrying the id of the journal
 * entry that describes them, rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Modbus.Logging;
using Utils;

namespace Modbus
{
    public class ClientRtu : ClientBase
    {
        public ISerialPort SerialPort { get; set; }

        public override ResponseBase Serve(RequestBase request)
        {
            AduRtu requestAdu = new AduRtu
            {
                UnitId = request.UnitId,
                Pdu = request.GetPdu()
            };
            AduRtu responseAdu = Serve(requestAdu);
            return GetResponse(request, responseAdu);
        }

        public AduRtu Serve(AduRtu request)
        {
            try
            {
                SerialPort.Open();
                // Discarding input before writing keeps leftover bytes from an earlier exchange
                // from being read as this reply's address.
                SerialPort.DiscardInBuffer();
                return Serve(request, SerialPort.BaseStream);
            }
            finally
            {
                // The port is closed even when reading throws, since opening an already open
                // SerialPort fails on the next call.
                if (SerialPort.IsOpen)
                    SerialPort.Close();
            }
        }

        public AduRtu Serve(AduRtu request, IStream stream)
        {
            byte[] packet = request.GetBytes();
            stream.Write(packet, 0, packet.Length);

            // ReadResponse consumes the reply from the same stream straight after the write.
            return ReadResponse(request, stream);
        }

        private byte GetAndCheckDeviceAddress(AduRtu request, IStream stream)
        {
            byte address = (byte) stream.ReadByte();
            // A reply from another unit throws here; ReadResponse catches it and returns an empty
            // error ADU instead.
            if (address != request.UnitId)
            {
                string message = "Адрес ответившего устройства не соответствует адресу запроса. Ожидается {" + request.UnitId + "} вместо {" + address + "}";
                throw new DeviceAddressMismatchException(message) {Request = request, ReturnedAddress = address};
            }
            return address;
        }

        private byte[] GetPdu(IStream stream, out bool hasError)
        {
            hasError = false;
            var packet = new List<byte>();
            var functionCode = GetFuncCode(stream);
            packet.Add(functionCode.ToByte());
            // An exception reply's PDU is just two bytes: the function code and the exception
            // code.
            if (functionCode.HasError)
            {
                packet.Add(GetExceptionCode(stream));
                return packet.ToArray();
            }

            int? responsePduLength;
            // For a function code missing from the table, whatever a single Read returns, up to
            // 100 bytes, is taken as the PDU and the ADU is flagged, so its check bytes are never
            // verified.
            if (!ResponsePduLength.TryGetValue(functionCode.Code, out responsePduLength))
            {
                var buffer = new byte[100];
                int length = stream.Read(buffer, 0, buffer.Length);
                packet.AddRange(buffer.Take(length));
                hasError = true;
                return packet.ToArray();
            }

            // The table length includes the function code already read, so a fixed length of 5
            // leaves 4 data bytes; a null length lifts the subtraction to null, and the next byte
            // is read as the byte count instead, e.g. 6 for three registers.
            int dataLength = responsePduLength - 1 ?? stream.ReadByte();
            if (responsePduLength == null)
                packet.Add((byte) dataLength);
            byte[] data = StreamHlp.Read(stream, dataLength);
            packet.AddRange(data);
            return packet.ToArray();
        }

        private FuncCode GetFuncCode(IStream stream)
        {
            var code = (byte) stream.ReadByte();
            return new FuncCode(code);
        }

        private byte GetExceptionCode(IStream stream)
        {
            return (byte) stream.ReadByte();
        }

        private void CheckCrc(AduRtu adu, IStream stream)
        {
            // A mismatch is logged and flagged rather than thrown, so the batch loop resends this
            // request.
            byte[] crc = StreamHlp.Read(stream, 2);
            byte[] expectedCrc = adu.GetCrc();
            if (!expectedCrc.SequenceEqual(crc))
            {
                var id = Journal.Trace(string.Format("Контролльная сумма не соответствует содержимому ответа. Ожидается [{0}, {1}] вместо [{2}, {3}] ", expectedCrc[0], expectedCrc[1], crc[0], crc[1]), adu);
                adu.HasError = true;
                adu.MessageId = id;
            }
        }

        /// <summary>
        /// Whole response PDU length per function code, function code byte included; null means a
        /// byte-count byte after the function code gives the data length.
        /// </summary>
        private static readonly Dictionary<FunctionCodeEnum, int?> ResponsePduLength = GetResponsePduLengths();

        private static Dictionary<FunctionCodeEnum, int?> GetResponsePduLengths()
        {
            return new Dictionary<FunctionCodeEnum, int?>
            {
                {FunctionCodeEnum.ReadCoils, null},
                {FunctionCodeEnum.ReadDiscreteInputs, null},
                {FunctionCodeEnum.ReadHoldingRegisters, null},
                {FunctionCodeEnum.ReadInputRegisters, null},
                {FunctionCodeEnum.WriteSingleCoil, 5},
                {FunctionCodeEnum.WriteSingleRegister, 5},
                {FunctionCodeEnum.ReadExceptionStatus, 2},
                {FunctionCodeEnum.Diagnostic, 5},
                {FunctionCodeEnum.GetComEventCounter, 5},
                {FunctionCodeEnum.GetComEventLog, null},
                {FunctionCodeEnum.WriteMultipleCoils, 5},
                {FunctionCodeEnum.WriteMultipleRegisters, 5},
                {FunctionCodeEnum.ReportSlaveId, null},
                {FunctionCodeEnum.ReadFileRecord, null},
                {FunctionCodeEnum.WriteFileRecord, null},
                {FunctionCodeEnum.MaskWriteRegister, 7},
                {FunctionCodeEnum.ReadWriteMultipleRegisters, null}
            };
        }

        public override ResponseBase[] Serve(RequestBase[] requests)
        {
            Dictionary<ushort, RequestBase> requestsById = RearrangeRequestById(requests);
            // RTU frames carry no session id, so the request id is stored there only to key
            // requests and replies in dictionaries.
            Dictionary<ushort, AduRtu> requestDic = requestsById.Values
                .Select(req => new AduRtu
                {
                    UnitId = req.UnitId,
                    Pdu = req.GetPdu(),
                    SessionId = req.Id
                })
                .ToDictionary(adu => adu.SessionId);
            Dictionary<ushort, AduRtu> responseDic = Serve(requestDic);
            // Responses are paired with their requests by key, not by array position.
            return responseDic.Select(pair => GetResponse(requestsById[pair.Key], pair.Value)).ToArray();
        }

        private Dictionary<ushort, AduRtu> Serve(Dictionary<ushort, AduRtu> requestById)
        {
            const int attempts = 3;

            // Every entry starts as an EmptyAduRtu whose HasError is true, so the loop below runs
            // at least once and any request never answered stays an error.
            var result = requestById.Values.ToDictionary(req => req.SessionId, req => (AduRtu) new EmptyAduRtu(req));
            IStream stream;
            try
            {
                SerialPort.Open();
                stream = SerialPort.BaseStream;

                int counter = 1;
                // counter passes the test at 1, 2 and 3 and fails at 4, giving at most three
                // rounds; the loop also stops once no entry is in error.
                while (result.Values.Any(val => val.HasError) && (counter++ <= attempts))
                {
                    // Each round resends only the requests whose latest result is an error,
                    // check-value mismatches included.
                    AduRtu[] requests = result
                        .Where(kp => kp.Value.HasError)
                        .Select(kp => requestById[kp.Key])
                        .ToArray();
                    foreach (AduRtu request in requests)
                    {
                        // Input is cleared before each request so a late reply to the previous one
                        // is not read as this one.
                        SerialPort.DiscardInBuffer();
                        result[request.SessionId] = Serve(request, stream);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, such as the port failing to open, ends all rounds; each request
                // keeps its latest result, initially an empty error ADU.
                return result;
            }
            finally
            {
                if (SerialPort.IsOpen) 
                    SerialPort.Close();
            }
            return result;
        }

        private AduRtu ReadResponse(AduRtu request, IStream stream)
        {
            // The reply takes the request's session id so batch callers find it under the
            // request's key.
            var result = new AduRtu {SessionId = request.SessionId};
            try
            {
                result.UnitId = GetAndCheckDeviceAddress(request, stream);
            }
            catch (TimeoutException)
            {
                // A timeout on the first byte means the device did not answer at all.
                var message = string.Format(@"Устройство {0} не отвечает", request.UnitId);
                long id = Journal.Trace(message, request);
                return new EmptyAduRtu(request) {MessageId = id};
            }
            catch (DeviceAddressMismatchException ex)
            {
                var message = string.Format(@"Адрес ответившего устройства {0} не совпадает с ожидаемым {1}", ex.ReturnedAddress, request.UnitId);
                long id = Journal.Trace(message, request);
                return new EmptyAduRtu(request) {MessageId = id};
            }

            try
            {
                bool hasError;
                result.Pdu = GetPdu(stream, out hasError);
                // With an unknown function code the result returns here without reading or
                // checking the two check bytes.
                if (hasError)
                {
                    result.HasError = hasError;
                    return result;
                }
                CheckCrc(result, stream);
                return result;
            }
            catch (TimeoutException)
            {
                // A timeout after the address means the reply was shorter than expected; the
                // partly read result is dropped for an empty error ADU.
                string message = "Длина пакета не соответствует ожиданию";
                var emptyAdu = new EmptyAduRtu(request);
                emptyAdu.MessageId = Journal.Trace(message, emptyAdu);
                return emptyAdu;
            }
        }
    }
}
