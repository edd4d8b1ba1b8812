/*
 * Declares how to log in to a remote service, register field data servers and field units, and
 * upload a full configuration using shared credentials.
 */
using Cetus.UserSide.Contract;
using FieldDataServer.ManagementContract;
using Orion.UserSideContract;
using SecurityModels;

namespace UpLoadingModule
{
    public interface IUploader
    {
        void Connect(LoginModel loginModel);
        int AddFieldDataServer(FdsDescription fdsDescription);
        void UploadAllData(UploadData uploadData);
        AccessKit AccessKit { get; }
        AccessTicket AccessTicket { get; set; }
        int AddFieldUnit(PlantDescription plant, int fdsId);
    }
}
