/*
 * Reads Modbus cell values for one device and returns them as a Map keyed by cell address.
 * Requests are built one of two ways: by merging the addresses already present in a Map into
 * ranges, or by making one request per readable tag when the device does not support group
 * requests. They are sent in one batch through the ClientBase given to the constructor. The
 * responses are written into a fresh Map, with null for the cells of any response that carries an
 * error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using Modbus;
using FieldDataServer.ManagementContract;

namespace ModbusWorking
{
    public class Agent : IAgent, IDisposable
    {
        /// <summary>
        /// Transport used by every Serve call; only the constructor that takes a client assigns it.
        /// </summary>
        private ClientBase _client;

        #region ctor
        public Agent()
        {
        }

        public Agent(ClientBase client)
        {
            _client = client;
        }
        #endregion


        /// <summary>
        /// Only the keys of the incoming map matter here: they decide which addresses are
        /// requested. Values land in a new Map, which also gains the gap addresses that range
        /// merging pulled into a request.
        /// </summary>
        public Map Read(Map map)
        {
             var requests = GetRequests(map);

             var responses = ServeRequests(requests);

            var result = new Map();

            FillMap(ref result, responses);

            return result;
        }


        public ResponseBase[] ServeRequests(RequestBase[] requests)
        {
            return _client.Serve(requests);
        }


        /// <summary>
        /// Wraps the request in a one-element batch and returns element 0 of the client's answer.
        /// </summary>
        public ResponseBase ServeRequest(RequestBase request)
        {
            return ServeRequests(new[]{request})[0];
        }

        /// <summary>
        /// Same request, serve and fill pipeline as Read(Map), but the request set comes from the
        /// device description rather than from existing map keys.
        /// </summary>
        public Map Read(DeviceDescription device)
        {
            var requests = GetRequests(device);

             //Отправляем запросы
            var responses = ServeRequests(requests);


            var res = new Map();

            FillMap(ref res, responses);

            return res;
        }

        private ReadCellsRequest[] GetRequests(DeviceDescription device)
        {
            ReadCellsRequest[] res;

            // Group-capable devices have their tags turned into a Map by ModbusMapper, which is
            // then merged into ranges. Other devices get one request per tag, sized to the tag's
            // value type.
            if (device.SupportGroupRequest)
            {
                Map map = ModbusMapper.GetModbusMap(device);
                res = GetRequests(map);
            }
            else
            {
                res = GetSingleRequests(device);
            }
            return res;
        }

      

        public void ConnectPort()
        {


        }


        /// <summary>
        /// Tags without the Read flag are skipped; each remaining tag becomes its own request
        /// addressed to device.Address.
        /// </summary>
        public static ReadCellsRequest[] GetSingleRequests(DeviceDescription device)
        {

            ModbusTagDescription[] tags = device.TagDescriptions;

            var slaveAddress = device.Address;

            return tags.Where(tag => tag.AccessRights.HasFlag(AccessRights.Read))
                                      .Select((tag) => GetRequest(tag, slaveAddress))
                                      .ToArray();

        }

        private static ReadCellsRequest GetRequest(ModbusTagDescription tag, byte deviceAddress )
        {
            // Any failure while building the request surfaces as NotSupportedException, including
            // an unknown region or a value type ModbusHlp cannot size.
            try
            {

                ReadCellsRequest request = GetEmptyRequest(tag.ModbusRegion);

                var length = ModbusHlp.GetLength(tag.ValueType);
                
                request.UnitId = deviceAddress;
                request.StartAddress = tag.StartAddress;
                // Quantity is the number of cells the tag's value type occupies, as reported by
                // ModbusHlp.GetLength.
                request.Quantity = (ushort)length;

                return request;
            }
            catch (Exception)
            {
                throw new NotSupportedException("Данный тип запроса не поддерживается");
            }

        }

        private static ReadCellsRequest GetEmptyRequest(ModbusRegionEnum region)
        {
            // Each region maps to its own read-request type; the caller fills in unit id, start
            // address and quantity.
            switch (region)
            {
                case ModbusRegionEnum.Coils:
                    return new ReadCoilsRequest();

                case ModbusRegionEnum.DiscreteInputs:
                    return new ReadDiscreteInputsRequest();

                case ModbusRegionEnum.InputRegisters:
                    return new ReadInputRegistersRequest();

                case ModbusRegionEnum.HoldingRegisters:
                    return new ReadHoldingRegistersRequest();
                default:
                    throw new NotSupportedException("Данный тип запроса не поддерживается");
            }

        }


        #region статические методы парсинга


        /// <summary>
        /// Each of the four tables is merged independently with a gap tolerance of 2. Requests are
        /// appended in the order coils, discrete inputs, holding registers, input registers, and
        /// each prototype starts at quantity 1, covering only its start address.
        /// </summary>
        public static ReadCellsRequest[] GetRequests(Map map)
        {
            var requests = new List<ReadCellsRequest>();

            ResolveRequests(map.Coils, (sa) => new ReadCoilsRequest
                {
                    UnitId = map.DeviceAddress,
                    StartAddress = sa,
                    Quantity = 1
                }, 2, requests
            );

            ResolveRequests(map.DiscreteInputs, (sa) => new ReadDiscreteInputsRequest
            {
                UnitId = map.DeviceAddress,
                StartAddress = sa,
                Quantity = 1
            }, 2, requests
          );

            ResolveRequests(map.HoldingRegisters, (sa) => new ReadHoldingRegistersRequest
            {
                UnitId = map.DeviceAddress,
                StartAddress = sa,
                Quantity = 1
            }, 2, requests
         );

            ResolveRequests(map.InputRegisters, (sa) => new ReadInputRegistersRequest
            {
                UnitId = map.DeviceAddress,
                StartAddress = sa,
                Quantity = 1
            }, 2, requests
         );

            return requests.ToArray();
        }


        /// <summary>
        /// Walks the addresses in ascending order and extends the current request whenever the next
        /// address lies at most maxDelta past the request's last cell; otherwise it starts a new
        /// one-cell request there. Example with keys 10, 11, 13, 17 and maxDelta 2: request 10/1;
        /// 11 gives quantity 2; 13 (delta 2) gives quantity 4, covering 10..13 including unlisted
        /// 12; 17 (delta 4) starts request 17/1.
        /// </summary>
        static void ResolveRequests< T, TR>(Dictionary<ushort, T> cells, Func<ushort, TR> prototype, ushort maxDelta, List<ReadCellsRequest> result) where TR : ReadCellsRequest
        {
            if (cells.Count == 0) return;
                
            var orderedRequests = cells.OrderBy((p) => p.Key);

            TR request = prototype(orderedRequests.First().Key);

            result.Add(request);

            // The loop also visits the first key, where delta is 0 and the quantity stays
            // unchanged.
            foreach (var cell in orderedRequests)
            {
                // The sum is computed in int, so it does not wrap at the ushort limit before the
                // comparison.
                var lastKey = request.StartAddress + request.Quantity - 1;

                var delta = cell.Key - lastKey;

                if (delta > maxDelta)
                {
                    request = prototype(cell.Key);
                    result.Add(request);
                }
                else
                {
                    // Adding delta extends the request exactly to the new address, since start +
                    // quantity - 1 then equals cell.Key.
                    request.Quantity += (ushort)(delta);
                }
            }
        }



        #endregion


        #region статические методы сохранения результатов

        /// <summary>
        /// Responses are routed to a table by their concrete type, and responses of any other type
        /// are ignored. All writes go into the map's existing dictionaries.
        /// </summary>
        public static void FillMap(ref Map map, ResponseBase[] responses)
        {

            SetCellValues(responses.OfType<ReadHoldingRegistersResponse>().ToArray(), map.HoldingRegisters);
            SetCellValues(responses.OfType<ReadInputRegistersResponse>().ToArray(), map.InputRegisters);
            SetCellValues(responses.OfType<ReadCoilsResponse>().ToArray(), map.Coils);
            SetCellValues(responses.OfType<ReadDiscreteInputsResponse>().ToArray(), map.DiscreteInputs);

        }

        private static void SetCellValues<T>(IEnumerable<ReadCellsResponse<T>> responses, Dictionary<ushort, T?> map) where T : struct
        {
            foreach (var resp in responses)
            {
                // Start address and quantity are taken from the request this response answers, not
                // from the response itself.
                var request = (ReadCellsRequest)(resp.Request);

                // On error, every address in the requested range becomes null, so a failed read is
                // distinguishable from a value. Otherwise the returned values are written
                // consecutively from the start address.
                if (resp.HasError)
                    FillNulls(request.StartAddress, request.Quantity, map);
                else
                    FillValues(request.StartAddress, resp.Values, map);

            }
        }

        private static void FillNulls<T>(ushort startAddress, int length, Dictionary<ushort, T?> map) where T : struct
        {
            // Enumerable.Range yields ints, hence the cast back to ushort for the key.
            foreach (var i in Enumerable.Range(startAddress, length))
                map[(ushort)i] = null;
        }

        /// <summary>
        /// The number of keys written follows the length of the returned buffer, not the requested
        /// quantity.
        /// </summary>
        private static void FillValues<T>(ushort startAddress, T[] buffer, Dictionary<ushort, T?> map) where T : struct
        {
            foreach (var t in buffer)
            {
                map[startAddress++] = t;
            }
        }

        #endregion





        public void Dispose()
        {

        }
    }
}
