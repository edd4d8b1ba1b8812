using System;
using System.ServiceModel;
using System.Threading;

namespace FieldDataServer
{
    internal static class Program
    {
        /// <summary>
        /// Запуск сервера полевых данных: служба WCF с конечными точками из App.config
        /// </summary>
        private static void Main()
        {
            // Disposal of the server runs after host.Close, so the server is never disposed while
            // the host is open.
            using (var fieldDataServer = FieldDataServerFactory.Create())
            {
                var host = new FieldDataServerHost(fieldDataServer);
                host.Open();
                foreach (var endpoint in host.Description.Endpoints)
                    Console.WriteLine("{0}: {1}", endpoint.Contract.Name, endpoint.Address);
                Console.WriteLine("Enter - остановка");
                // When standard input is closed, ReadLine returns null, so block forever instead
                // of closing the host at once.
                if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
                host.Close();
            }
        }
    }
}
