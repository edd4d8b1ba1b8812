/*
 * Shuts down a WCF client channel: objects that are not ICommunicationObject are ignored, and a
 * failed graceful Close falls back to Abort.
 */
using System;
using System.ServiceModel;

namespace Utils
{
    public static class ChannelCleaner
    {
        /// <summary>
        /// Закрывает канал клиента WCF, при ошибке - прерывает.
        /// </summary>
        public static void CloseChannel(object channel)
        {
            var communicationObject = channel as ICommunicationObject;
            if (communicationObject == null) return;
            try
            {
                communicationObject.Close();
            }
            catch (Exception)
            {
                // Any exception from Close ends here, after the channel is aborted.
                communicationObject.Abort();
            }
        }
    }
}
