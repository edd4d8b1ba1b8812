using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using FieldDataServer.ManagementContract;
using ManagementPanel.Dialogs;
using ManagementPanel.Dialogs.VisualModels;
using ManagementPanel.Wizard;

namespace ManagementPanel
{
    /// <summary>
    /// Вкладка установок: список установок, привязка к источнику и тегам, пуск/останов, чтение и запись тегов
    /// </summary>
    public class PlantsObserver : DependencyObject
    {
        private readonly IFieldDataServerManagement _serverManagement;
        private readonly IPlantsObserverDataProvider _dataProvider;

        public static readonly DependencyProperty PlantDescriptionsProperty = DependencyProperty.Register("PlantDescriptions", typeof(ObservableCollection<PlantDescription>), typeof(PlantsObserver), new PropertyMetadata());
        public ObservableCollection<PlantDescription> PlantDescriptions
        {
            get { return (ObservableCollection<PlantDescription>)GetValue(PlantDescriptionsProperty); }
            set { SetValue(PlantDescriptionsProperty, value); }
        }

        public static readonly DependencyProperty SelectedPlantDescriptionProperty = DependencyProperty.Register("SelectedPlantDescription", typeof(PlantDescription), typeof(PlantsObserver), new PropertyMetadata());
        public PlantDescription SelectedPlantDescription
        {
            get { return (PlantDescription)GetValue(SelectedPlantDescriptionProperty); }
            set { SetValue(SelectedPlantDescriptionProperty, value); }
        }

        public static readonly DependencyProperty SelectedTagProperty = DependencyProperty.Register("SelectedTag", typeof(SvTagDescription), typeof(PlantsObserver), new PropertyMetadata());
        public SvTagDescription SelectedTag
        {
            get { return (SvTagDescription)GetValue(SelectedTagProperty); }
            set { SetValue(SelectedTagProperty, value); }
        }

        public PlantsObserver(IFieldDataServerManagement serverManagement, IPlantsObserverDataProvider dataProvider)
        {
            _serverManagement = serverManagement;
            _dataProvider = dataProvider;
            PlantDescriptions = new ObservableCollection<PlantDescription>();
        }

        /// <summary>
        /// The reloaded list holds new instances, so the selection is restored by id. Falls back to
        /// the first plant, or to null when the list is empty.
        /// </summary>
        public void RefreshPlantDescriptions()
        {
            Execute(() =>
            {
                var selectedId = SelectedPlantDescription == null ? Guid.Empty : SelectedPlantDescription.Id;
                // Fetched before Clear, so a failed call leaves the current list intact.
                var descriptions = _serverManagement.GetPlantDescriptions();
                PlantDescriptions.Clear();
                foreach (var description in descriptions) PlantDescriptions.Add(description);
                SelectedPlantDescription = PlantDescriptions.FirstOrDefault(plant => plant.Id == selectedId) ?? PlantDescriptions.FirstOrDefault();
            });
        }

        public void CreatePlant()
        {
            Execute(() =>
            {
                var plantForm = _dataProvider.GetPlantTemplateDescription(ManagementPanelHlp.GetPlantTemplateDescriptions());
                if (plantForm == null) return;
                _serverManagement.CreatePlant(plantForm);
                RefreshPlantDescriptions();
            });
        }

        public void BindPlantDescriptionToTagSource()
        {
            ExecuteOnSelected(plant =>
            {
                // A null tag source means the user cancelled.
                var tagSource = _dataProvider.GetSelectedTagSource(_serverManagement.GetTagSources());
                if (tagSource == null) return;
                _serverManagement.Bind(plant, tagSource.TagSource);
                RefreshPlantDescriptions();
            });
        }

