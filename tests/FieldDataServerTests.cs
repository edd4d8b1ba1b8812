using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using FieldDataServer;
using FieldDataServer.ManagementContract;
using FieldDataServiceContract;
using Modbus.Servers;
using ModbusDevice;
using UserSide;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The field data server as its program starts it (FieldDataServerFactory, FieldDataServerHost, endpoints from
    /// App.config), with the device stand-in on a free port and the upper-level stand-in; configuration in a temporary folder.
    /// </summary>
    public sealed class FieldDataServerFixture : IDisposable
    {
        public ModbusFixture Modbus { get; } = new ModbusFixture();
        public UserSideHost UpperLevel { get; } = UserSideHost.Start(15130);
        public FieldDataServer.FieldDataServer Server { get; }
        public IFieldDataServerManagement Management { get; }
        public IFieldDataServer Fds { get; }
        private readonly ServiceHost _host;

        public FieldDataServerFixture()
        {
            // Set before FieldDataServerFactory.Create so that each fixture reads and saves
            // configuration in a new empty folder. Plants saved by an earlier run never appear.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "fds-tests-" + Guid.NewGuid()));
            Server = FieldDataServerFactory.Create();
            _host = new FieldDataServerHost(Server);
            _host.Open();
            // Endpoint names come from App.config. Calls go through WCF, so server errors reach
            // the tests as FaultException, as they would for a real client.
            Management = new ChannelFactory<IFieldDataServerManagement>("management").CreateChannel();
            Fds = new ChannelFactory<IFieldDataServer>("fds").CreateChannel();
        }

        /// <summary>
        /// Creates the plant, binds it to the source, binds parameters and starts it, checking the
        /// state after each step. Each (SV tag, source tag) pair that matches becomes one binding.
        /// </summary>
        public PlantDescription StartedPlant(string name, PlantTemplateType template, TagSource source, Func<SvTagDescription, ITagDescription, bool> matches)
        {
            Management.CreatePlant(new AddPlantDescriptionForm { PlantName = name, SelectedPlantTemplateDescription = new PlantTemplateDescription { PlantTemplateType = template } });
            var plant = Management.Bind(Management.GetPlantDescription(name), source);
            Assert.Equal(PlantDescription.StateEnum.ParameterBindingNeeded, plant.State);
            var bindings = plant.SvTags.SelectMany(sv => source.Tags.Where(tag => matches(sv, tag)).Select(tag => new ParameterBinding { OutTagId = sv.Id, InTagId = tag.Id })).ToArray();
            plant = Management.Bind(plant, bindings);
            Assert.Equal(PlantDescription.StateEnum.ReadyToStart, plant.State);
            plant = Management.Start(plant);
            Assert.Equal(PlantDescription.StateEnum.Started, plant.State);
            return plant;
        }

        public Guid SvTagId(PlantDescription plant, string name)
        {
            return plant.SvTags.Single(t => t.Name == name).Id;
        }

        /// <summary>
        /// The host closes first so that no request reaches a server that is already disposed.
        /// </summary>
        public void Dispose()
        {
            _host.Close();
            Server.Dispose();
            UpperLevel.Dispose();
            Modbus.Dispose();
        }
    }

    /// <summary>
    /// FieldDataServerTests and ResidentTests share one fixture. Because they are in one
    /// collection, xUnit runs them one after another and never in parallel.
    /// </summary>
    [CollectionDefinition("fds")]
    public class FieldDataServerCollection : ICollectionFixture<FieldDataServerFixture>
    {
    }

    [Collection("fds")]
    public class FieldDataServerTests
    {
        private readonly FieldDataServerFixture _fx;

        public FieldDataServerTests(FieldDataServerFixture fx)
        {
            _fx = fx;
        }

        [Fact]
        public void PlantsOnModbusAndOpcAreReadWrittenSavedAndUploaded()
        {
            var management = _fx.Management;
            var nodeId = management.AddNode(_fx.Modbus.Node());
            management.AddDevice(nodeId, new DeviceDescription { Name = "Pixel", Address = 1, SupportGroupRequest = true }, true);
            var device = management.GetModbus().Nodes.Single().DeviceDescriptions.Single();
            // SV tag names carry a "RequestN." prefix and device tags do not, so the match is on
            // the suffix.
            var modbusPlant = _fx.StartedPlant("ПВ-1", PlantTemplateType.SimplePump, device, (sv, tag) => sv.Name.EndsWith("." + tag.Name));

            // 21.5 and 58 are the input registers that ModbusFixture sets.
            Assert.Equal("21.5", _fx.Fds.ReadStr(modbusPlant.Id).Single(v => v.Name == "Request2.SCo_t_(наружная)").Value);
            Assert.Equal((short)58, _fx.Management.Read(modbusPlant.Id).Single(v => v.Name == "Request2.SCo_Код (Состояние)").ValueBase);
            _fx.Fds.WriteStr(modbusPlant.Id, new SvTagStringValue { DescriptionId = _fx.SvTagId(modbusPlant, "Request3.SCi_Уставка_t"), Value = "24.5", ValueType = "Single" });
            // The value written as text reaches the device as a Single in holding registers 41984
            // and 41985.
            Assert.Equal(24.5f, _fx.Modbus.HoldingSingle(41984));

            var subscription = management.CreateOpcSubscription("Lectus.OPC.1", "Приток");
            subscription.TagDescriptions = management.BrowseHierarchy("Lectus.OPC.1").SelectMany(branch => branch.SubTags)
                .Select(t => new OpcTagDescription { Id = Guid.NewGuid(), Name = t.Name, Path = t.Path, ValueType = t.ValueType }).ToArray();
            subscription = management.UpdateSubscription(subscription);
            // On OPC, SV tag names equal the source tag names exactly.
            var opcPlant = _fx.StartedPlant("ПВ-2", PlantTemplateType.Saumds, subscription, (sv, tag) => sv.Name == tag.Name);
            _fx.Fds.WriteStr(opcPlant.Id, new SvTagStringValue { DescriptionId = _fx.SvTagId(opcPlant, "Request3.SCi_Уставка_h"), Value = "55.5", ValueType = "Single" });
            Assert.Equal("55.5", _fx.Fds.ReadStr(opcPlant.Id).Single(v => v.Name == "Request3.SCi_Уставка_h").Value);

            // An unknown plant id faults, and the fault names the failed operation.
            var fault = Assert.Throws<FaultException<OperationFault>>(() => _fx.Fds.Read(Guid.NewGuid()));
            Assert.Equal("ReadForPlant", fault.Detail.OperationName);
            Assert.Throws<FaultException<OperationFault>>(() => management.CreatePlant(new AddPlantDescriptionForm { PlantName = "ПВ-1" }));
            // Starting a plant that is already started faults. A stopped plant cannot be read
            // until it is started again.
            Assert.Throws<FaultException<OperationFault>>(() => management.Start(modbusPlant));
            Assert.Equal(PlantDescription.StateEnum.ReadyToStart, management.Stop(modbusPlant).State);
            Assert.Throws<FaultException<OperationFault>>(() => _fx.Fds.Read(modbusPlant.Id));
            Assert.Equal(PlantDescription.StateEnum.Started, management.Start(modbusPlant).State);

            // A second server built from the same folder must load both plants as Started.
            management.Save();
            using (var reloaded = FieldDataServerFactory.Create())
            {
                var reloadedPlants = reloaded.GetPlantDescriptions();
                Assert.Equal(PlantDescription.StateEnum.Started, reloadedPlants.Single(p => p.Id == modbusPlant.Id).State);
                Assert.Equal(PlantDescription.StateEnum.Started, reloadedPlants.Single(p => p.Id == opcPlant.Id).State);
                Assert.Equal("24.5", reloaded.ReadStr(modbusPlant.Id).Single(v => v.Name == "Request3.SCi_Уставка_t").Value);
            }

            var upload = new UploadData { LoginData = new LoginData { Login = "engineer", Password = "secret" }, SiteName = "Школа 5", FieldDataserverName = "FDS-1" };
            management.UploadConfig(upload);
            // Subset, not Equal: the shared server may also hold plants that other tests in the
            // collection created.
            Assert.Subset(new HashSet<string>(_fx.UpperLevel.Uploads.Last().FieldDataServer.FieldUnits.Select(u => u.Name)), new HashSet<string> { "ПВ-1", "ПВ-2" });

            management.StopStartedPlants();
            management.Clear();
            Assert.Empty(management.GetPlantDescriptions());
            Assert.Empty(management.GetModbus().Nodes);
            // After Clear an upload still succeeds, with no field units.
            management.UploadConfig(upload);
            Assert.Empty(_fx.UpperLevel.Uploads.Last().FieldDataServer.FieldUnits);
        }

        [Fact]
        public void ClearStopsPollingTheRunningPlantsDevices()
        {
            // A separate device on its own free port, so reads from the shared fixture device are
            // not counted.
            var device = new CountingDevice(3);
            var node = _fx.Modbus.Node();
            node.Port = TestHlp.FreePort();
            var server = new ServerTcp { IpAddress = "127.0.0.1", PortNumber = node.Port, Processor = new RequestProcessor(new IDevice[] { device }) };
            server.Start();
            try
            {
                var nodeId = _fx.Management.AddNode(node);
                _fx.Management.AddDevice(nodeId, new DeviceDescription { Name = "Pixel-3", Address = 3, SupportGroupRequest = true }, true);
                var deviceDescription = _fx.Management.GetModbus().Nodes.Single(n => n.Id == nodeId).DeviceDescriptions.Single();
                _fx.StartedPlant("ПВ-4", PlantTemplateType.SimplePump, deviceDescription, (sv, tag) => sv.Name.EndsWith("." + tag.Name));
                // Gives polling time to run at least once.
                Thread.Sleep(1500);
                Assert.NotEqual(0, device.Reads);

                _fx.Management.Clear();
                // Lets any poll already in flight finish. After that the count must stay the same
                // for 2.5 s.
                Thread.Sleep(1500);
                var reads = device.Reads;
                Thread.Sleep(2500);
                Assert.Equal(reads, device.Reads);
            }
            finally
            {
                // Stops the server even when an assertion fails, so the port is freed.
                server.Stop();
            }
        }
    }
}
