/*
 * Defines a plant worker contract that joins plant management and field data serving, and a
 * provider of workers keyed by type.
 */
using FieldDataServer;
using FieldDataServer.ManagementContract;
using FieldDataServiceContract;
using System;
using System.Collections.Generic;

namespace PlantWorking
{
  public interface IPlantWorker : IPlantManagement, IFieldDataServer
  {
    void Initialize(IWorkersProvider fieldDataServer, bool autorun = false);
  }

  public interface IWorkersProvider
  {
    Dictionary<Type, IWorker> Workers { get; }
  }
}
