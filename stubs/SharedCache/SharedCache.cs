// Stand-in for the upper-level shared cache (ICacheReceiver): gives resident ids, keeps and prints the
// packages it receives, and hands out once each the commands listed in a file named on its command line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;
using FieldCache.DataContract;
using ReceivePart;

namespace SharedCache
{
    /// <summary>
    /// The command file: DataContract XML of the command requests and complex commands to hand out.
    /// </summary>
    [DataContract(Namespace = "")]
    public class CommandFile
    {
        [DataMember(Order = 0)] public CommandRequestStr[] Commands { get; set; }
        [DataMember(Order = 1)] public ComplexCommandRequest[] ComplexCommands { get; set; }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class SharedCache : ICacheReceiver
    {
        private int _lastResidentId;

        public List<FieldDataPackageStr> Packages { get; } = new List<FieldDataPackageStr>();
        public Queue<CommandRequestStr> Commands { get; } = new Queue<CommandRequestStr>();
        public Queue<ComplexCommandRequest> ComplexCommands { get; } = new Queue<ComplexCommandRequest>();

        public static ServiceHost Host(SharedCache cache, int port)
        {
            var host = new ServiceHost(cache);
            host.AddServiceEndpoint(typeof(ICacheReceiver), new BasicHttpBinding { MaxReceivedMessageSize = 67108864 }, "http://127.0.0.1:" + port + "/Cache");
            host.Open();
            return host;
        }

        public int GetNewResidentId()
        {
            return Interlocked.Increment(ref _lastResidentId);
        }

        public void WriteDataStr(FieldDataPackageStr fieldDataPackage)
        {
            lock (Packages) Packages.Add(fieldDataPackage);
            Console.WriteLine("Резидент {0}, установка {1}: {2}", fieldDataPackage.PackageKey.ServerId, fieldDataPackage.PackageKey.PlantId,
                string.Join("; ", fieldDataPackage.Tags.Select(tag => tag.Name + " = " + tag.Value)));
        }

        public void WriteData(FieldDataPackage fieldDataPackage)
        {
            WriteDataStr(new FieldDataPackageStr { PackageKey = fieldDataPackage.PackageKey, Tags = fieldDataPackage.Tags.Select(FieldDataServiceContract.SvTagValueExtensions.AsString).ToArray() });
        }

        public CommandRequest[] GetCommandRequests(int fdsId)
        {
            return new CommandRequest[0];
        }

        public CommandRequestStr[] GetCommandStrRequests(int fdsId)
        {
            lock (Commands) return TakeAll(Commands);
        }

        public ComplexCommandRequest[] GetComplexCommands(int fdsId)
        {
            lock (ComplexCommands) return TakeAll(ComplexCommands);
        }

        private static T[] TakeAll<T>(Queue<T> queue)
        {
            var all = queue.ToArray();
            queue.Clear();
            return all;
        }

        private static void Main(string[] args)
        {
            var cache = new SharedCache();
            if (args.Length > 1)
                using (var stream = File.OpenRead(args[1]))
                {
                    var file = (CommandFile)new DataContractSerializer(typeof(CommandFile)).ReadObject(stream);
                    foreach (var command in file.Commands ?? new CommandRequestStr[0]) cache.Commands.Enqueue(command);
                    foreach (var command in file.ComplexCommands ?? new ComplexCommandRequest[0]) cache.ComplexCommands.Enqueue(command);
                }
            var port = args.Length > 0 ? int.Parse(args[0]) : 15050;
            var host = Host(cache, port);
            Console.WriteLine("Общий кэш: http://127.0.0.1:{0}/Cache, команд {1}, комплексных {2}", port, cache.Commands.Count, cache.ComplexCommands.Count);
            Console.WriteLine("Enter - остановка");
            if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
            host.Close();
        }
    }
}
