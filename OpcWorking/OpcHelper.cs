/*
 * Builds default OPC item and subscription settings, each with a fresh GUID string as its client
 * handle.
 */
using System;
using Opc;
using Opc.Da;

namespace OpcWorking
{
    public static class OpcHelper
    {
        public static Item DefaultItem(ItemIdentifier itemIdentifier)
        {
            // Every Specified flag is false, so the server applies its own age, activity, deadband
            // and sampling defaults.
            return new Item(itemIdentifier)
                       {
                           ReqType = null, MaxAge = 0, MaxAgeSpecified = false,
                           Active = false, ActiveSpecified = false,
                           Deadband = 0, DeadbandSpecified = false,
                           SamplingRate = 0, SamplingRateSpecified = false,
                           ClientHandle = Guid.NewGuid().ToString()
                       };
        }

        public static SubscriptionState DefaultSubscriptionState(string subscriptionName)
        {
            // This creates an active subscription with a 1000 ms update rate and zero deadband.
            return new SubscriptionState
                       {ClientHandle = Guid.NewGuid().ToString(), 
                           Name = subscriptionName, Active = true,
                           UpdateRate = 1000, KeepAlive = 1, Deadband = 0, Locale = ""};
        }
    }
}
