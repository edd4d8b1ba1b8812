// Stand-in for the upper-level system: the sign-in service (Authentication) and Cetus, hosted on 127.0.0.1
// over basicHttpBinding. Logins with a user name and a password are accepted; Cetus keeps and prints uploads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using Cetus.UserSide.Contract;
using Orion.UserSideContract;
using SecurityModels;

namespace UserSide
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class UserSideHost : IUserSideAuthenticationService, ICetusService, IDisposable
    {
        private readonly HashSet<string> _authCodes = new HashSet<string>();
        private readonly HashSet<string> _tokens = new HashSet<string>();
        private readonly List<ServiceHost> _hosts = new List<ServiceHost>();
        private int _lastId;

        public List<UploadConfig> Uploads { get; } = new List<UploadConfig>();

        public static UserSideHost Start(int port)
        {
            var host = new UserSideHost();
            host.Open(typeof(IUserSideAuthenticationService), "http://127.0.0.1:" + port + "/Authentication");
            host.Open(typeof(ICetusService), "http://127.0.0.1:" + port + "/Cetus");
            return host;
        }

        private void Open(Type contract, string address)
        {
            var serviceHost = new ServiceHost(this);
            serviceHost.AddServiceEndpoint(contract, new BasicHttpBinding { MaxReceivedMessageSize = 10000000 }, address);
            serviceHost.Open();
            _hosts.Add(serviceHost);
        }

        public AuthCodeModel GetAuthCode(LoginModel loginModel)
        {
            if (loginModel == null || string.IsNullOrEmpty(loginModel.UserName) || string.IsNullOrEmpty(loginModel.Password))
                throw new FaultException("Неверное имя пользователя или пароль");
            lock (this) return new AuthCodeModel { AuthCode = Issue(_authCodes) };
        }

        public AccessKit GetAccessKit(string authCode, string serviceId)
        {
            lock (this)
            {
                if (authCode == null || !_authCodes.Remove(authCode)) throw new FaultException("Неизвестный код авторизации");
                return new AccessKit { AccessToken = Issue(_tokens), ServiceId = serviceId };
            }
        }

        public void Upload(UploadConfig config, AccessTicket ticket)
        {
            Check(ticket);
            lock (this) Uploads.Add(config);
            var fds = config.FieldDataServer;
            Console.WriteLine("Выгрузка: сервер {0}, объект {1}, пользователь {2}", fds.Name, config.SiteName, config.UserName);
            foreach (var unit in fds.FieldUnits ?? new List<FieldUnit>())
                Console.WriteLine("  {0} ({1}): {2}", unit.Name, unit.FieldId, unit.ControllerDescription == null ? null : unit.ControllerDescription.Type);
        }

        public int AddFieldDataServer(FdsDescription fdsDescription, AccessTicket ticket)
        {
            Check(ticket);
            Console.WriteLine("Добавлен сервер {0}", fdsDescription.Name);
            lock (this) return ++_lastId;
        }

        public int AddFieldUnit(FieldUnit fieldUnit, AccessTicket ticket)
        {
            Check(ticket);
            Console.WriteLine("Добавлена установка {0} сервера {1}", fieldUnit.Name, fieldUnit.FieldDataServerId);
            lock (this) return ++_lastId;
        }

        public ControllerDescription[] GetControllerDescriptions(AccessTicket ticket)
        {
            Check(ticket);
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ControllerDescriptions.xml");
            return XDocument.Load(file).Root.Elements("Controller")
                .Select(c => new ControllerDescription { Id = (int)c.Attribute("Id"), Type = (string)c.Attribute("Type") }).ToArray();
        }

        private void Check(AccessTicket ticket)
        {
            lock (this)
                if (ticket == null || ticket.AccessToken == null || !_tokens.Contains(ticket.AccessToken))
                    throw new FaultException("Доступ запрещен");
        }

        private static string Issue(HashSet<string> issued)
        {
            var value = Guid.NewGuid().ToString("N");
            issued.Add(value);
            return value;
        }

        public void Dispose()
        {
            foreach (var host in _hosts) host.Close();
        }
    }

    internal static class Program
    {
        private static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 15030;
            using (UserSideHost.Start(port))
            {
                Console.WriteLine("Вышестоящая система: http://127.0.0.1:{0}/Authentication и /Cetus", port);
                Console.WriteLine("Enter - остановка");
                if (Console.ReadLine() == null) System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
