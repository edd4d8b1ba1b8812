using System.Linq;
using System.ServiceModel;
using Cetus.UserSide.Contract;
using FieldDataServer.ManagementContract;
using Orion.UserSideContract;
using PlantWorking;
using UpLoadingModule;
using UserSide;
using Xunit;

namespace Tests
{
    public class UpLoaderTests
    {
        /// <summary>
        /// Both service channels point at the host on the given port, and each call builds new
        /// proxies.
        /// </summary>
        private static UpLoader Uploader(int port, IPlantManagement plants)
        {
            return new UpLoader
            {
                Cetus = new ChannelFactory<ICetus>(new BasicHttpBinding(), "http://127.0.0.1:" + port + "/Cetus").CreateChannel(),
                Authentication = new ChannelFactory<IUserSideAuthentication>(new BasicHttpBinding(), "http://127.0.0.1:" + port + "/Authentication").CreateChannel(),
                PlantManagement = plants
            };
        }

        private static UploadData Data(string password)
        {
            return new UploadData { LoginData = new LoginData { Login = "engineer", Password = password }, SiteName = "Школа 5", FieldDataserverName = "FDS-1" };
        }

        [Fact]
        public void PlantsAreUploadedAsFieldUnitsAndAWrongLoginIsRefused()
        {
            // A fresh port per run keeps the host from clashing with anything already listening.
            var port = TestHlp.FreePort();
            using (var upperLevel = UserSideHost.Start(port))
            {
                var plants = new PlantWorker();
                plants.CreatePlant(new AddPlantDescriptionForm { PlantName = "ПВ-1", SelectedPlantTemplateDescription = new PlantTemplateDescription { PlantTemplateType = PlantTemplateType.Segnetics } });
                plants.CreatePlant(new AddPlantDescriptionForm { PlantName = "ИТП", SelectedPlantTemplateDescription = new PlantTemplateDescription { PlantTemplateType = PlantTemplateType.Owen02 } });

                Uploader(port, plants).UploadAllData(Data("secret"));

                var upload = upperLevel.Uploads.Single();
                Assert.Equal("FDS-1", upload.FieldDataServer.Name);
                Assert.Equal("Школа 5", upload.SiteName);
                Assert.Equal("engineer", upload.UserName);
                // Field units follow the order the plants were created, each named after its plant
                // and typed by its template.
                Assert.Equal(new[] { "ПВ-1:Segnetics", "ИТП:ОВЕН ТРМ133М-02" },
                    upload.FieldDataServer.FieldUnits.Select(u => u.Name + ":" + u.ControllerDescription.Type));

                // The refused call must throw NotConnectedException and record no second upload.
                Assert.Throws<NotConnectedException>(() => Uploader(port, plants).UploadAllData(Data("")));
                Assert.Single(upperLevel.Uploads);
            }
        }
    }
}