        public void BindTags()
        {
            ExecuteOnSelected(plant =>
            {
                if (!CheckTagSource(plant)) return;
                var plantTags = _serverManagement.GetTagDescriptions(plant);
                var sourceTags = plant.TagSource.Tags;
                // A null Bindings counts as none. Bindings whose tag no longer exists on either
                // side are dropped, so they are not shown in the dialog or sent back.
                var bindings = (plant.Bindings ?? new ParameterBinding[0]).Select(binding => new BindedPair
                {
                    First = plantTags.FirstOrDefault(tag => tag.Id == binding.OutTagId),
                    Second = sourceTags.FirstOrDefault(tag => tag.Id == binding.InTagId)
                }).Where(pair => pair.First != null && pair.Second != null).ToArray();
                var binds = _dataProvider.GetBinds(plantTags, sourceTags, bindings);
                if (binds == null) return;
                // The casts follow the GetBinds contract; any other pair type throws
                // InvalidCastException, which Execute reports.
                _serverManagement.Bind(plant, binds.Select(pair => new ParameterBinding
                {
                    OutTagId = ((SvTagDescription)pair.First).Id,
                    InTagId = ((ITagDescription)pair.Second).Id
                }).ToArray());
                RefreshPlantDescriptions();
            });
        }

        public void DefaultBindTags()
        {
            ExecuteOnSelected(plant =>
            {
                if (!CheckTagSource(plant)) return;
                List<BindedTag> other;
                // Matched pairs are bound, and plant tags with no matching source tag are returned
                // in other.
                var bindedTags = PanelHlp.CreateBindedTags(_serverManagement.GetTagDescriptions(plant), plant.TagSource.Tags, out other);
                _serverManagement.Bind(plant, PanelHlp.GetParameterBindings(bindedTags));
                RefreshPlantDescriptions();
                // The warning comes after the bindings for the matched tags are saved and the list
                // refreshed.
                if (other.Count > 0)
                    _dataProvider.ShowWarningDialog("Не найдены теги источника для тегов установки: " + string.Join(", ", other.Select(tag => tag.SvTagDescription.Name)));
            });
        }

        public void StartStop()
        {
            ExecuteOnSelected(plant =>
            {
                // Any state other than Started is treated as stopped and starts the plant.
                if (plant.State == PlantDescription.StateEnum.Started)
                    _serverManagement.Stop(plant);
                else
                    _serverManagement.Start(plant);
                RefreshPlantDescriptions();
            });
        }

        public void Read()
        {
            ExecuteOnSelected(plant => _dataProvider.ShowTags(_serverManagement.Read(plant.Id)));
        }

        public void GetTagsList()
        {
            ExecuteOnSelected(plant => _dataProvider.ShowTags(_serverManagement.GetTagDescriptions(plant)
                .Select(tag => new SvTagVisual(plant.Id, tag, _serverManagement)).ToArray()));
        }

        public void WriteTag()
        {
            ExecuteOnSelected(plant =>
            {
                // Writing needs both a selected plant and a selected tag of that plant.
                if (SelectedTag == null)
                {
                    _dataProvider.ShowWarningDialog("Выберите тег установки");
                    return;
                }
                _dataProvider.WriteRequest(new SvTagVisual(plant.Id, SelectedTag, _serverManagement));
            });
        }

        public void OnOperationException(ExceptionArgs e)
        {
            _dataProvider.ShowErrorDialog(e.Message);
        }

        private bool CheckTagSource(PlantDescription plant)
        {
            if (plant.TagSource != null) return true;
            _dataProvider.ShowWarningDialog("Установка " + plant.Name + " не привязана к источнику тегов");
            return false;
        }

        private void ExecuteOnSelected(Action<PlantDescription> action)
        {
            if (SelectedPlantDescription == null)
            {
                _dataProvider.ShowWarningDialog("Выберите установку");
                return;
            }
            // Captured before the action runs, because RefreshPlantDescriptions inside an action
            // replaces SelectedPlantDescription.
            var plant = SelectedPlantDescription;
            Execute(() => action(plant));
        }

        /// <summary>
        /// Service faults report their Detail.Message and other exceptions their own message.
        /// Nothing is rethrown.
        /// </summary>
        private void Execute(Action action)
        {
            try
            {
                action();
            }
            catch (FaultException<FieldDataServiceContract.OperationFault> fe)
            {
                OnOperationException(new ExceptionArgs { Message = fe.Detail.Message });
            }
            catch (Exception ex)
            {
                OnOperationException(new ExceptionArgs { Message = ex.Message });
            }
        }
    }
}
