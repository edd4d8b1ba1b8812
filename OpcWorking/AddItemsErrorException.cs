/*
 * Exception for a failed attempt to add tags to a subscription on an OPC server; it wraps the
 * cause and exposes the subscription and server names for callers.
 */
using System;

namespace OpcWorking
{
    public class AddItemsErrorException : ApplicationException
    {
        public AddItemsErrorException(Exception innerException, string subscriptionName, string serverName)
            : base(string.Format("Ошибка при добавлении тегов в подписку {0} из сервера {1}", subscriptionName, serverName), innerException)
        {
            ServerName = serverName;
            SubscriptionName = subscriptionName;
        }
        public string ServerName { get; private set; }
        public string SubscriptionName { get; private set; }
    }
}
