using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using FieldDataServer.ManagementContract;
using FieldDataServiceContract;
using OpcWorking;
using Xunit;

namespace Tests
{
    public class OpcWorkerTests
    {
        /// <summary>
        /// Each call gives new Ids, so descriptions from separate calls never share an Id.
        /// </summary>
        private static OpcTagDescription[] Leaves(OpcTagId branch)
        {
            return branch.SubTags.Select(t => new OpcTagDescription { Id = Guid.NewGuid(), Name = t.Name, Path = t.Path, ValueType = t.ValueType }).ToArray();
        }

        [Fact]
        public void SubscriptionsAreBrowsedReadStartedWrittenAndStopped()
        {
            var worker = new OpcWorker(new SubscriptionProject[0], OpcConnectionFactory.GetDefaultOpcConnectionFactory());
            // Needs an OPC server registered as "Lectus.OPC.1" on the machine.
            Assert.Contains("Lectus.OPC.1", worker.GetOpcServers());

            var tree = worker.BrowseHierarchy("Lectus.OPC.1");
            Assert.Equal(new[] { "Request0", "Request1", "Request2", "Request3" }, tree.Select(t => t.Name));
            Assert.Equal("Single", tree[3].SubTags.Single(t => t.Name == "Request3.SCi_Уставка_t").ValueType);
            Assert.Equal("Int16", tree[2].SubTags.Single(t => t.Name == "Request2.SCo_Код (Состояние)").ValueType);

            var codes = worker.CreateOpcSubscription("Lectus.OPC.1", "Codes");
            codes.TagDescriptions = Leaves(tree[2]);
            worker.UpdateSubscription(codes);
            var setPoints = worker.CreateOpcSubscription("Lectus.OPC.1", "SetPoints");
            setPoints.TagDescriptions = Leaves(tree[3]);
            worker.UpdateSubscription(setPoints);
            // null lists every subscription.
            Assert.Equal(2, worker.GetOpcSubscriptions(null).Length);
            Assert.Throws<FaultException<OperationFault>>(() => worker.CreateOpcSubscription("Lectus.OPC.1", "Codes"));

            Assert.True(worker.Start(setPoints));
            // A started subscription cannot be updated.
            Assert.Throws<FaultException<OperationFault>>(() => worker.UpdateSubscription(setPoints));

            var read = worker.Read(codes);
            Assert.Equal(codes.TagDescriptions.Length, read.Length);
            // Read results follow the order of TagDescriptions.
            Assert.Equal(codes.TagDescriptions[0].Id, read[0].DescriptionId);

            var setPoint = setPoints.TagDescriptions.Single(t => t.Name == "Request3.SCi_Уставка_t");
            // Writes go by tag Name. The cache, keyed by description Id, holds the value at once,
            // with no wait.
            worker.Write(new OpcTag<float> { Name = setPoint.Name, Value = 23.5f }, setPoints);
            Dictionary<Guid, TagValueBase> cached;
            Assert.True(worker.TryReadFromCache(setPoints, out cached));
            Assert.Equal(23.5f, cached[setPoint.Id].ValueBase);

            worker.Stop(setPoints);
            Assert.False(worker.TryReadFromCache(setPoints, out cached));
            worker.Dispose();
        }

        [Fact]
        public void FailedSubscriptionsWritesAndBadItemsLeaveTheRestWorking()
        {
            var worker = new OpcWorker(new SubscriptionProject[0], OpcConnectionFactory.GetDefaultOpcConnectionFactory());
            var tree = worker.BrowseHierarchy("Lectus.OPC.1");
            var setPoints = worker.CreateOpcSubscription("Lectus.OPC.1", "SetPoints");
            setPoints.TagDescriptions = Leaves(tree[3]);
            Assert.True(worker.Start(setPoints));

            var lost = worker.CreateOpcSubscription("Lectus.OPC.1", "Lost");
            lost.TagDescriptions = new[] { new OpcTagDescription { Id = Guid.NewGuid(), Name = "Request3.Нет_такого" } };
            // A subscription whose items fail to add throws on Start. The subscription started
            // earlier must keep working.
            Assert.Throws<AddItemsErrorException>(() => worker.Start(lost));
            var setPoint = setPoints.TagDescriptions.Single(t => t.Name == "Request3.SCi_Уставка_h");
            worker.Write(new OpcTag<float> { Name = setPoint.Name, Value = 41.5f }, setPoints);
            Dictionary<Guid, TagValueBase> cached;
            Assert.True(worker.TryReadFromCache(setPoints, out cached));
            Assert.Equal(41.5f, cached[setPoint.Id].ValueBase);
            // A name that is not in the subscription faults.
            Assert.Throws<FaultException<OperationFault>>(() => worker.Write(new OpcTag<float> { Name = "Request3.Нет_такого", Value = 1f }, setPoints));

            var simulation = worker.CreateOpcSubscription("Matrikon.OPC.Simulation.1", "Simulation");
            // Top-level leaves only. Of these, only "Bucket" comes back from Read; the rest are
            // left out rather than failing the read.
            simulation.TagDescriptions = worker.BrowseHierarchy("Matrikon.OPC.Simulation.1").Where(t => t.SubTags == null)
                .Select(t => new OpcTagDescription { Id = Guid.NewGuid(), Name = t.Name, Path = t.Path, ValueType = t.ValueType }).ToArray();
            Assert.Equal(new[] { "Bucket" }, worker.Read(simulation).Select(v => v.Name));
            worker.Dispose();
        }

        [Fact]
        public void UnknownServerGivesTheWorkersError()
        {
            var worker = new OpcWorker(new SubscriptionProject[0], OpcConnectionFactory.GetDefaultOpcConnectionFactory());
            // An unknown server is accepted here. Only the Read fails, and its message names the
            // server.
            var subscription = worker.CreateOpcSubscription("No.Such.Server", "Lost");
            subscription.TagDescriptions = new OpcTagDescription[0];
            var fault = Assert.Throws<FaultException<OperationFault>>(() => worker.Read(subscription));
            Assert.Contains("No.Such.Server", fault.Detail.Message);
        }
    }
}
