using System;
using System.Collections.Generic;
using System.Linq;
using FieldDataServer.ManagementContract;
using FieldDataServiceContract;

namespace ManagementPanel.Wizard
{
    /// <summary>
    /// Wizard step that binds each plant's tags to its tag source by name, starts the plants and
    /// reads their values. Results are kept per plant name.
    /// </summary>
    public abstract class StepBindTagsBase : Step
    {
        protected readonly IFieldDataServerManagement ServerManagement;

        protected StepBindTagsBase(IFieldDataServerManagement serverManagement)
        {
            ServerManagement = serverManagement;
            Plants = new System.Collections.ObjectModel.ObservableCollection<PlantDescription>();
            PlantToTags = new Dictionary<string, List<BindedTag>>(); 
            PlantTags = new System.Collections.ObjectModel.ObservableCollection<BindedTag>();
            PlantTagValues = new Dictionary<string, FieldDataServiceContract.SvTagValueBase[]>();
        }

        public System.Collections.ObjectModel.ObservableCollection<PlantDescription> Plants { get; set; }

        private PlantDescription _selectedPlant;
        public PlantDescription SelectedPlant
        {
            get { return _selectedPlant; }
            set
            {
                _selectedPlant = value;
                OnPropertyChanged("SelectedPlant");
                // Changing the selection rebuilds the shown tag list from PlantToTags.
                UpdatePlantTags();
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<BindedTag> PlantTags { get; set; }

        public Dictionary<string, List<BindedTag>> PlantToTags { get; set; }

        public Dictionary<string, FieldDataServiceContract.SvTagValueBase[]> PlantTagValues { get; set; } 

        /// <summary>
        /// Failures are reported through OnPrepared with HasError set instead of being thrown.
        /// </summary>
        public override void PrepareStep()
        {
            try
            {
                RefreshPlants();
            }
            catch (Exception ex)
            {
                OnPrepared(new PreparedEventArgs {HasError = true, Message = ex.Message});
                return;
            }
            OnPrepared(new PreparedEventArgs {Message = string.Empty});
        }


        public override void Work()
        {
            string resultMessage;
            try
            {
                // After a successful run IsFinished makes further calls do nothing. After a
                // failure it stays false, so Work can be called again.
                if (IsFinished) return;
                // The order is required: plants start only after binding, and values are read only
                // from started plants.
                BindTags();
                StartPlants();
                ReadTags();
                // The result is the concatenated per-plant warnings. If it is empty,
                // SuccessMessage is shown instead.
                resultMessage = _plantToMessage.Aggregate(string.Empty, ((current, msg) => current + msg.Value));
            }
            catch (Exception ex)
            {
                OnFinished(new FinishedEventArgs {HasError = true, Message = ex.Message});
                return;
            }
            IsFinished = true;
            OnFinished(new FinishedEventArgs { HasError = false, Message = string.IsNullOrEmpty(resultMessage) ? SuccessMessage : resultMessage  });
        }

        private void RefreshPlants()
        {
            try
            {
                PlantDescription[] descriptions = ServerManagement.GetPlantDescriptions();
                Plants.Clear();
                foreach (PlantDescription description in descriptions) Plants.Add(description);
            }
            catch (System.ServiceModel.FaultException<OperationFault> exception)
            {
                // Each stage rethrows as a plain Exception with a stage prefix, so the callers
                // only need Message.
                throw new Exception(string.Format("Ошибка при запросе списка установок: {0}\n", exception.Detail.Message));
            }
            catch (Exception exception)
            {
                throw new Exception(string.Format("Ошибка при запросе списка установок: {0}\n", exception.Message));
            }
        }

        private void UpdatePlantTags()
        {
            PlantTags.Clear();
            // With no selection, or a plant that has not been bound yet, the list stays empty.
            if (SelectedPlant == null || !PlantToTags.ContainsKey(SelectedPlant.Name)) return;

            var tags = PlantToTags[SelectedPlant.Name];

            foreach (BindedTag tag in tags)
            {
                PlantTags.Add(tag);
            }
        }

        private void BindTags()
        {
            string currentPlantName = string.Empty;
            try
            {
                foreach (PlantDescription plantDescription in Plants)
                {
                    // This is kept outside the loop so the error names the failing plant. It is
                    // empty if the failure comes before the first plant.
                    currentPlantName = plantDescription.Name;

                    var tagSource = plantDescription.TagSource;

                    ITagDescription[] inputTags = tagSource.Tags;

                    SvTagDescription[] outputTags = ServerManagement.GetTagDescriptions(plantDescription);

                    List<BindedTag> other;
                    IEnumerable<BindedTag> bindedTags  = PanelHlp.CreateBindedTags(outputTags, inputTags, out other);

                    ParameterBinding[] parameterBindings = PanelHlp.GetParameterBindings(bindedTags);

                    var boundPlantDescription = ServerManagement.Bind(plantDescription, parameterBindings);
                    // A null result counts as a failure and stops binding of the remaining plants.
                    if (boundPlantDescription == null) throw new Exception("Не удалось связать теги");

                    // Pairs are rebuilt from what the server actually bound, not from the local
                    // name matches. Ids missing locally leave that side null.
                    var bindedTagsList = boundPlantDescription.Bindings.Select(
                            parameterBinding => new
                            {
                                parameterBinding,
                                svTagDescription = outputTags.FirstOrDefault(outputTag => outputTag.Id == parameterBinding.OutTagId)
                            })
                        .Select(
                            d => new
                            {
                                d.svTagDescription,
                                subscriptionTag = inputTags.FirstOrDefault(inputTag => inputTag.Id == d.parameterBinding.InTagId)
                            })
                        .Select(d => new BindedTag {SvTagDescription = d.svTagDescription, SourceTagDescription = d.subscriptionTag}).ToList();
                    // Unmatched plant tags are appended with a null source so they still appear in
                    // the list.
                    bindedTagsList.AddRange(other);

                    // The indexer replaces any earlier list for the same plant name.
                    PlantToTags[plantDescription.Name] = bindedTagsList;
                }
            }
            catch (System.ServiceModel.FaultException<OperationFault> exception)
            {
                throw new Exception(string.Format("Ошибка при связывании тегов установки {0} с тегами источника. {1}\n", currentPlantName, exception.Detail.Message));
            }
            catch (Exception exception)
            {
                throw new Exception(string.Format("Ошибка при связывании тегов установки {0} с тегами источника. {1}\n", currentPlantName, exception.Message));
            }
        }

        private void StartPlants()
        {
            string currentPlantName = string.Empty;
            try
            {
                foreach (PlantDescription plantDescription in Plants)
                {
                    currentPlantName = plantDescription.Name;
                    // The first failing start ends the loop. Plants started before it stay
                    // started.
                    ServerManagement.Start(plantDescription);
                }
            }
            catch (System.ServiceModel.FaultException<OperationFault> exception)
            {
                throw new Exception(string.Format("Ошибка при переводе установки {0} в работу. {1}\n", currentPlantName, exception.Detail.Message));
            }
            catch (Exception exception)
            {
                throw new Exception(string.Format("Ошибка при переводе установки {0} в работу. {1}\n", currentPlantName, exception.Message));
            }
        }

        private void ReadTags()
        {
            string currentPlantName = string.Empty;
            try
            {
                foreach (PlantDescription plantDescription in Plants)
                {
                    currentPlantName = plantDescription.Name;
                    var tagValues = ServerManagement.ReadStr(plantDescription.Id).AsBase();
                    // Add throws if the plant name is already a key, for example with a duplicate
                    // name or a repeated run. That fails the read stage.
                    PlantTagValues.Add(plantDescription.Name, tagValues);
                    CheckTagValues(currentPlantName, tagValues);
                }
            }
            catch (System.ServiceModel.FaultException<OperationFault> exception)
            {
                throw new Exception(string.Format("Ошибка при запросе данных для установки {0}. {1}\n", currentPlantName, exception.Detail.Message));
            }
            catch (Exception exception)
            {
                throw new Exception(string.Format("Ошибка при запросе данных для установки {0}. {1}\n", currentPlantName, exception.Message));
            }
        }

        public void ShowPlantTagValues()
        {
            // Nothing is shown until the selected plant's values have been read.
            if (SelectedPlant == null) return;
            FieldDataServiceContract.SvTagValueBase[] tagValues;
            if (!PlantTagValues.TryGetValue(SelectedPlant.Name, out tagValues)) return;
            var tagValuesDialog = new Dialogs.TagValuesDialog();
            foreach (var tagValue in tagValues)
            {
                tagValuesDialog.TagValues.Add(tagValue);
            }
            tagValuesDialog.ShowDialog();
        }

        private void CheckTagValues(string plantName, IEnumerable<FieldDataServiceContract.SvTagValueBase> tagValues)
        {
            // Only an empty, non-null result adds a warning. A null result adds nothing.
            if (tagValues != null && !tagValues.Any())
                _plantToMessage.Add(plantName, string.Format("{0} : Отсутствуют данные для установки.\n", plantName));
        }

        private readonly Dictionary<string, string> _plantToMessage = new Dictionary<string, string>();
    }
}
