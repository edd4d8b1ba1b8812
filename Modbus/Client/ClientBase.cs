/*
 * Subclasses turn requests into ADUs and send them; GetResponse then converts each reply ADU into
 * a response, or into a fault response when the ADU is flagged as an error, and Align links it
 * back to its request. RearrangeRequestById and GetId give each request in a batch a distinct id,
 * which the batch Serve overloads use as dictionary key.
 */
using System.Collections.Generic;
using System.Linq;

namespace Modbus
{
    public abstract class ClientBase
    {
        public abstract ResponseBase Serve(RequestBase request);

        /// <summary>
        /// Links the response to its request and trims read values to the requested quantity
        /// </summary>
        public static void Align(RequestBase request, ResponseBase response)
        {
            response.RequestId = request.Id;
            response.Request = request;

            // Only error-free subclasses of ReadDiscretesResponse are trimmed; e.g. a request for
            // 10 values answered with 16 keeps the first 10.
            if (!response.GetType().IsSubclassOf(typeof (ReadDiscretesResponse))
                || response.HasError)
                return;
            var readDiscretesRequest = request as ReadCellsRequest;
            var readDiscretesResponse = response as ReadDiscretesResponse;
            if (readDiscretesResponse != null && readDiscretesRequest != null)
                readDiscretesResponse.Values = readDiscretesResponse.Values.Take(readDiscretesRequest.Quantity).ToArray();
        }

        public abstract ResponseBase[] Serve(RequestBase[] requests);

        protected ResponseBase GetResponse(RequestBase request, ApplicationDataUnit responseAdu)
        {
            ResponseBase response = responseAdu.HasError ? ResponseBuilder.GetFaultResponse(request) : ResponseBuilder.Create(responseAdu);
            Align(request, response);
            return response;
        }

        private ushort _lastId = 0;

        protected ushort GetId()
        {
            // Ids start at 1, and the ushort counter wraps back to 0 after 65535.
            return ++_lastId;
        }

        public Dictionary<ushort, RequestBase> RearrangeRequestById(IEnumerable<RequestBase> requests)
        {
            var result = new Dictionary<ushort, RequestBase>();
            foreach (var request in requests)
            {
                // Mutates the caller's requests: a repeated id is replaced by fresh counter values
                // until an unused one turns up, so every request ends up under its own key.
                while (result.ContainsKey(request.Id))
                    request.Id = GetId();
                result[request.Id] = request;
            }
            return result;
        }
    }
}
