/*
 * Exception for a failed attempt to create a subscription on an OPC server; it wraps the cause and
 * exposes the subscription and server names for callers.
 */
using System;

namespace OpcWorking
{
    public class CannotCreateSubscriptionException : ApplicationException
    {
        public CannotCreateSubscriptionException(Exception innerException, string subscriptionName, string serverName)
            : base(string.Format("Ошибка при создании подписки {0} в сервере {1}", subscriptionName, serverName), innerException)
        {
            ServerName = serverName; SubscriptionName = subscriptionName;
        }
        public string ServerName { get; private set; }
        public string SubscriptionName { get; private set; }
    }
}
