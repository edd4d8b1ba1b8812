using System;
using System.Linq;
using System.Threading;
using FieldCache.DataContract;
using FieldDataServer.ManagementContract;
using FieldDataServiceContract;
using FieldResident;
using ReceivePart;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Shares the server with FieldDataServerTests, so the resident sees their plants too. That is
    /// why the test checks Contains.
    /// </summary>
    [Collection("fds")]
    public class ResidentTests
    {
        private readonly FieldDataServerFixture _fx;

        public ResidentTests(FieldDataServerFixture fx)
        {
            _fx = fx;
        }

        [Fact]
        public void StartedPlantsFeedTheCacheAndQueuedWritesReachThePlant()
        {
            var subscription = _fx.Management.CreateOpcSubscription("Lectus.OPC.1", "Резидент");
            subscription.TagDescriptions = _fx.Management.BrowseHierarchy("Lectus.OPC.1").SelectMany(branch => branch.SubTags)
                .Select(t => new OpcTagDescription { Id = Guid.NewGuid(), Name = t.Name, Path = t.Path, ValueType = t.ValueType }).ToArray();
            subscription = _fx.Management.UpdateSubscription(subscription);
            var plant = _fx.StartedPlant("ПВ-3", PlantTemplateType.Segnetics, subscription, (sv, tag) => sv.Name == tag.Name);

            var cache = new SharedCache.SharedCache();
            using (SharedCache.SharedCache.Host(cache, 15150))
            {
                cache.GetNewResidentId();
                var resident = ResidentFactory.Create();
                Assert.Equal(2, resident.FieldDataServerId);
                Assert.Contains(plant.Id, resident.PlantIds);
                // An unknown plant id is put first and must not stop the resident serving the real
                // plant.
                resident.PlantIds = new[] { Guid.NewGuid() }.Concat(resident.PlantIds).ToArray();
                // A write for an unknown plant is queued ahead of the real one, which must still
                // get through.
                cache.Commands.Enqueue(new CommandRequestStr
                {
                    CommandType = CommandRequest.CommandTypeEnum.Write, PlantId = Guid.NewGuid(),
                    TagValue = new SvTagStringValue { DescriptionId = Guid.NewGuid(), Value = "1", ValueType = "Single" }
                });
                cache.Commands.Enqueue(new CommandRequestStr
                {
                    CommandType = CommandRequest.CommandTypeEnum.Write, PlantId = plant.Id,
                    TagValue = new SvTagStringValue { DescriptionId = _fx.SvTagId(plant, "Request3.SCi_Уставка_CO2"), Value = "950", ValueType = "Single" }
                });
                resident.Start();

                Func<FieldDataPackageStr> written = () =>
                {
                    // Locked while scanning, because the started resident may add packages
                    // meanwhile.
                    lock (cache.Packages)
                        return cache.Packages.LastOrDefault(p => p.PackageKey.PlantId == plant.Id && p.Tags.Any(t => t.Name == "Request3.SCi_Уставка_CO2" && t.Value == "950"));
                };
                // Waits up to 300 × 100 ms.
                for (var i = 0; i < 300 && written() == null; i++) Thread.Sleep(100);
                var package = written();
                Assert.NotNull(package);
                Assert.Equal(2, package.PackageKey.ServerId);
                // The package carries every SV tag of the plant.
                Assert.Equal(plant.SvTags.Length, package.Tags.Length);
            }
        }
    }
}
