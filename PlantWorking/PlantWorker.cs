/*
 * Keeps an in-memory set of plants keyed by Id and serves their management and data operations.
 * Initialize must be called first, because starting, stopping, reading, writing and listing tag
 * sources all look up a worker in the provider by the tag source's runtime type. Reads go through
 * the worker, cache first, and PlantValueBinder then maps the device values onto the plant's tags.
 * Writes go the other way, from a plant tag through its binding to the bound device tag, converted
 * to that tag's type. A plant's TagSource and Bindings change only while it is stopped, and reads
 * and writes need it started.
 */
using FieldDataServer;
using FieldDataServer.Common;
using FieldDataServer.ManagementContract;
using FieldDataServiceContract;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;

namespace PlantWorking
{
  public class PlantWorker : IPlantWorker
  {
    #region Fields
    /// <summary>
    /// Set only by Initialize and null until then, so any method that reaches a worker fails before
    /// that call.
    /// </summary>
    private IWorkersProvider _workersProvider;
    #endregion
    #region properties

    /// <summary>
    /// Plant registry keyed by Plant.Id; plant names are kept distinct only by the CreatePlant
    /// checks.
    /// </summary>
    protected Dictionary<Guid, Plant> Plants { get; set; }

    #endregion

    public PlantWorker()
    {
      Plants = new Dictionary<Guid, Plant>();
    }

    /// <summary>
    /// ToDictionary throws if two plants share an Id.
    /// </summary>
    public PlantWorker(Plant[] plants)
    {
      Plants = plants.ToDictionary(p => p.Id);
    }

    /// <summary>
    /// With autorun, plants whose IsStarted flag is already true, such as those passed to the
    /// constructor, are started again through their workers.
    /// </summary>
    public void Initialize(IWorkersProvider fieldDataServer, bool autorun = false)
    {
      _workersProvider = fieldDataServer;

      if (autorun)
      {
        var startPlants = Plants.Values.Where(plant => plant.IsStarted);
        foreach (var plant in startPlants) Start(plant);
      }
    }

    #region Load/Save
    /// <summary>
    /// IsStarted takes the worker's return value, so a start the worker reports as failed leaves
    /// the plant stopped.
    /// </summary>
    public Plant Start(Plant plant)
    {
      var tagSource = plant.TagSource;
      var worker = _workersProvider.Workers[tagSource.GetType()];
      plant.IsStarted = worker.Start(tagSource);
      return plant;
    }


    #endregion

    #region IPlantWorking
    public PlantDescription[] GetPlantDescriptions()
    {
      return Plants.Values.Select(plant => plant.GetDescription()).ToArray();
    }

    public PlantDescription GetPlantDescription(string plantName)
    {
      var plant = Plants.Values.FirstOrDefault(p => p.Name == plantName);
      return plant == null ? null : plant.GetDescription();
    }

    /// <summary>
    /// A new plant gets a fresh Guid and the default tag descriptions from PlantTemplate; a name
    /// clash surfaces as an operation fault instead of PlantAlreadyExistedException.
    /// </summary>
    public void CreatePlant(string plantName)
    {
      try
      {
        CheckPossibility(plantName);

        var plant = new Plant
        {
          Name = plantName,
          Id = Guid.NewGuid(),
          SvTags = PlantTemplate.GetDefaultSegneticsTagDescriptions()
        };

        Plants[plant.Id] = plant;
      }
      catch (PlantAlreadyExistedException ex)
      {
        throw ExceptionHlp.OperationFaultException("CreatePlant", $"Установка с именем {ex.PlantName} уже существует");
      }
    }

    public void CreatePlant(AddPlantDescriptionForm plantTemplateDescription)
    {
      try
      {
        // A null form is ignored and nothing is created.
        if (plantTemplateDescription == null) return;

        CheckPossibility(plantTemplateDescription.PlantName);
        var template = PlantTemplate.CreatePlantTemplate(plantTemplateDescription);

        var plant = new Plant
        {
          Name = plantTemplateDescription.PlantName,
          Id = Guid.NewGuid(),
          SvTags = template.SvTagDescriptions
        };

        Plants[plant.Id] = plant;
      }
      catch (PlantAlreadyExistedException ex)
      {
        throw ExceptionHlp.OperationFaultException("CreatePlant", $"Установка с именем {ex.PlantName} уже существует");
      }
    }

