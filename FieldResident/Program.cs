using System;
using System.Threading;

namespace FieldResident
{
    internal static class Program
    {
        /// <summary>
        /// Запуск резидента: опрос установок сервера полевых данных и обмен с кэшем
        /// </summary>
        private static void Main()
        {
            // Create blocks until the cache and the management service answer, so PlantIds is
            // filled before it is printed.
            var resident = ResidentFactory.Create();
            resident.Start();
            Console.WriteLine("Резидент {0}: установок {1}", resident.FieldDataServerId, resident.PlantIds.Length);
            Console.WriteLine("Enter - остановка");
            // If standard input is closed, keep the process alive forever.
            if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
        }
    }
}
