/*
 * Polls a field data server on a timer, pushes each plant's tags to a cache service, then fetches
 * the command and complex-command requests queued in the cache for this resident and executes them
 * on the field data server. Start builds both channel factories from named endpoint
 * configurations, so it must run before the timer ticks. The Fds and Cache properties then create
 * their channels lazily and reuse them on every later tick. Failures are logged per plant and per
 * command so the rest of the tick continues. A failure while fetching requests ends the tick
 * early.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using FieldCache.DataContract;
using FieldDataServiceContract;
using ReceivePart;
using Utils;

namespace FieldResident
{
    public class Resident
    {
        /// <summary>
        /// Subscribed in the constructor, but only started by Start, after the channel factories
        /// exist.
        /// </summary>
        private readonly ITimer _timer;
        /// <summary>
        /// Keys every package written to the cache and selects which command requests are fetched
        /// for this resident.
        /// </summary>
        public int FieldDataServerId;
        /// <summary>
        /// Fixed at construction. A null array makes each tick fail at the foreach, and only the
        /// message is logged.
        /// </summary>
        public Guid[] PlantIds;

        /// <summary>
        /// Null until Start runs.
        /// </summary>
        private ChannelFactory<FieldDataServiceContract.IFieldDataServer> _fdsChannelFactory;
        private ChannelFactory<ICacheReceiver> _cacheChannelFactory;
        /// <summary>
        /// Once created, this channel is reused for all later calls.
        /// </summary>
        private FieldDataServiceContract.IFieldDataServer _fds;
        private ICacheReceiver _cache;

        public FieldDataServiceContract.IFieldDataServer Fds
        {
            get
            {
                // Reading this before Start dereferences a null factory and throws.
                if (_fds == null)
                {
                    Trace.TraceInformation("Открываем канал FDS");
                    _fds = _fdsChannelFactory.CreateChannel();
                }
                return _fds;
            }
        }

        private ICacheReceiver Cache
        {
            get
            {
                if (_cache == null)
                {
                    Trace.TraceInformation("Открываем канал Cache");
                    _cache = _cacheChannelFactory.CreateChannel();
                }
                return _cache;
            }
        }

        public Resident(ITimer timer, FieldDataServerConfig config)
        {
            FieldDataServerId = config.Idx;
            PlantIds = config.PlantIds;
            _timer = timer;
            // The handler is attached here, but nothing runs until Start starts the timer.
            timer.Tick += TimerOnTick;
        }

        public void Start()
        {
            Trace.TraceInformation("Создаем канал для fds");
            _fdsChannelFactory = new ChannelFactory<FieldDataServiceContract.IFieldDataServer>("fds");
            Trace.TraceInformation("Создаем канал для cache");
            _cacheChannelFactory = new ChannelFactory<ICacheReceiver>("cache");
            Trace.TraceInformation("Запуск таймера");
            _timer.Start(null);
        }

        /// <summary>
        /// Runs three phases in order: read tags and write them to the cache, execute simple
        /// commands, execute complex commands.
        /// </summary>
        private void TimerOnTick(object state)
        {
            try
            {
                Trace.TraceInformation("Начинаем опрос ВУ");

                foreach (var plantId in PlantIds)
                {
                    Trace.TraceInformation("Запрос тегов по plantId = " + plantId);
                    // A per-plant try, so one unreachable or failing plant does not skip the
                    // remaining plants.
                    try
                    {
                        // The read result is sent to the cache in string form, keyed by this
                        // resident's id and the plant id.
                        var tags = Fds.Read(plantId).AsString();
                        var fieldDataPackageStr = new FieldDataPackageStr
                        {
                            PackageKey = new PackageKey {ServerId = FieldDataServerId, PlantId = plantId},
                            Tags = tags
                        };
                        Cache.WriteDataStr(fieldDataPackageStr);
                    }


                    catch (Exception e)
                    {
                        Trace.TraceError(DateTime.Now.ToString());
                        Trace.TraceError(e.Message);
                        Trace.TraceError(e.StackTrace);
                    }
                }

                Trace.TraceInformation("Запрос команд");
                // If this call throws, control jumps to the outer catch and both command phases
                // are skipped until the next tick.
                var commandRequests = Cache.GetCommandStrRequests(FieldDataServerId);
                Trace.TraceInformation("Получено команд: " + commandRequests.Length);
                foreach (var commandRequest in commandRequests)
                {
                    // Each command is isolated, so an unsupported or failing command is logged and
                    // the next one still runs.
                    try
                    {
                        ExecuteCommand(Fds, commandRequest);
                    }
                    catch (Exception e)
                    {
                        Trace.TraceError(DateTime.Now.ToString());
                        Trace.TraceError(e.Message);
                        Trace.TraceError(e.StackTrace);
                    }
                }

                Trace.TraceInformation("Запрос комплексных команд");
                var complexCommandRequests = Cache.GetComplexCommands(FieldDataServerId);
                Trace.TraceInformation("Получено комплексных команд:" + complexCommandRequests.Length);

                foreach (var complexCommandRequest in complexCommandRequests)
                {
                    Trace.TraceInformation(@"Выполнение комплексной команды в PlantId " + complexCommandRequest.PlantId);

                    try
                    {
                        // The plant id and complex command are forwarded unchanged.
                        Fds.ExecuteComplexCommand(complexCommandRequest.PlantId, complexCommandRequest.ComplexCommand);
                    }
                    catch (Exception e)
                    {
                        Trace.TraceError(DateTime.Now.ToString());
                        Trace.TraceError(e.Message);
                        Trace.TraceError(e.StackTrace);
                    }
                }
            }
            catch (Exception e)
            {
                // The outer handler logs only the message, without the time or stack trace.
                Trace.TraceError(e.Message);
            }
        }

        /// <summary>
        /// Maps the request's CommandType to a server call: Write goes to WriteStr and Pulse goes
        /// to PulseStr. TagValue must be non-null, because its DescriptionId is read for the trace
        /// before the call.
        /// </summary>
        private static void ExecuteCommand(FieldDataServiceContract.IFieldDataServer fds, CommandRequestStr commandRequest)
        {
            switch (commandRequest.CommandType)
            {
                // None and any unknown value throw; the caller's per-command catch logs them.
                case CommandRequest.CommandTypeEnum.None:
                    throw new NotSupportedException();
                case CommandRequest.CommandTypeEnum.Write:
                    Trace.TraceInformation("Запись в plant " + commandRequest.PlantId + " тэга " + commandRequest.TagValue.DescriptionId);
                    fds.WriteStr(commandRequest.PlantId, commandRequest.TagValue);
                    break;
                case CommandRequest.CommandTypeEnum.Pulse:
                    Trace.TraceInformation("Выдача импульса в PlantId " + commandRequest.PlantId + " тэга " + commandRequest.TagValue.DescriptionId);
                    fds.PulseStr(commandRequest.PlantId, commandRequest.TagValue);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