    /// <summary>
    /// Names compare with ordinal, case-sensitive string equality, so "Pump" and "pump" can
    /// coexist.
    /// </summary>
    private void CheckPossibility(string plantName)
    {
      var isExist = Plants.Values.Any(plant => plant.Name == plantName);
      if (isExist) throw new PlantAlreadyExistedException { PlantName = plantName };
    }

    public SvTagDescription[] GetTagDescriptions(PlantDescription plantDescription)
    {
      try
      {
        // Only the description's Id is used for the lookup; its Name appears only in the fault
        // message.
        var plant = Plants[plantDescription.Id];
        return plant.SvTags;
      }
      catch (KeyNotFoundException)
      {
        throw ExceptionHlp.OperationFaultException("GetTagDescriptions",
          "Не удалось найти Plant " + plantDescription.Name + "(Id = " + plantDescription.Id + ")");
      }
    }

    public SvTagValueBase[] Read(Guid plantId)
    {
      var plant = GetPlant(plantId);

      CheckPlantStarted(plant);

      var tagValues = ReadValues(plant);

      // An empty read returns no values at all rather than going to BindValues, which would
      // otherwise emit default values for every unbound tag.
      return tagValues.Count == 0
        ? new SvTagValueBase[0]
        : PlantValueBinder.BindValues(plant.Bindings, tagValues, plant.SvTags);
    }

    private Plant GetPlant(Guid plantId)
    {
      Plant plant;
      if (!Plants.TryGetValue(plantId, out plant)) throw new PlantNotFoundException { PlantId = plantId };
      return plant;
    }

    private static void CheckPlantStarted(Plant plant)
    {
      if (!plant.IsStarted) throw new PlantNotStartedException { PlantName = plant.Name, PlantId = plant.Id };
    }

    private static void CheckPlantStopped(Plant plant)
    {
      if (plant.IsStarted) throw new PlantNotStoppedException { PlantName = plant.Name, PlantId = plant.Id };
    }

    /// <summary>
    /// Uses the worker's cached values when it has them. Otherwise it reads the source and keys the
    /// result by DescriptionId, so two values with the same DescriptionId make ToDictionary throw.
    /// </summary>
    private Dictionary<Guid, TagValueBase> ReadValues(Plant plant)
    {
      var worker = _workersProvider.Workers[plant.TagSource.GetType()];
      Dictionary<Guid, TagValueBase> tagValues;
      if (!worker.TryReadFromCache(plant.TagSource, out tagValues))
      {
        tagValues = worker.Read(plant.TagSource).ToDictionary(opcTag => opcTag.DescriptionId);
      }
      return tagValues;
    }

    /// <summary>
    /// The worker is chosen by the type of the passed source, and the plant receives the worker's
    /// own source instance with that Id, not the argument. These lookups run before the stopped
    /// check, so an unknown plant or source type fails first.
    /// </summary>
    public PlantDescription Bind(PlantDescription plantDescription, TagSource tagSource)
    {
      var plant = GetPlant(plantDescription.Id);
      var worker = _workersProvider.Workers[tagSource.GetType()];
      var actualTagSource = worker.GetTagSource(tagSource.Id);

      CheckPlantStopped(plant);

      plant.TagSource = actualTagSource;
      return plant.GetDescription();
    }

    public PlantDescription Bind(PlantDescription plantDescription, ParameterBinding[] binds)
    {
      try
      {
        var methodName = "BindTags";
        var plant = GetPlant(plantDescription.Id);

        CheckPlantStopped(plant);

        if (plant.TagSource == null)
          throw ExcptnHlp.OperationFaultException(methodName, "Плант пакет не имеет привязки к OPC-подписке");

        var tagSource = plant.TagSource;

        // All bindings are validated before anything changes, so one unknown out- or in-tag throws
        // TagNotFoundException and leaves the previous bindings intact.
        foreach (var bind in binds)
        {
          CheckTagExists(plant.SvTags, bind.OutTagId);
          CheckTagExists(tagSource.Tags, bind.InTagId);
        }

        // The new array replaces the old bindings completely: an empty array removes them all, and
        // for a repeated OutTagId the last entry wins.
        plant.Bindings.Clear();

        foreach (var bind in binds)
          plant.Bindings[bind.OutTagId] = bind;

        return plant.GetDescription();
      }
      catch (PlantNotFoundException ex)
      {
        throw ExceptionHlp.OperationFaultException("BindTags", "Не обнаружена подписка с Id " + ex.PlantId);
      }
    }

