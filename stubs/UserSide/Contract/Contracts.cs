// Stand-in for the upper-level system's contracts (sign-in service "Orion" and "Cetus"): only the types
// and members that UpLoadingModule and FieldDataServerFactory use. The Task-returning client contracts carry
// [TaskReply] for Mono's WCF; the *Service twins are what the stand-in host implements.
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading.Tasks;
using Cetus.UserSide.Contract;
using SecurityModels;

namespace SecurityModels
{
    [DataContract]
    public class LoginModel
    {
        [DataMember] public string UserName { get; set; }
        [DataMember] public string Password { get; set; }
        [DataMember] public string ServiceId { get; set; }
    }

    [DataContract]
    public class AuthCodeModel
    {
        [DataMember] public string AuthCode { get; set; }
    }

    [DataContract]
    public class AccessKit
    {
        [DataMember] public string AccessToken { get; set; }
        [DataMember] public string ServiceId { get; set; }
    }

    [DataContract]
    public class AccessTicket
    {
        [DataMember] public string AccessToken { get; set; }
        [DataMember] public string ServiceId { get; set; }
    }
}

namespace Orion.UserSideContract
{
    [ServiceContract(Name = "IUserSideAuthentication")]
    public interface IUserSideAuthentication
    {
        [OperationContract, TaskReply]
        Task<AuthCodeModel> GetAuthCode(LoginModel loginModel);

        [OperationContract, TaskReply]
        Task<AccessKit> GetAccessKit(string authCode, string serviceId);
    }

    [ServiceContract(Name = "IUserSideAuthentication")]
    public interface IUserSideAuthenticationService
    {
        [OperationContract]
        AuthCodeModel GetAuthCode(LoginModel loginModel);

        [OperationContract]
        AccessKit GetAccessKit(string authCode, string serviceId);
    }
}

namespace Cetus.UserSide.Contract
{
    public enum FieldDataServerTypeEnum
    {
        AllDevices
    }

    [DataContract]
    public class ControllerDescription
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string Type { get; set; }
    }

    [DataContract]
    public class FieldUnit
    {
        [DataMember] public string FieldId { get; set; }
        [DataMember] public int FieldDataServerId { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public ControllerDescription ControllerDescription { get; set; }
    }

    [DataContract]
    public class FdsDescription
    {
        [DataMember] public bool IsStaticIp { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public FieldDataServerTypeEnum Type { get; set; }
        [DataMember] public List<FieldUnit> FieldUnits { get; set; }
    }

    [DataContract]
    public class UploadConfig
    {
        [DataMember] public FdsDescription FieldDataServer { get; set; }
        [DataMember] public string UserName { get; set; }
        [DataMember] public string SiteName { get; set; }
    }

    [ServiceContract(Name = "ICetus")]
    public interface ICetus
    {
        [OperationContract, TaskReply]
        Task Upload(UploadConfig config, AccessTicket ticket);

        [OperationContract, TaskReply]
        Task<int> AddFieldDataServer(FdsDescription fdsDescription, AccessTicket ticket);

        [OperationContract, TaskReply]
        Task<int> AddFieldUnit(FieldUnit fieldUnit, AccessTicket ticket);

        [OperationContract, TaskReply]
        Task<ControllerDescription[]> GetControllerDescriptions(AccessTicket ticket);
    }

    [ServiceContract(Name = "ICetus")]
    public interface ICetusService
    {
        [OperationContract]
        void Upload(UploadConfig config, AccessTicket ticket);

        [OperationContract]
        int AddFieldDataServer(FdsDescription fdsDescription, AccessTicket ticket);

        [OperationContract]
        int AddFieldUnit(FieldUnit fieldUnit, AccessTicket ticket);

        [OperationContract]
        ControllerDescription[] GetControllerDescriptions(AccessTicket ticket);
    }
}
