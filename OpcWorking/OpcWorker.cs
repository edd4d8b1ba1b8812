/*
 * Manages OPC DA subscription projects and turns them into live server subscriptions whose values
 * are read once or cached. Projects are held in memory by Id. Each server connection is opened on
 * demand by GetServer and kept in _servers by name until its last subscription is cancelled. A
 * one-off Read creates a temporary OPC subscription, waits for an asynchronous read and then
 * cancels it. Start does the same initial read, then keeps the subscription open and folds
 * DataChanged notifications into a per-project CacheSet. TryReadFromCache reads that CacheSet, and
 * Stop tears it down. The cache dictionary is guarded by locking on the dictionary instance,
 * because notifications arrive from the OPC callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc;
using Opc.Da;
using FieldDataServer;
using Subscription = FieldDataServer.ManagementContract.SubscriptionProject;
using TagValue = FieldDataServer.ManagementContract.OpcTagValueBase;
using Tag = FieldDataServer.ManagementContract.OpcTagDescription;
using SubscriptionState = Opc.Da.SubscriptionState;
using Item = Opc.Da.Item;
using OpcServer = Opc.Da.Server;
using FieldDataServer.Common;
using FieldDataServer.ManagementContract;
using System.ServiceModel;
using Utils;
using TagSource = FieldDataServer.ManagementContract.TagSource;
using ManagementContract = FieldDataServer.ManagementContract;

namespace OpcWorking
{
    /// <summary>
    /// ОРС рабочий
    /// </summary>
    public class OpcWorker : IOpcWorker
    {
        /// <summary>
        /// Сервера
        /// </summary>
        private Dictionary<string, OpcServer> _servers= new Dictionary<string, OpcServer>();

        /// <summary>
        /// Кеш
        /// </summary>
        private Dictionary<Guid, CacheSet> _cache = new Dictionary<Guid, CacheSet>();

        /// <summary>
        /// Supplies server objects; those used for subscriptions are kept in _servers, while
        /// browsing uses a short-lived one.
        /// </summary>
        private readonly IOpcConnectionFactory _opcConnectionFactory;


        /// <summary>
        /// Subscription projects keyed by their Id, which is also used as the OPC ClientHandle and
        /// as the cache key, tying the three together.
        /// </summary>
        private Dictionary<Guid, Subscription> _opcSubscriptions;

        /// <summary>
        /// Cache controller
        /// </summary>
        public Dictionary<Guid, CacheSet> Cache
        {
            // The DataChanged handler and the cache methods lock on the instance held here, so the
            // lock only guards the dictionary currently assigned.
            get { return _cache; }
            set { _cache = value; }
        }

        /// <summary>
        /// ОРС рабочий
        /// </summary>
        /// <param name="subscriptions"></param>
        /// <param name="opcConnectionFactory"></param>
        public OpcWorker(IEnumerable<Subscription> subscriptions, IOpcConnectionFactory opcConnectionFactory)
            : this(subscriptions, opcConnectionFactory, new DefaultGuidProvider())
        {
        }

        /// <summary>
        /// Generates Ids for new projects, browsed tags, produced tag values and asynchronous read
        /// request handles.
        /// </summary>
        private IGuidProvider _guidProvider;

        /// <summary>
        /// ОРС рабочий
        /// </summary>
        /// <param name="subscriptions"></param>
        /// <param name="opcConnectionFactory"></param>
        /// <param name="guidProvider"></param>
        public OpcWorker(IEnumerable<Subscription> subscriptions, IOpcConnectionFactory opcConnectionFactory, IGuidProvider guidProvider)
        {
            // ToDictionary throws ArgumentException if two incoming projects share an Id.
            _opcSubscriptions = subscriptions.ToDictionary(subs => subs.Id);
            _opcConnectionFactory = opcConnectionFactory;
            _guidProvider = guidProvider;
        }

        /// <summary>
        /// Получение всех серверов
        /// </summary>
        /// <returns></returns>
        public string[] GetOpcServers()
        {
            var opcServers = _opcConnectionFactory.GetAvailableDaServers();
            // Only the names are returned; they are the keys later passed to GetDaServer.
            return opcServers.Select(server => server.Name).ToArray();
        }

        /// <summary>
        /// Просмотр иерархии
        /// </summary>
        /// <param name="serverName"></param>
        /// <returns></returns>
        public ManagementContract.OpcTagId[] BrowseHierarchy(string serverName)
        {
            List<ManagementContract.OpcTagId> result;
            // The browsing connection is disposed at the end of the block and is never added to
            // _servers, so it does not affect subscription connections.
            using (var connection = _opcConnectionFactory.GetDaServer(serverName))
            {
                connection.Connect();
                var filters = new BrowseFilters()
                {
                    ReturnPropertyValues = true,
                    ReturnAllProperties = true
                };
                // A null item identifier starts the browse at the server's root.
                result = Browse(connection, null, filters);
            }
            return result.ToArray();
        }

        public ManagementContract.SubscriptionProject GetSubscriptionProject(Guid subscriptionId)
        {
            // Unknown Ids are reported as an operation fault rather than a KeyNotFoundException.
            if (!_opcSubscriptions.ContainsKey(subscriptionId))
                throw ExcptnHlp.OperationFaultException("Bind", "Не удалось найти Subscription " + subscriptionId);

            return _opcSubscriptions[subscriptionId];
        }

        /// <summary>
        /// Рекурсивный обход дерева
        /// </summary>
        /// <param name="server"></param>
        /// <param name="itemId">Корневая папка</param>
        /// <param name="filters"></param>
        /// <returns></returns>
        private List<ManagementContract.OpcTagId> Browse(OpcServer server, ItemIdentifier itemId, BrowseFilters filters)
        {
            BrowsePosition position;
            // Each call returns the children of one branch; the browse position is not used
            // afterwards.
            BrowseElement[] elements = server.Browse(itemId, filters, out position);
            var returnList = new List<ManagementContract.OpcTagId>();

            foreach (var element in elements)
            {
                var rootTag = new ManagementContract.OpcTagId
                {
                    Id = _guidProvider.Next(),
                    Name = element.ItemName,
                    Path = element.ItemPath
                };

                if (element.HasChildren)
                {
                    // Branches recurse with their own path and name as the new root, building a
                    // tree of OpcTagId whose leaves carry no SubTags.
                    rootTag.SubTags = Browse(server, new ItemIdentifier(element.ItemPath, element.ItemName), filters).ToArray();
                }
                else
                {
                    // Leaves look for the property whose ID code is 1, which OPC DA uses for the
                    // item's canonical data type.
                    var type = element.Properties.FirstOrDefault(prop => prop.ID.Code == 1);

                    if (type != null)
                    {
                        if (type.ID.Name.Name == "dataType")
                        {
                            // If the property value is not a System.Type, typeValue is null and
                            // reading its Name throws.
                            var typeValue = type.Value as System.Type;
                            rootTag.ValueType = typeValue.Name;
                        }
                    }
                }
                returnList.Add(rootTag);
            }
            return returnList;
        }

        /// <summary>
        /// Получение проекта подписки
        /// </summary>
        /// <param name="serverName">Опсиональный парметр названия сервера</param>
        /// <returns></returns>
        public ManagementContract.SubscriptionProject[] GetOpcSubscriptions(string serverName)
        {
            var subscriptions = _opcSubscriptions.Values;
            // A null or empty server name means no filter, so GetTagSources passes null to list
            // every project.
            if (string.IsNullOrEmpty(serverName)) return subscriptions.ToArray();
            return subscriptions.Where(subscription => subscription.ServerName == serverName).ToArray();
        }

        /// <summary>
        /// Создание подписки проекта
        /// </summary>
        /// <param name="serverName"></param>
        /// <param name="subscriptionName"></param>
        /// <returns></returns>
        public ManagementContract.SubscriptionProject CreateOpcSubscription(string serverName, string subscriptionName)
        {
            // Names must be unique across all projects, whatever their server, before a new Id is
            // issued.
            CheckSubscriptionExistence(subscriptionName);

            var actualSubscription = new Subscription
            {
                Name = subscriptionName,
                ServerName = serverName,
                Id = _guidProvider.Next()
            };
            // The new project starts with no tag descriptions and is stored by its freshly
            // generated Id.
            _opcSubscriptions[actualSubscription.Id] = actualSubscription;
            return actualSubscription;
        }

        private void CheckSubscriptionExistence(string subscriptionName)
        {
            // Exact, case-sensitive comparison; a project named "A" does not block "a".
            if (_opcSubscriptions.Values.Any(subscription => subscription.Name == subscriptionName))
            {
                throw ExcptnHlp.OperationFaultException("CreateOpcSubscription",
                                                        String.Format("Проект подписки с именем {0} уже существует",
                                                                      subscriptionName));
            }
        }


        /// <summary>
        /// Обновление данных о подписке
        /// </summary>
        /// <param name="subscription"></param>
        /// <returns></returns>
        public ManagementContract.SubscriptionProject UpdateSubscription(ManagementContract.SubscriptionProject subscription)
        {
            if (!_opcSubscriptions.ContainsKey(subscription.Id))
            {
                throw ExcptnHlp.OperationFaultException("UpdateSubscription",
                    String.Format("Не обнаружено подписки с Id : {0}", subscription.Id));
            }
            var actualSubscription = _opcSubscriptions[subscription.Id];
            // A started project has a live OPC subscription built from its tags, so changing them
            // now would desynchronise it; it must be stopped first.
            if (actualSubscription.State == ManagementContract.SubscriptionStateEnum.RunTime)
            {
                throw ExcptnHlp.OperationFaultException("UpdateSubscription",
                    String.Format("Подписка {0} не может быть обновлена т.к. находится в состоянии {1}", 
                    subscription.Name,
                    actualSubscription.State));
            }

            // Only the tag list is taken from the caller; name, server and state of the stored
            // project are kept.
            actualSubscription.TagDescriptions = subscription.TagDescriptions;
            return actualSubscription;
        }
        
        public TagValue[] Read(ManagementContract.SubscriptionProject subscriptionProject)
        {
            return ReadFromServer(subscriptionProject);
        }

        public ManagementContract.TagValueBase[] Read(TagSource tagPackage)
        {
            var subscription = tagPackage as ManagementContract.SubscriptionProject;
            // Only subscription projects can be read; any other TagSource kind throws.
            if (subscription == null) throw new InvalidCastException();
            return Read(subscription).Cast<ManagementContract.TagValueBase>().ToArray();
        }

        private OpcServer GetServerBySubscription(Subscription subscription)
        {
            // First throws InvalidOperationException when no connected server holds an OPC
            // subscription whose ClientHandle equals the project Id, so this succeeds only while
            // such a subscription is open, for example after Start.
            return _servers.First(srv =>
                                      {
                                          var actualServer = srv.Value;
                                          var subscrs = actualServer.Subscriptions.Cast<Opc.Da.Subscription>().ToArray();
                                          return subscrs.Any(subscr => subscr.ClientHandle.Equals(subscription.Id));
                                      }
                                      ).Value;
        }

        private TagValue[] ReadFromServer(Subscription subscriptionProject)
        {
            Subscription subscription = null;
            try
            {
                // The stored project, not the caller's copy, is used, so its current tag list
                // drives the read.
                subscription = _opcSubscriptions[subscriptionProject.Id];
            }
            catch (KeyNotFoundException)
            {
                throw ExcptnHlp.OperationFaultException("ReadFromServer",
                                                        "Попытка запросить данные из несуществующей подписки: " + subscriptionProject.Name);                                                     
            }
            Opc.Da.ISubscription opcSubscription;
            try
            {
                // Only ApplicationException, such as ServerNotConnectedException from GetServer,
                // is converted to a fault here; other exceptions pass through unchanged.
                opcSubscription = GetSubscription(subscription);
            }
            catch (ApplicationException ex)
            {
                throw ExcptnHlp.OperationFaultException("ReadFromServer",
                                                        ex.Message);
            }
            ItemValueResult[] results;
            try
            {
                results = ReadValuesBySubscription(opcSubscription, "ReadFromServer", subscription);
            }
            finally
            {
                //Отключяемся от сервера
                OpcServer actualServer = _servers[subscription.ServerName];
                // The temporary subscription is always cancelled, even when the read times out,
                // and the connection is closed if no other subscription, such as a started one,
                // still needs it.
                actualServer.CancelSubscription(opcSubscription);
                if (actualServer.Subscriptions.Count == 0) Disconnect(actualServer);
            }
            // Values are converted only after the OPC subscription is released; the nulls were
            // already dropped, so ToTagValue never sees a null value here.
            return results.Select(ToTagValue).ToArray();
        }   

        /// <summary>
        /// Получение подписки
        /// </summary>
        /// <param name="subscriptionProject"></param>
        /// <returns></returns>
        public ISubscription GetSubscription(ManagementContract.SubscriptionProject subscriptionProject)
        {
            // Declared outside the try so the catch can tell whether a connection was reached and
            // may need closing.
            OpcServer server = null;
            try
            {
                // Reuses an open connection for the same server name, so several projects share
                // one connection.
                server = GetServer(subscriptionProject.ServerName);
                // The project Id becomes the ClientHandle; DataChanged later receives it as the
                // subscription handle, and CancelSubscription and GetServerBySubscription match on
                // it.
                var subscriptionState = new SubscriptionState
                {
                    Name = subscriptionProject.Name,
                    ClientHandle = subscriptionProject.Id,
                    Deadband = 1,
                    KeepAlive = 60000,
                    UpdateRate = 1000
                };

                ISubscription opcSubscription;
                try
                {
                    opcSubscription = server.CreateSubscription(subscriptionState);
                }
                catch (Exception ex)
                {
                    throw new CannotCreateSubscriptionException(ex, subscriptionProject.Name, subscriptionProject.ServerName);
                }
                // Items are built with a MaxAge so the first read is not answered from stale
                // server cache.
                Item[] items = GetItems(subscriptionProject.TagDescriptions, cached: false);

                try
                {
                    opcSubscription.AddItems(items);
                }
                catch (Exception ex)
                {
                    // The half-built OPC subscription is removed before rethrowing, so the
                    // Subscriptions count check below can reach zero and close the connection.
                    server.CancelSubscription(opcSubscription);
                    throw new AddItemsErrorException(ex, subscriptionProject.Name, subscriptionProject.ServerName);
                }
                
                // Item name and client handle must be in the results because ToTagValue copies
                // ItemName and reads ClientHandle as the tag's DescriptionId.
                opcSubscription.SetResultFilters((int)(ResultFilter.ItemName | ResultFilter.ItemPath |
                                                 ResultFilter.ClientHandle | ResultFilter.ItemTime));
                return opcSubscription;
            }
            catch (Exception)
            {
                //Соединение нужно другим подпискам сервера
                if (server != null && server.Subscriptions.Count == 0) Disconnect(server);
                // Rethrows the original exception after closing a connection left idle by the
                // failure; a connection still used by other subscriptions stays open.
                throw;
            }
        }
        
        private TagValue ToTagValue(ItemValue valueResult)
        {
            TagValue result;
            // The tag type is chosen from the runtime type of the value; a null Value throws here,
            // which is why callers filter or remove nulls first.
            switch (valueResult.Value.GetType().Name)
            {
                case "Int32":
                    result = new FieldDataServer.ManagementContract.OpcTag<int>();
                    break;
                case "Int16":
                    result = new FieldDataServer.ManagementContract.OpcTag<short>();
                    break;
                case "Boolean":
                    result = new FieldDataServer.ManagementContract.OpcTag<bool>();
                    break;
                case "Double":
                    result = new FieldDataServer.ManagementContract.OpcTag<double>();
                    break;
                case "Single":
                    result = new FieldDataServer.ManagementContract.OpcTag<float>();
                    break;
                // Any other type, such as string or an array, aborts the whole conversion with an
                // exception.
                default:
                    throw new Exception("Неизвествный тип паременной: " +valueResult.Value.GetType());
            }
            result.Id = _guidProvider.Next();
            // A non-Guid client handle yields Guid.Empty, so several such tags would collide on
            // the same DescriptionId.
            result.DescriptionId = valueResult.ClientHandle is Guid ? (Guid)valueResult.ClientHandle : new Guid();
            result.Name = valueResult.ItemName;
            result.AccessRights = "Read";
            result.ValueBase = valueResult.Value;
            // Only exactly Good quality maps to Good; uncertain and every other quality become
            // Bad.
            result.Quality = valueResult.Quality == Quality.Good
                                 ? ManagementContract.QualityEnum.Good
                                 : ManagementContract.QualityEnum.Bad;
            result.QualitySpecified = valueResult.QualitySpecified;
            return result;
        }

        /// <summary>
        /// Считывание тега по подписке
        /// </summary>
        /// <param name="subscription"></param>
        /// <param name="operationName">Имя операции из которой вызвыали метод</param>
        /// <param name="actualSubscriptionProject">Связанный проет подписки</param>
        /// <returns></returns>
        private ItemValueResult[] ReadValuesBySubscription(ISubscription subscription, string operationName, Subscription actualSubscriptionProject)
        {
            // The concrete class is needed for its Items collection and its asynchronous Read.
            var opcSubscription = (Opc.Da.Subscription)subscription;
            //Получаем список всех элементов подписки
            var items = opcSubscription.Items.ToArray();
            IRequest request;

            try
            {
                ItemValueResult[] readedValues = new ItemValueResult[0];
                // A fresh handle per call lets the callback ignore completions of other reads on
                // the same subscription.
                var handle = _guidProvider.Next();
                var waitHandle = new System.Threading.ManualResetEvent(false);
                // The callback runs on a thread of the OPC library; it hands the values back
                // through the captured variable and releases the waiting thread.
                opcSubscription.Read(items, handle,
                            (requestHandle, values) =>
                                {
                                    // The callback must compare against this call's handle,
                                    // otherwise a late completion of an earlier read could be
                                    // taken for this one.
                                    if (handle.Equals(requestHandle))
                                    {
                                        readedValues = values;
                                        waitHandle.Set();
                                    }
                                }, out request);
                int DEFAULT_TIMEOUT = 1500;
                // If no matching completion arrives within 1500 ms the read fails; a callback
                // arriving later still sets the event, but nothing reads it.
                if (!waitHandle.WaitOne(DEFAULT_TIMEOUT)) throw new TimeoutException();
                //Теги без значения (плохое качество) не передаем
                return readedValues.Where(value => value.Value != null).ToArray();
            }
            catch (Exception)
            {
                // Every failure, including the timeout, is replaced by one operation fault naming
                // the project and server; the original exception is not attached.
                throw ExcptnHlp.OperationFaultException(operationName,
                                                        String.Format("Ошибка при чтении тегов по подписке {0} из сервера {1}",
                                                                      actualSubscriptionProject.Name,
                                                                      actualSubscriptionProject.ServerName));
            }
        }

        public bool Start(TagSource tagPackage)
        {
            var subscription = tagPackage as Subscription;
            // Non-subscription sources are refused with false instead of an exception.
            if (subscription == null) return false;
            StartSubscription("Start", subscription);
            return true;
        }

        /// <summary>
        /// Старт подписки проекта
        /// </summary>
        /// <param name="subscriptionProject"></param>
        public void StartSubscription(string operationName, Subscription subscriptionProject)
        {
            // The cache entry is created first; an existing entry for the same Id is replaced by
            // an empty one.
            CacheSet cacheSet = CreateCache(subscriptionProject.Id);
            var opcSubscription = GetSubscription(subscriptionProject);
            ItemValueResult[] results;
            try
            {
                results = ReadValuesBySubscription(opcSubscription, operationName, subscriptionProject);
            }
            catch (FaultException)
            {
                // If the initial read fails, CancelSubscription removes the OPC subscription, the
                // cache entry and the run state before the fault is rethrown.
                CancelSubscription(subscriptionProject);
                throw;
            }
            // The cache is seeded from the initial read keyed by DescriptionId; ToDictionary
            // throws if two values share one, for example two Guid.Empty handles.
            cacheSet.TagValues = results.Select(ToTagValue).Cast<ManagementContract.TagValueBase>().ToDictionary(tag => tag.DescriptionId);
            // The handler is attached only after the cache is filled, so notifications always find
            // TagValues set.
            opcSubscription.DataChanged += SubscriptionOnDataChanged;

            // RunTime marks the project as live, which blocks UpdateSubscription until it is
            // stopped.
            subscriptionProject.State = ManagementContract.SubscriptionStateEnum.RunTime;
        }

        /// <summary>
        /// Изменение данных в подписке
        /// </summary>
        /// <param name="subscriptionHandle"></param>
        /// <param name="requestHandle"></param>
        /// <param name="values"></param>
        private void SubscriptionOnDataChanged(object subscriptionHandle, object requestHandle, ItemValueResult[] values)
        {
            // The subscription handle is the project Id set as ClientHandle in GetSubscription;
            // anything else is ignored.
            if (!(subscriptionHandle is Guid)) return;

            Guid subscriptionId = (Guid)subscriptionHandle;
            CacheSet cacheSet;
            // The same lock as TryReadFromCache, so a reader never copies a half-updated
            // dictionary.
            lock (_cache)
            {
                //Подписка уже остановлена
                if (!Cache.TryGetValue(subscriptionId, out cacheSet)) return;
                foreach (var itemValueResult in values)
                {
                    if (itemValueResult.Value == null)
                    {
                        // A value turning null drops the tag from the cache, matching the rule
                        // that tags without values are not passed on.
                        cacheSet.TagValues.Remove(itemValueResult.ClientHandle is Guid ? (Guid)itemValueResult.ClientHandle : new Guid());
                        continue;
                    }
                    var tag = ToTagValue(itemValueResult);
                    // Existing entries are overwritten by DescriptionId; new tags are added.
                    cacheSet.TagValues[tag.DescriptionId] = tag;
                }
            }
        }

        /// <summary>
        /// Остановка подписки
        /// </summary>
        /// <param name="subscriptionProject"></param>
        public void CancelSubscription(Subscription subscriptionProject)
        {
            // GetServer connects if no connection exists yet, so stopping a never-started project
            // opens and then closes a connection.
            OpcServer server = GetServer(subscriptionProject.ServerName);
            if (!_servers.ContainsKey(subscriptionProject.ServerName)) throw ExcptnHlp.OperationFaultException("Stop", "Не обнаружена подписка " + subscriptionProject.ServerName);
            ISubscription actualSubscription = null;
            foreach (ISubscription subscription in server.Subscriptions)
            {
                SubscriptionState state = subscription.GetState();
                // Guid.CompareTo returns zero only when the ClientHandle is the same Guid.
                if (subscriptionProject.Id.CompareTo(state.ClientHandle) == 0)
                {
                    actualSubscription = subscription;
                    break;
                }
            }
            // ReSharper disable ConditionIsAlwaysTrueOrFalse
            if (actualSubscription != null) server.CancelSubscription(actualSubscription);
            // ReSharper restore ConditionIsAlwaysTrueOrFalse
            if (server.Subscriptions.Count == 0) Disconnect(server);
            // The cache entry is removed after the OPC subscription is gone, so any further
            // notification for it returns early.
            DeleteSubscriptionFromCache(subscriptionProject.Id);
            // Returning to DesignTime allows UpdateSubscription again.
            subscriptionProject.State = ManagementContract.SubscriptionStateEnum.DesignTime;
        }

        public void Stop(ManagementContract.TagSource tagPackage)
        {
            var subscription = tagPackage as Subscription;
            if (subscription == null) return;
            CancelSubscription(subscription);
        }

        private OpcServer GetServer(string name)
        {
            // Connections are reused by key; a connection is only opened when no entry exists for
            // the name.
            if (_servers.ContainsKey(name)) return _servers[name];
            try
            {
                var server = _opcConnectionFactory.GetDaServer(name);
                server.Connect();
                // Stored under the name the server reports, which Disconnect also uses to remove
                // it.
                _servers[server.Name] = server;
                return server;
            }
            catch (Exception ex)
            {
                // Any failure while getting or connecting the server becomes a
                // ServerNotConnectedException carrying the name and original cause.
                throw new ServerNotConnectedException(ex, name);
            }
        }

        private Item[] GetItems(IEnumerable<Tag> tags, bool cached = true)
        {
            return tags.Select(tag =>
                                   {
                                       // The tag Id becomes the item ClientHandle and comes back
                                       // as DescriptionId on each value.
                                       var item = new Item(new ItemIdentifier(tag.Path, tag.Name))
                                       {
                                           ClientHandle = tag.Id
                                       };
                                       if (!cached)
                                       {
                                           item.MaxAgeSpecified = true;
                                           // With cached set to false, MaxAge 2 bounds how old a
                                           // server-cached value may be when it answers a read.
                                           item.MaxAge = 2;
                                       }
                                       return item;
                                   }
                ).ToArray();
        }

        private void Disconnect(Opc.Server server)
        {
            // Calls on an unconnected or null server do nothing, so repeated disconnects are
            // harmless.
            if (server != null && server.IsConnected)
            {
                server.Disconnect();
                _servers.Remove(server.Name);
            }
        }

        public void Dispose()
        {
            // A snapshot is iterated because Disconnect removes entries from _servers.
            foreach (OpcServer server in _servers.Values.ToArray())
            {
                Disconnect(server);
            }
        }

        public void Write(ManagementContract.TagValueBase tagValue, ManagementContract.TagSource tagSource)
        {
            var subscriptionProject = tagSource as Subscription;
            if (subscriptionProject == null) throw new InvalidCastException();

            // Writing goes through the server holding this project's open OPC subscription, so the
            // project generally has to be started.
            var server = GetServerBySubscription(subscriptionProject);
            // The item is addressed by tag name alone, with no item path.
            var itemValue = new ItemValue(new ItemIdentifier(tagValue.Name))
                                {
                                    ClientHandle = tagValue.Name,
                                    Timestamp = DateTime.Now,
                                    Value = tagValue.ValueBase,
                                    ServerHandle = tagValue.Name
                                };
            var itemValues = new[]{itemValue};
            var results = server.Write(itemValues);
            // Only the first result is checked, since exactly one item is written.
            if (results[0].ResultID.Failed())
                throw ExcptnHlp.OperationFaultException("Write",
                                                        String.Format("Сервер {0} отклонил запись тега {1}: {2}", server.Name, tagValue.Name, results[0].ResultID));
        }

        public bool TryReadFromCache(ManagementContract.TagSource subscriptionProject, out Dictionary<Guid, ManagementContract.TagValueBase> readedValues)
        {
            readedValues = null;
            //Ищем подписку в кеше
            CacheSet subscriptionValues;
            lock (_cache)
            {
                if (!Cache.TryGetValue(subscriptionProject.Id, out subscriptionValues)) return false;
                // A copy is returned so callers can enumerate it while notifications keep changing
                // the cached dictionary.
                readedValues = new Dictionary<Guid, ManagementContract.TagValueBase>(subscriptionValues.TagValues);
            }
            return true;
        }

        public CacheSet CreateCache(Guid subscriptionId)
        {
            var cacheSet = new CacheSet
            {
                SubscriptionId = subscriptionId
            };
            // Locked because the DataChanged handler may be reading the dictionary at the same
            // time.
            lock (_cache) Cache[subscriptionId] = cacheSet;
            return cacheSet;
        }

        private void DeleteSubscriptionFromCache(Guid subscriptionId)
        {
            CacheSet cacheSet;
            lock (_cache)
            {
                // Removing an Id that was never cached simply does nothing.
                if (!Cache.TryGetValue(subscriptionId, out cacheSet)) return;
                Cache.Remove(subscriptionId);
            }
        }

        public ManagementContract.TagSourceExpandedInfo[] GetTagSources()
        {
            // Every project is listed, with its server name as the parent.
            return GetOpcSubscriptions(null).
                Select(subscr => new ManagementContract.TagSourceExpandedInfo()
                    {
                        ParentName = subscr.ServerName,
                        TagSource = subscr
                    }
                ).ToArray();
        }

        public ManagementContract.TagSource GetTagSource(Guid id)
        {
            // Unknown Ids raise the same fault as GetSubscriptionProject.
            return GetSubscriptionProject(id);
        }
    }

    /// <summary>
    /// Raised by GetServer when connecting fails; ReadFromServer turns it into an operation fault
    /// through its ApplicationException handler.
    /// </summary>
    public class ServerNotConnectedException : ApplicationException
    {
        public ServerNotConnectedException(Exception innerException, string serverName) : base("Не удалось установить связь с сервером: " + serverName, innerException)
        {
            ServerName = serverName;
        }

        public string ServerName { get; private set; }
    }
}
