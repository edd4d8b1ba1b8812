using System;
using System.Linq;
using System.Windows;
using FieldDataServer.ManagementContract;
using FieldDataServiceContract;
using ManagementPanel.Dialogs;
using ManagementPanel.Dialogs.VisualModels;
using ManagementPanel.ViewModels;

namespace ManagementPanel
{
    /// <summary>
    /// Dialog front end for the plant observer. The Get methods return null when the user cancels,
    /// and the Show methods block until the dialog closes.
    /// </summary>
    public class PlantsObserverDataProvider : IPlantsObserverDataProvider
    {
        public AddPlantDescriptionForm GetPlantTemplateDescription(PlantTemplateDescription[] plantTemplates)
        {
            var plantTemplateDescriptionDialog = new PlantTemplateDescriptionDialog();
            plantTemplateDescriptionDialog.Initialize(plantTemplates);
            // ShowDialog returns bool?, so only an explicit true counts as confirmation. Closing
            // the window returns null.
            return plantTemplateDescriptionDialog.ShowDialog() == true ? plantTemplateDescriptionDialog.SelectedPlantDescription : null;
        }

        public TagSourceExpandedInfo GetSelectedTagSource(TagSourceExpandedInfo[] subscriptionProjects)
        {
            // The anonymous wrappers give the dialog a display text such as "parent / source",
            // bound through the "Name" property, while keeping the original source.
            var items = subscriptionProjects.Select(source => new { Source = source, Name = source.ParentName + " / " + source.TagSource.Name }).ToArray();
            var selectItemDialog = new SelectItemDialog("Tag source", items, "Name");
            // Matching is by reference to the wrapper the dialog returns. First throws if the
            // selected item is not one of these exact objects.
            return selectItemDialog.ShowDialog() == true ? items.First(item => item == selectItemDialog.SelectedItem).Source : null;
        }

        public BindedPair[] GetBinds(SvTagDescription[] plantTags, ITagDescription[] subscriptionTags, BindedPair[] bindings)
        {
            var bindTagsDialog = new BindTagsDialog(plantTags, subscriptionTags, bindings);
            return bindTagsDialog.ShowDialog() == true ? bindTagsDialog.Binds : null;
        }

        public void ShowErrorDialog(string errorMessage)
        {
            MessageBox.Show(errorMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void ShowWarningDialog(string warningMessage)
        {
            MessageBox.Show(warningMessage, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public void ShowTags(SvTagValueBase[] tags)
        {
            var tagValuesDialog = new TagValuesDialog();
            foreach (var tag in tags)
                tagValuesDialog.TagValues.Add(tag);
            tagValuesDialog.ShowDialog();
        }

        public void ShowTags(SvTagVisual[] tags)
        {
            var tagDescriptionDialog = new TagDescriptionDialog(this);
            foreach (var tag in tags)
                tagDescriptionDialog.TagDescriptions.Add(tag);
            tagDescriptionDialog.ShowDialog();
        }

        public void WriteRequest(SvTagVisual tagToWrite)
        {
            // A null tag is ignored and no dialog opens.
            if (tagToWrite == null) return;
            // The dialog starts empty and editable. The entered text is sent as a string value
            // typed by the tag's DataType.
            var tagValue = TagValueVisualBase.Create(tagToWrite.Name, tagToWrite.DataType, string.Empty, false);
            if (new TagValueDialog(tagValue).ShowDialog() != true) return;
            Execute(() => tagToWrite.FieldDataServer.WriteStr(tagToWrite.PlantId,
                new SvTagStringValue { DescriptionId = tagToWrite.Description.Id, Name = tagToWrite.Name, Value = tagValue.Text, ValueType = tagToWrite.DataType }));
        }

        public void ReadRequest(SvTagVisual tagToRead)
        {
            if (tagToRead == null) return;
            Execute(() =>
            {
                // This reads every string value of the plant and keeps the one with this tag's
                // description id. If none matches, a warning replaces the value dialog.
                var value = tagToRead.FieldDataServer.ReadStr(tagToRead.PlantId).FirstOrDefault(tag => tag.DescriptionId == tagToRead.Description.Id);
                if (value == null)
                {
                    ShowWarningDialog("Нет значения тега " + tagToRead.Name);
                    return;
                }
                new TagValueDialog(TagValueVisualBase.Create(tagToRead.Name, value.ValueType, value.Value, true)).ShowDialog();
            });
        }

        /// <summary>
        /// Errors from the action are shown in an error dialog and never reach the caller.
        /// </summary>
        private void Execute(Action action)
        {
            try
            {
                action();
            }
            catch (System.ServiceModel.FaultException<OperationFault> fe)
            {
                // The typed fault has to be caught before Exception. It carries the server's text
                // in Detail.
                ShowErrorDialog(fe.Detail.Message);
            }
            catch (Exception ex)
            {
                ShowErrorDialog(ex.Message);
            }
        }
    }
}
