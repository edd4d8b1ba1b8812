/*
 * Modbus TCP client. A single request opens a new connection from ConnectionFactory; a batch opens
 * one connection and, like the RTU client, resends requests still in error for up to three rounds.
 * Each exchange writes the MBAP frame, reads seven-byte headers, discards replies whose session id
 * differs from the request's, and reads as many PDU bytes as the header gives. Read failures
 * become EmptyAduIp objects carrying a journal message id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Modbus.Logging;

namespace Modbus
{
    public class ClientTcp : ClientBase
    {
        public IConnectionFactory ConnectionFactory { get; set; }

        public override ResponseBase Serve(RequestBase request)
        {
            // Each single request has its own connection, so a fixed session id of 1 is enough to
            // match its reply.
            AduIp requestAdu = new AduIp
            {
                UnitId = request.UnitId,
                Pdu = request.GetPdu(),
                SessionId = 1
            };
            AduIp responseAdu = Serve(requestAdu);
            return GetResponse(request, responseAdu);
        }

        public AduIp Serve(AduIp request)
        {
            using (IConnection transport = ConnectionFactory.GetConnection())
            using (IStream stream = transport.GetStream())
            {
                try
                {
                    return Serve(request, stream);
                }
                finally
                {
                    stream.Close();
                }
            }
        }

        public AduIp Serve(AduIp request, IStream stream)
        {
            byte[] requestPacket = request.GetBytes();
            // The write sits outside the try below, so a write failure propagates instead of
            // becoming an empty ADU; the batch Serve catches it.
            stream.Write(requestPacket, 0, requestPacket.Length);
            try
            {
                AduIp.MbapHeader mbap = GetAndCheckMbapHeader(stream);
                //Запоздавший ответ на прежний запрос пропускаем
                while (mbap.SessionId != request.SessionId)
                {
                    // Reading the stale reply's PDU moves the stream on to the next header.
                    GetPdu(mbap, stream);
                    mbap = GetAndCheckMbapHeader(stream);
                }
                return new AduIp
                {
                    SessionId = mbap.SessionId,
                    UnitId = mbap.Address,
                    Pdu = GetPdu(mbap, stream)
                };
            }
            catch (TimeoutException)
            {
                string message = "Длина пакета не соответствует ожиданию";
                var emptyAdu = new EmptyAduIp(request);
                emptyAdu.MessageId = Journal.Trace(message, emptyAdu);
                return emptyAdu;
            }
            catch (Exception)
            {
                // Any other failure, including a protocol id other than 0 rejected by
                // GetAndCheckMbapHeader, gets its own journal message.
                string message = "Неизвестная ошибка при чтении ответа";
                var emptyAdu = new EmptyAduIp(request);
                emptyAdu.MessageId = Journal.Trace(message, emptyAdu);
                return emptyAdu;
            }
        }

        private static AduIp.MbapHeader GetAndCheckMbapHeader(IStream stream)
        {
            byte[] mbapPacket = StreamHlp.Read(stream, AduIp.MbapHeader.MbapLength);
            var mbap = new AduIp.MbapHeader(mbapPacket);
            if (mbap.ProtocolId != AduIp.MbapHeader.ExpectedProtocolId) 
                throw new Exception();

            return mbap;
        }

        private static byte[] GetPdu(AduIp.MbapHeader mbap, IStream stream)
        {
            // The header's length also counts the unit id already read with the header, so a
            // length of 6 leaves 5 PDU bytes.
            return StreamHlp.Read(stream, mbap.MessageLength - 1);
        }

        public override ResponseBase[] Serve(RequestBase[] requests)
        {
            Dictionary<ushort, RequestBase> requestsById = RearrangeRequestById(requests);
            Dictionary<ushort, AduIp> requestDic = requestsById.Values
                .Select(req => new AduIp
                {
                    UnitId = req.UnitId,
                    Pdu = req.GetPdu(),
                    SessionId = req.Id
                })
                .ToDictionary(adu => adu.SessionId);
            Dictionary<ushort, AduIp> responseDic = Serve(requestDic);
            return responseDic.Select(pair => GetResponse(requestsById[pair.Key], pair.Value)).ToArray();
        }

        public Dictionary<ushort, AduIp> Serve(Dictionary<ushort, AduIp> requestById)
        {
            const int attempts = 3;

            // Every entry starts as an EmptyAduIp with HasError true, so the loop runs at least
            // once and unanswered requests stay errors.
            var result = requestById.Values.ToDictionary(req => req.SessionId, req => (AduIp) new EmptyAduIp(req));
            try
            {
                using (IConnection transport = ConnectionFactory.GetConnection())
                using (IStream stream = transport.GetStream())
                {
                    int counter = 1;
                    while (result.Values.Any(val => val.HasError) && (counter++ <= attempts))
                    {
                        AduIp[] requests = result
                            .Where(kp => kp.Value.HasError)
                            .Select(kp => requestById[kp.Key])
                            .ToArray();
                        foreach (AduIp request in requests)
                        { 
                            // Serve(request, stream) turns read failures into error ADUs, so
                            // exceptions reaching the catch below come from connecting or writing.
                            result[request.SessionId] = Serve(request, stream);
                        }
                    }
                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                // A MessageId of 0 marks entries not yet logged; only those get the
                // connection-failure entry, so an earlier, more specific message is kept.
                foreach (AduIp emptyAdu in result.Values.Where(adu => adu.HasError && adu.MessageId == 0))
                    emptyAdu.MessageId = Journal.Trace("Не удалось подключиться: " + ex.Message, emptyAdu);
                return result;
            }
            return result;
        }
    }
}
