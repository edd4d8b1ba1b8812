/*
 * Builds OPC subscriptions from browsed tags and checks that they deliver data. PrepareStep reuses
 * the inherited server search and tag browse to fill Servers and TagsByServer. Work then groups
 * each server's requests by number into blocks of five and creates one subscription per block from
 * the sub-tags of its requests. It then reloads the subscriptions from the service, reads their
 * values, and records a message for each one that lacks data or Good quality. The stored values
 * and the current selection feed the bound properties and the value dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FieldDataServer.ManagementContract;
using FieldDataServiceContract;
using ManagementPanel.Wizard;
using ManagementPanel.Dialogs;

namespace ManagementPanel.WizardOpc.Steps
{
    /// <summary>
    /// Inherits the server list, tag browsing and TagsByServer from StepSearchTagGroups, so one
    /// instance carries all the data the grouping needs.
    /// </summary>
    public class StepCreateOpcSubscriptions : StepSearchTagGroups
    {
        #region Ctors

        public StepCreateOpcSubscriptions(IFieldDataServerManagement serverManagement)
            : base(serverManagement)
        {            
            Subscriptions = new ObservableCollection<SubscriptionProject>();
            SubscriptionToTagValues = new Dictionary<string, OpcTagValueBase[]>();
            ResultMessageBySubscription = new Dictionary<string, string>();
        }

        #endregion

        #region Propeties

        /// <summary>
        /// Filled by GroupRequests with the request groups of each server and read by
        /// CreateSubscriptions. A server missing here makes the indexer in CreateSubscriptions
        /// throw.
        /// </summary>
        private Dictionary<string, RequestGroup[]> _serverToRequestGroup = new Dictionary<string, RequestGroup[]>();

        /// <summary>
        /// Tag values read for each subscription, keyed by subscription name. Filled by
        /// CheckSubscriptions and read by the selection properties and the value dialog.
        /// </summary>
        public Dictionary<string, OpcTagValueBase[]> SubscriptionToTagValues { get; set; }

        /// <summary>
        /// Problem text per subscription name, written by CheckSubscriptionTagValues. Work joins
        /// all the values into its final message.
        /// </summary>
        public Dictionary<string, string> ResultMessageBySubscription { get; set; }

        public ObservableCollection<SubscriptionProject> Subscriptions { get; set; }

        private SubscriptionProject _selectedSubscription;

        /// <summary>
        /// Also raises SubscriptionTags, so a bound tag list follows the selection.
        /// </summary>
        public SubscriptionProject SelectedSubscription 
        { 
            get
            {
                return _selectedSubscription;
            }
            set
            {
                _selectedSubscription = value;
                OnPropertyChanged("SelectedSubscription");
                OnPropertyChanged("SubscriptionTags");
            }
        }

        public OpcTagDescription[] SubscriptionTags
        {
            get
            {
                // With nothing selected an empty array is returned, so a bound list just shows no
                // rows.
                if(SelectedSubscription == null) return new OpcTagDescription[0];

                return SelectedSubscription.TagDescriptions;
            }
        }

        public OpcTagValueBase[] SubscriptionTagValues 
        {
            get
            {
                OpcTagValueBase[] tagValues; 
                // When a subscription is selected but has no stored values, TryGetValue leaves
                // tagValues null, so the getter returns null in that case. It returns an empty
                // array only when nothing is selected.
                if(SelectedSubscription != null) 
                    SubscriptionToTagValues.TryGetValue(SelectedSubscription.Name, out tagValues);
                else 
                    tagValues = new OpcTagValueBase[0];

                return tagValues;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fills Servers and then TagsByServer for this instance. BrowseTags walks Servers, so this
        /// order is required. Any failure is reported through Prepared with HasError set.
        /// </summary>
        public override void PrepareStep()
        {
            try
            {
                RefreshOpcServers();               
                BrowseTags();
            }
            catch (Exception e)
            {
                OnPrepared(new PreparedEventArgs
                    { 
                        HasError = true,
                        Message = e.Message
                    });

                return;
            }

            OnPrepared(new PreparedEventArgs
                {
                    Message = string.Empty
                });
        }

        /// <summary>
        /// The four stages run in a fixed order because each one reads what the previous one
        /// stored: groups, then created subscriptions, then the service's subscription list, then
        /// the read values.
        /// </summary>
        public override void Work()
        {
            string resultMessages;

            try
            {
                // After a successful run, later calls return without raising Finished.
                if(IsFinished) return;

                GroupRequests();
                CreateSubscriptions();
                RefreshSubscriptions();
                CheckSubscriptions();

                // Concatenates every stored problem text. For example, two subscriptions without
                // data give two lines, each ending in a newline.
                resultMessages = ResultMessageBySubscription.Aggregate(string.Empty, (current, resultMessage) => current + resultMessage.Value);
            }
            catch (Exception e)
            {
                OnFinished(new FinishedEventArgs
                { 
                    HasError = true,
                    Message = e.Message
                });
                return;
            }

            // Set only after every stage passes, so a failed run does not block a later call.
            IsFinished = true;

            // Missing-data and quality texts are reported with HasError false; only exceptions
            // mark the step as failed. Without such texts, the base SuccessMessage is shown.
            OnFinished(new FinishedEventArgs
            {
                HasError = false,
                Message = string.IsNullOrEmpty(resultMessages) ? SuccessMessage : resultMessages
            });
        }

        /// <summary>
        /// Группировка запросов по подпискам
        /// 0-4 Request + Response(0-4)+ Requestbuff -> подписка 0 
        /// 5-9 Request + Response(5-9)+ Requestbuff -> подписка 1
        /// </summary>
        private void GroupRequests()
        {
            // Tracks the server being processed, so the wrapped error can name it.
            var serverName = string.Empty;

            try
            {
                foreach (var server in Servers)
                {
                    serverName = server;

                    //Словарь групп запросов для последующей подписки
                    var serverRequests = new Dictionary<int, RequestGroup>();     

                    //Сгруппировать запросы по их номеру
                    var requests = TagsByServer[server];
                    // Every tag name of the server must be "Request" followed by an integer. Any
                    // other name makes int.Parse throw, and the catch reports that under the
                    // server name.
                    foreach (var request in requests)
                    {
                        var requestNumberStr = request.Name.Replace("Request", "");
                        var requestNumber = int.Parse(requestNumberStr);
                        // Integer division puts five consecutive numbers in one group. For
                        // example, Request7 gives 7, and 7 / 5 is 1, so it joins Request5 to
                        // Request9 in group 1.
                        var groupNumber = requestNumber/5;

                        RequestGroup requestGroup;
                        if(serverRequests.TryGetValue(groupNumber, out requestGroup))
                        {
                            requestGroup.RequestItems.Add(new RequestItem{ Request = request });
                        }
                        else
                        {
                            requestGroup = new RequestGroup{ GroupNumber = groupNumber }; 
                            requestGroup.RequestItems.Add(new RequestItem{ Request = request });                           
                            serverRequests.Add(groupNumber, requestGroup);
                        }
                    }

                    // Replaces any groups stored for this server by an earlier call.
                    _serverToRequestGroup[server] = serverRequests.Values.ToArray();
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("{0}: ошибка при группировке тегов на подписки. {1}\n", serverName, e.Message));
            }
        }

        /// <summary>
        /// Creates one subscription per stored request group, named by a fixed prefix plus the
        /// group number, so GroupRequests must run first. The first failure stops the loop, and
        /// subscriptions already created remain on the server.
        /// </summary>
        void CreateSubscriptions()
        {
            var serverName = string.Empty;
            var subscriptionName = string.Empty;

            try
            {
                //Создать подписку и добавить в нее теги
                foreach (var server in Servers)
                {
                    serverName = server;

                    var requestGroups = _serverToRequestGroup[server];
                    foreach (var requestGroup in requestGroups)
                    {
                        subscriptionName = "Подписка " + requestGroup.GroupNumber;
                        CreateSubscriptionWithTags(serverName, subscriptionName, requestGroup.GetOpcTagDescriptions());
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Ошибка при создании подписки {0} на сервере {1} и добавлении тегов. {2}\n", subscriptionName, serverName, e.Message));
            }
        }

        /// <summary>
        /// Reads each server's subscriptions back from the service and appends them to the bound
        /// Subscriptions collection, which is not cleared first.
        /// </summary>
        private void RefreshSubscriptions()
        {
            var serverName = string.Empty;

            try
            {
                foreach (var server in Servers)
                {
                    serverName = server;

                    var subscriptions = GetSubscriptions(serverName);
                    foreach (var subscription in subscriptions)
                    {
                        Subscriptions.Add(subscription);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Ошибка при запросе списка подписок с сервера {0}. {1}\n",
                    serverName, e.Message));
            }
        }

        /// <summary>
        /// Проверка качества подписок 
        /// </summary>
        private void CheckSubscriptions()
        {
            // Reads and stores the values of each subscription before judging them, because
            // CheckSubscriptionTagValues looks the values up in the dictionary.
            var subscriptionName = string.Empty;

            try
            {
                //Проверка данных подписок
                foreach (var subscription in Subscriptions)
                {
                    subscriptionName = subscription.Name;

                    var tagValues = GetTagValuesForSubscription(subscription);
                    // Add throws if the name is already stored, and the catch reports that under
                    // this subscription's name.
                    SubscriptionToTagValues.Add(subscription.Name, tagValues);
                    CheckSubscriptionTagValues(subscription);
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Ошибка при запросе данных по подписке {0}. {1}\n", 
                    subscriptionName, e.Message));
            }       
        }
       
        /// <summary>
        /// Creates an empty subscription on the server, sets its tag descriptions on the returned
        /// object, and sends it back with UpdateSubscription. The tags therefore reach the service
        /// only through the second call.
        /// </summary>
        private void CreateSubscriptionWithTags(string serverName, string subscriptionName, OpcTagDescription[] tagDescriptions)
        {
            try
            {
                var subscription = ServerManagement.CreateOpcSubscription(serverName, subscriptionName);
                subscription.TagDescriptions = tagDescriptions;
                ServerManagement.UpdateSubscription(subscription);        
            }
            catch (System.ServiceModel.FaultException<OperationFault> fe)
            {
                // A service fault is reduced to its detail text, and any other exception to its
                // message. Either way, the caller sees a plain Exception.
                throw new Exception(fe.Detail.Message);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }       
        }

        private IEnumerable<SubscriptionProject> GetSubscriptions(string serverName)
        {
            try
            {
                // Uses the same fault handling as CreateSubscriptionWithTags.
                return ServerManagement.GetOpcSubscriptions(serverName);
            }
            catch (System.ServiceModel.FaultException<OperationFault> fe)
            {
                throw new Exception(fe.Detail.Message);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }  
        }

        /// <summary>
        /// Вычитка значений из подписки
        /// </summary>        
        private OpcTagValueBase[] GetTagValuesForSubscription(SubscriptionProject subscription)
        {
            try
            {
                // Reads the current values through the service, with errors reduced to their
                // message as in the other service wrappers.
                return ServerManagement.Read(subscription);
            }
            catch (System.ServiceModel.FaultException<OperationFault> fe)
            {
                throw new Exception(fe.Detail.Message);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message); 
            }    
        }

        /// <summary>
        /// Opens a modal dialog listing the stored values of the selected subscription. With no
        /// selection, or no values read yet, it returns without showing anything.
        /// </summary>
        public void ShowSubscriptionTagValues()
        {
            if(SelectedSubscription == null) return;

            OpcTagValueBase[] tagValues;            
            if (!SubscriptionToTagValues.TryGetValue(SelectedSubscription.Name, out tagValues)) return;

            var opcTagValueDialog = new OpcTagValueDialog();
            foreach (var tagValue in tagValues)
            {
                opcTagValueDialog.OpcTagValues.Add(tagValue);
            }
            opcTagValueDialog.ShowDialog();
        }

        #endregion

        #region Inner Methods

        /// <summary>
        /// Records at most one problem text per subscription. An empty array gets only the
        /// missing-data text, and the second Add with the same name is never reached.
        /// </summary>
        private void CheckSubscriptionTagValues(SubscriptionProject subscription)
        {
            OpcTagValueBase[] tagValues;
            SubscriptionToTagValues.TryGetValue(subscription.Name, out tagValues);
            if ((tagValues != null) && (!tagValues.Any()))
                ResultMessageBySubscription.Add(subscription.Name, string.Format("{0} : Отсутствуют данные по подписке.\n", subscription.Name));

            // All returns true for an empty array, so that case skips this text. A null result, or
            // any value without a quality flag or not Good, gets the quality text.
            var successTagValues = tagValues != null && tagValues.All(opcTagValue => opcTagValue.QualitySpecified && opcTagValue.IsGood);

            if(!successTagValues)          
                ResultMessageBySubscription.Add(subscription.Name, string.Format("{0} : Не все теги подписки имеют признак качества Good.\n", subscription.Name));
        }

        #endregion
    }

    /// <summary>
    /// <para> Запрос с номером контроллера и номером команды, подлежащий записи в контроллер </para>
    /// </summary>
    public class RequestItem
    { 
        /// <summary>
        /// The request tag whose SubTags become the subscription's tags.
        /// </summary>
        public OpcTagId Request { get; set; }
    }

    /// <summary>
    /// Группа запросов для одной подписки
    /// </summary>
    public class RequestGroup
    {
        #region Ctors

        public RequestGroup()
        {
            RequestItems = new List<RequestItem>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Сервер OPC
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// Номер группы запросов
        /// </summary>
        public int GroupNumber { get; set; }

        /// <summary>
        /// Список запросов
        /// </summary>
        public List<RequestItem> RequestItems { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Получить дескрипторы тегов входящих запросов
        /// </summary>
        public OpcTagDescription[] GetOpcTagDescriptions()
        {
            // Flattens the sub-tags of each request, in request order, into new descriptions
            // copying Id, Name, Path and ValueType. For example, two requests with three sub-tags
            // each give six descriptions.
            var opcTagDescriptions = new List<OpcTagDescription>();

            foreach (var requestItem in RequestItems)
            {
                var subTags = requestItem.Request.SubTags;
                opcTagDescriptions.AddRange(subTags.Select(opcTagId => new OpcTagDescription
                {
                    Id = opcTagId.Id, Name = opcTagId.Name, Path = opcTagId.Path, ValueType = opcTagId.ValueType
                }));
            }
            return opcTagDescriptions.ToArray();
        }

        #endregion
    }
}