    private static void CheckTagExists(IEnumerable<ITagDescription> tags, Guid tagId)
    {
      if (!tags.Any(tag => tag.Id == tagId)) throw new TagNotFoundException { TagId = tagId };
    }

    private static void CheckTagExists(IEnumerable<SvTagDescription> svTags, Guid tagId)
    {
      if (!svTags.Any(tag => tag.Id == tagId)) throw new TagNotFoundException { TagId = tagId };
    }

    public PlantDescription Start(PlantDescription plantDescription)
    {
      Plant plant;
      if (!Plants.TryGetValue(plantDescription.Id, out plant))
        throw ExcptnHlp.OperationFaultException("Start", "Не обнаружена подписка с Id " + plantDescription.Id);

      var description = plant.GetDescription();

      //Недопустимый переход 
      if (description.State != PlantDescription.StateEnum.ReadyToStart)
        throw ExcptnHlp.OperationFaultException("Start", "Плант-пакет невозможно перевести в состояние \"Запущен\"");

      plant = Start(plant);

      return plant.GetDescription();
    }

    public PlantDescription Stop(PlantDescription plantDescription)
    {
      Plant plant;
      if (!Plants.TryGetValue(plantDescription.Id, out plant))
        throw ExcptnHlp.OperationFaultException("Stop", "Не обнаружена подписка с Id " + plantDescription.Id);

      var description = plant.GetDescription();

      //Недопустимый переход 
      if (description.State != PlantDescription.StateEnum.Started)
        throw ExcptnHlp.OperationFaultException("Stop", "Плант-пакет невозможно перевести в состояние \"ReadyToStart\"");

      var tagSource = plant.TagSource;
      var worker = _workersProvider.Workers[tagSource.GetType()];

      // The worker stops the source before the flag is cleared, so if Stop throws the plant still
      // counts as started.
      worker.Stop(tagSource);

      plant.IsStarted = false;
      return plant.GetDescription();
    }

    public void StopStartedPlants()
    {
      // The started plants are collected first, then each is stopped through the public Stop using
      // its own description.
      var startedPlants = Plants.Values.Select(plant => plant.GetDescription())
        .Where(plant => plant.State == PlantDescription.StateEnum.Started)
        .ToArray();

      foreach (var plant in startedPlants) Stop(plant);
    }

    /// <summary>
    /// Gathers the tag sources of every registered worker into one array, logging the worker count
    /// and each worker's source count to the console.
    /// </summary>
    public TagSourceExpandedInfo[] GetTagSources()
    {
      var workers = _workersProvider.Workers;
      var actualWorkers = workers.Values.ToList();
      Console.WriteLine("Workers: " + actualWorkers.Count);
      var source = new List<TagSourceExpandedInfo>();

      foreach (var worker in actualWorkers)
      {
        var tags = worker.GetTagSources();
        Console.WriteLine("Tag sources :" + tags.Length);
        source.AddRange(tags);
      }

      return source.ToArray();
    }

    public void Write(SvTagValueBase tagValue)
    {
      // The plant is the first one whose tags include the value's DescriptionId; if none has it,
      // TagNotFoundException is thrown.
      var plant = FindPlantByTagId(tagValue);
      Write(tagValue, plant);
    }

    public void Write(Guid plantId, SvTagValueBase tagValue)
    {
      var plant = GetPlant(plantId);
      Write(tagValue, plant);
    }

    /// <summary>
    /// The checks run in a set order: started, then tag existence, then binding lookup. An unknown
    /// tag therefore reports TagNotFoundException before any TagNotBindedException.
    /// </summary>
    private void Write(SvTagValueBase tagValue, Plant plant)
    {
      CheckPlantStarted(plant);
      CheckTagExists(plant.SvTags, tagValue.DescriptionId);
      var svTagDescription = plant.SvTags.FirstOrDefault(tag => tag.Id == tagValue.DescriptionId);
      var deviceTag = GetBindedTag(plant, svTagDescription);
      var tagValueBase = GetModbusTagValue(tagValue, deviceTag);

      var worker = _workersProvider.Workers[plant.TagSource.GetType()];
      worker.Write(tagValueBase, plant.TagSource);
    }

