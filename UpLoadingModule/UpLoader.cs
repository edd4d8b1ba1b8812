/*
 * Builds a configuration that describes local plants as field units of one field data server and
 * sends it to a remote service. Connect exchanges login data for an access kit and stores a
 * ticket, which every later remote call passes. UploadAllData connects only when no kit is held,
 * then maps each plant to a controller description by its tags and uploads the result. Controller
 * descriptions are fetched once per instance and cached, and remote calls are awaited by blocking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cetus.UserSide.Contract;
using FieldDataServer.ManagementContract;
using Unity;
using Orion.UserSideContract;
using SecurityModels;

namespace UpLoadingModule
{
    public class UpLoader : IUploader
    {
        private AccessTicket _accessTicket;
        private const string ServiceId = "FieldDataServer";
        /// <summary>
        /// Maps a plant tag id to a controller template name; a plant takes the first entry, in the
        /// dictionary's enumeration order, whose key is among its tag ids.
        /// </summary>
        readonly Dictionary<Guid, string> _specificTagsForPlant = new Dictionary<Guid, string>
        {
            {new Guid("bbb3093b-affb-4c0a-9a52-e6db2af9bfc0"), "Segnetics" },
            {new Guid("43BE69AA-9974-400B-8508-313228BB682E"), "ОВЕН ТРМ133М-02" },
            {new Guid("B7C99EED-90F2-4544-99D6-D9945B4A9FE4"), "ОВЕН ТРМ133М-04" },
        };

        private ControllerDescription[] _controllerDescriptions;
        [Dependency]
        public ICetus Cetus { get; set; }
        [Dependency]
        public IUserSideAuthentication Authentication { get; set; }
        [Dependency] 
        public IPlantManagement PlantManagement { get; set; }

        public void UploadAllData(UploadData uploadData)
        {
            // If the login fails, AccessKit stays null, and the AccessTicket getter throws
            // NotConnectedException when no ticket was ever set.
            if (AccessKit == null)
            {
                Connect(new LoginModel { UserName = uploadData.LoginData.Login, Password = uploadData.LoginData.Password, ServiceId = ServiceId });
            }

            
            var uploadConfig = GetConfiguration(uploadData.FieldDataserverName);
            // GetConfiguration fills only the server part, so user and site names are copied from
            // the request here.
            uploadConfig.UserName = uploadData.LoginData.Login;
            uploadConfig.SiteName = uploadData.SiteName;

            // Wait blocks until the upload ends; a failure surfaces as an AggregateException.
            Cetus.Upload(uploadConfig, AccessTicket).Wait();
        }

        private UploadConfig GetConfiguration(string fieldDataserverName)
        {
            var plants = PlantManagement.GetPlantDescriptions();

            // Each plant becomes one field unit whose FieldId is its Id as text; a plant with no
            // mapped tag makes First throw once ToList runs the lazy Select.
            var fieldUnits = plants.Select(pd => new FieldUnit
            {
                FieldId = pd.Id.ToString(),
                Name = pd.Name,
                ControllerDescription = DefineControllerDescription(pd)
            }).ToList();

            return new UploadConfig
            {
                FieldDataServer = new FdsDescription
                {
                    IsStaticIp = false,
                    Name = fieldDataserverName,
                    Type = FieldDataServerTypeEnum.AllDevices,
                    FieldUnits = fieldUnits
                }
            };
        }

        public void Connect(LoginModel loginModel)
        {
            try
            {
                // Two-step login: the credentials yield an auth code, which is then exchanged for
                // an access kit scoped to this service.
                var ticket = Authentication.GetAuthCode(loginModel).Result;
                AccessKit = Authentication.GetAccessKit(ticket.AuthCode, ServiceId).Result;
                AccessTicket = new AccessTicket
                {
                    AccessToken = AccessKit.AccessToken,
                    ServiceId = ServiceId
                };
            }
            catch (Exception)
            {
                // A failure in either step is swallowed; the null kit is what callers test to see
                // that they are not connected.
                AccessKit = null;
            }
        }

        public int AddFieldDataServer(FdsDescription fdsDescription)
        {
            if (AccessKit == null)
            {
                throw new Exception("Not Authorized");
            }
            return Cetus.AddFieldDataServer(fdsDescription, AccessTicket).Result;
        }

        private Dictionary<Guid, int> UploadAllFieldUnit(int fdsId)
        {
            var plants = PlantManagement.GetPlantDescriptions();
            var fieldUnitIds = new Dictionary<Guid, int>();

            foreach (var plant in plants)
            {
                // Keys are plant ids and values are the ids returned for the new field units; a
                // repeated plant id keeps the last one.
                fieldUnitIds[plant.Id] = AddFieldUnit(plant, fdsId);
            }
            return fieldUnitIds;
        }

        public int AddFieldUnit(PlantDescription plant, int fdsId)
        {
            var fieldUnit = new FieldUnit
            {
                FieldId = plant.Id.ToString(),
                FieldDataServerId = fdsId,
                Name = plant.Name,
                ControllerDescription = DefineControllerDescription(plant)
            };

            return Cetus.AddFieldUnit(fieldUnit, AccessTicket).Result;
        }


        private ControllerDescription DefineControllerDescription(PlantDescription plant)
        {
            // Example: a plant whose tags include the second key gets that key's template name,
            // which must equal the Type of some fetched description, or else the second First
            // throws.
            var templateName = _specificTagsForPlant.First(pair => plant.SvTags.Any(tag => tag.Id == pair.Key)).Value;
            return ControllerDescriptions.First(cd => cd.Type == templateName);
        }


        public AccessKit AccessKit { get; set; }

        public AccessTicket AccessTicket
        {
            get
            {
                // Throws until a ticket is set, either by Connect or through the setter.
                if (_accessTicket == null)
                {
                    throw new NotConnectedException();
                }
                return _accessTicket;
            }
            set { _accessTicket = value; }
        }

        /// <summary>
        /// Fetched with the ticket current at first use and reused afterward, even if the ticket
        /// later changes.
        /// </summary>
        private ControllerDescription[] ControllerDescriptions => _controllerDescriptions ??
                                                                  (_controllerDescriptions =
                                                                      Cetus.GetControllerDescriptions(AccessTicket).Result);
    }

    public class NotConnectedException : ApplicationException
    {
        public NotConnectedException() : base("Подключение не было установлено")
        {
        }
    }
}
