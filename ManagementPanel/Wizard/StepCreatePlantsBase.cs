using System;
using System.Collections.Generic;
using System.Linq;
using FieldDataServer.ManagementContract;
using FieldDataServiceContract;

namespace ManagementPanel.Wizard
{
    /// <summary>
    /// Wizard step that creates one plant per tag package through the subclass, binds each plant to
    /// its package and reloads the plant list.
    /// </summary>
    public abstract class StepCreatePlantsBase : Step
    {
        protected readonly IFieldDataServerManagement ServerManagement;

        protected StepCreatePlantsBase(IFieldDataServerManagement serverManagement)
        {
            ServerManagement = serverManagement;
            TagPackages = new System.Collections.ObjectModel.ObservableCollection<TagSource>();
            PlantToTagPackageId = new Dictionary<string, Guid>();
            Plants = new System.Collections.ObjectModel.ObservableCollection<PlantDescription>();
        }

        public System.Collections.ObjectModel.ObservableCollection<TagSource> TagPackages { get; set; }

        public Dictionary<string, Guid> PlantToTagPackageId { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<PlantDescription> Plants { get; set; }

        public override void PrepareStep()
        {
            try
            {
                RefreshTagPackages();
            }
            catch (Exception ex)
            {
                OnPrepared(new PreparedEventArgs { HasError = true, Message = ex.Message });
                return;
            }
            OnPrepared(new PreparedEventArgs { Message = string.Empty });
        }

        public override void Work()
        {
            try
            {
                // After a successful run IsFinished makes further calls do nothing. A failed run
                // can be repeated.
                if (IsFinished) return;
                // BindPlants depends on PlantToTagPackageId, which CreatePlants fills, so this
                // order must stay.
                CreatePlants();
                BindPlants();
                RefreshPlants();
            }
            catch (Exception ex)
            {
                OnFinished(new FinishedEventArgs { HasError = true, Message = ex.Message });
                return;
            }
            IsFinished = true;
            OnFinished(new FinishedEventArgs { HasError = false, Message = SuccessMessage });
        }

        private void RefreshTagPackages()
        {
            try
            {
                TagSource[] packages = GetTagPackages();
                TagPackages.Clear();
                foreach (TagSource package in packages) TagPackages.Add(package);
            }
            catch (System.ServiceModel.FaultException<OperationFault> exception)
            {
                // Only the message survives, with the fault's Detail text in place of its own.
                throw new Exception(exception.Detail.Message);
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }

        private void CreatePlants()
        {
            if (TagPackages.Count == 0) return;
            try
            {
                foreach (TagSource packageDescription in TagPackages)
                {
                    string plantName = CreatePlant(packageDescription);
                    // Add throws on a repeated plant name, which stops the loop. Plants created
                    // before it remain on the server.
                    PlantToTagPackageId.Add(plantName, packageDescription.Id);
                }
            }
            catch (System.ServiceModel.FaultException<OperationFault> exception)
            {
                throw new Exception(exception.Detail.Message);
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }

        private void BindPlants()
        {
            try
            {
                // Every plant on the server is bound, not only the new ones. A plant name missing
                // from PlantToTagPackageId throws and stops the rest.
                PlantDescription[] plantDescriptions = ServerManagement.GetPlantDescriptions();
                foreach (PlantDescription plantDescription in plantDescriptions)
                {
                    string plantName = plantDescription.Name;
                    Guid tagPackageId = PlantToTagPackageId[plantName];
                    // First throws if the package is no longer in TagPackages.
                    TagSource tagPackage = TagPackages.First(sub => sub.Id == tagPackageId);
                    ServerManagement.Bind(plantDescription, tagPackage);
                }
            }
            catch (System.ServiceModel.FaultException<OperationFault> exception)
            {
                throw new Exception(exception.Detail.Message);
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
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
                throw new Exception(exception.Detail.Message);
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }

        protected abstract TagSource[] GetTagPackages();

        /// <summary>
        /// The returned name must equal the name the server stores, since BindPlants looks plants
        /// up by that name.
        /// </summary>
        protected abstract string CreatePlant(TagSource tagPackage);
    }
}