    private static ModbusTagValueBase GetModbusTagValue(SvTagValueBase tagValue, ITagDescription deviceTag)
    {
      // The device tag's type, not the plant tag's, decides what is written; a String device tag,
      // or any other name, throws ArgumentOutOfRangeException.
      switch (deviceTag.ValueType)
      {
        case "UInt16":
          return GetTagValue<ushort>(deviceTag, tagValue);
        case "UInt32":
          return GetTagValue<uint>(deviceTag, tagValue);
        case "Int16":
          return GetTagValue<short>(deviceTag, tagValue);
        case "Int32":
          return GetTagValue<int>(deviceTag, tagValue);
        case "Single":
          return GetTagValue<float>(deviceTag, tagValue);
        case "Double":
          return GetTagValue<double>(deviceTag, tagValue);
        case "Boolean":
          return GetTagValue<bool>(deviceTag, tagValue);

        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    private static ModbusTagValue<T> GetTagValue<T>(ITagDescription deviceTag, SvTagValueBase tagValue)
      where T : struct
    {
      var modbusTagValue = new ModbusTagValue<T>
      {
        DescriptionId = deviceTag.Id,
        Name = deviceTag.Name
      };

      if (tagValue.ValueType == modbusTagValue.ValueType)
      {
        modbusTagValue.ValueBase = tagValue.ValueBase;
      }
      else
      {
        // For example, a Double plant value of 12.7 written to a UInt16 device tag becomes 13,
        // while 70000 would throw OverflowException.
        modbusTagValue.ValueBase = Convert.ChangeType(tagValue.ValueBase, typeof(T));
      }
      return modbusTagValue;
    }

    private static ITagDescription GetBindedTag(Plant plant, SvTagDescription svTagDescription)
    {
      // Any failure here, whether a missing binding, a null TagSource or no device tag with the
      // bound InTagId, is reported as TagNotBindedException for the plant tag.
      try
      {
        var binding = plant.Bindings[svTagDescription.Id];
        return plant.TagSource.Tags.First(tag => tag.Id == binding.InTagId);
      }
      catch (Exception)
      {
        throw new TagNotBindedException { TagId = svTagDescription.Id };
      }
    }

    private Plant FindPlantByTagId(SvTagValueBase tagValue)
    {
      var plant = Plants.Values.FirstOrDefault(plnt => plnt.SvTags.Any(tag => tag.Id == tagValue.DescriptionId));
      if (plant == null) throw new TagNotFoundException { TagId = tagValue.DescriptionId };
      return plant;
    }

    /// <summary>
    /// Writes the value, inverts it, waits one second and writes again: passing true sends true,
    /// then false. The caller's tagValue object ends up holding the inverted value.
    /// </summary>
    public void Pulse(Guid plantId, SvTagValue<bool> tagValue)
    {
      var plant = Plants[plantId];
      Write(tagValue, plant);
      tagValue.Value = !tagValue.Value;
      Thread.Sleep(1000);
      Write(tagValue, plant);
    }

    public SvTagStringValue[] ReadStr(Guid plantId)
    {
      return Read(plantId).AsString();
    }

    public void WriteStr(Guid plantId, SvTagStringValue tagValue)
    {
      Write(plantId, tagValue.AsBase());
    }

    public void PulseStr(Guid plantId, SvTagStringValue tagValue)
    {
      // The result of AsBase is cast to SvTagValue<bool> only after the type name has been
      // checked.
      if (tagValue.ValueType != "Boolean")
      {
        throw new ArgumentException("Операция возможна только для переменных типа Boolean");
      }
      var boolTagValue = tagValue.AsBase() as SvTagValue<bool>;
      Pulse(plantId, boolTagValue);
    }

    public void ExecuteComplexCommand(Guid plantId, ComplexCommand complexCommand)
    {
      if (complexCommand == null) return;

      var commands = complexCommand.Commands;
      // Each command is dynamic, so the ExecuteCommand overload is chosen by its runtime type: a
      // WriteCommand goes to the write overload, and any other Command to the general one.
      foreach (dynamic command in commands)
      {
        ExecuteCommand(plantId, command);
        // In Sequentially mode a one-second pause follows each command, including the last one.
        if (complexCommand.ExecuteMode == ExecuteModeEnum.Sequentially) Thread.Sleep(1000);
      }
    }

    private void ExecuteCommand(Guid plantId, Command command)
    {
    }

    private void ExecuteCommand(Guid plantId, WriteCommand command)
    {
      if (command == null) return;

      // The command's tag goes through WriteStr, so it is converted from its string form and then
      // written like any other value.
      WriteStr(plantId, command.Tag);
    }

    #endregion
  }
}
