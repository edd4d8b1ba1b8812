/*
 * Lets the user pick a plant template and name a new plant before accepting. Initialize fills the
 * template list and presets the form, the accept button validates the name, and the caller then
 * reads SelectedPlantDescription once the dialog returns true. Both properties have registered
 * defaults that are single shared instances, so the constructor replaces them for each dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using FieldDataServer.ManagementContract;

namespace ManagementPanel.Dialogs
{
    public partial class PlantTemplateDescriptionDialog : Window
    {
        public PlantTemplateDescriptionDialog()
        {
            InitializeComponent();
            PlantTemplateDescriptions = new ObservableCollection<PlantTemplateDescription>();
            SelectedPlantDescription = new AddPlantDescriptionForm();
        }

        public readonly static DependencyProperty PlantTemplateDescriptionsProperty =
            DependencyProperty.Register("PlantTemplateDescriptions", typeof(ObservableCollection<PlantTemplateDescription>),
                                        typeof(PlantTemplateDescriptionDialog),
                                        new PropertyMetadata(new ObservableCollection<PlantTemplateDescription>()));

        public ObservableCollection<PlantTemplateDescription> PlantTemplateDescriptions
        {
            get { return (ObservableCollection<PlantTemplateDescription>)GetValue(PlantTemplateDescriptionsProperty); }
            set { SetValue(PlantTemplateDescriptionsProperty, value); }
        }

        public readonly static DependencyProperty SelectedPlantDescriptionProperty =
            DependencyProperty.Register("SelectedPlantDescription", typeof(AddPlantDescriptionForm),
                                        typeof(PlantTemplateDescriptionDialog),
                                        new PropertyMetadata(new AddPlantDescriptionForm()));

        public AddPlantDescriptionForm SelectedPlantDescription
        {
            get { return (AddPlantDescriptionForm)GetValue(SelectedPlantDescriptionProperty); }
            set { SetValue(SelectedPlantDescriptionProperty, value); }
        }

        public void Initialize(IEnumerable<PlantTemplateDescription> plantTemplateDescriptions)
        {
            // Clearing first means that calling Initialize again replaces the list rather than
            // appending to it.
            PlantTemplateDescriptions.Clear();
            foreach (var plantTemplateDescription in plantTemplateDescriptions)
            {
                PlantTemplateDescriptions.Add(plantTemplateDescription);
            }

            SelectedPlantDescription.PlantName = "Установка N";
            // Prefers the first SimplePlant template, falls back to the first template of any
            // type, and leaves the selection null when the list is empty.
            SelectedPlantDescription.SelectedPlantTemplateDescription = 
                PlantTemplateDescriptions.FirstOrDefault(pt => pt.PlantTemplateType == PlantTemplateType.SimplePlant) ?? PlantTemplateDescriptions.FirstOrDefault();
        }

        private void AcceptButtonClick(object sender, RoutedEventArgs e)
        {
            // A failed check shows its message and leaves the dialog open, because DialogResult
            // and Close are skipped after the throw.
            try
            {
                Check();
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Check()
        {
            // Only a null or empty name is rejected, so a name made of spaces passes.
            if (String.IsNullOrEmpty(SelectedPlantDescription.PlantName))
            {
                throw new Exception("Значение не может быть пустым");
            }
        }
    }
}
