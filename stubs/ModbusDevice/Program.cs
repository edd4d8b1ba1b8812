// Stand-in for a Modbus TCP device: listens on 127.0.0.1 at the given port and serves
// an in-memory MemoryDevice for each unit id given, through ServerTcp and RequestProcessor.
using System;
using System.Linq;
using System.Threading;
using Modbus.Servers;

namespace ModbusDevice
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Использование: ModbusDevice.exe <порт> <адрес устройства> [<адрес устройства> ...]");
                return 1;
            }
            var devices = args.Skip(1).Select(a => (IDevice)new MemoryDevice(byte.Parse(a))).ToArray();
            var server = new ServerTcp { IpAddress = "127.0.0.1", PortNumber = int.Parse(args[0]), Processor = new RequestProcessor(devices) };
            server.Start();
            Console.WriteLine("Устройство Modbus TCP: 127.0.0.1:{0}, адреса {1}", args[0], string.Join(", ", args.Skip(1)));
            Console.WriteLine("Enter - остановка");
            if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
            server.Stop();
            return 0;
        }
    }
}
