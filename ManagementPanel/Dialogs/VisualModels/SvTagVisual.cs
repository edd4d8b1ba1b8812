using System;
using FieldDataServer.ManagementContract;
using FieldDataServiceContract;

namespace ManagementPanel.Dialogs.VisualModels
{
    /// <summary>
    /// Тег установки для списка тегов (TagDescriptionDialog): описание и источник значений
    /// </summary>
    public class SvTagVisual
    {
        /// <summary>
        /// description must not be null, because the public properties read through it.
        /// </summary>
        public SvTagVisual(Guid plantId, SvTagDescription description, IFieldDataServer fieldDataServer)
        {
            PlantId = plantId;
            Description = description;
            FieldDataServer = fieldDataServer;
        }

        /// <summary>
        /// Read-only columns for the tag list, taken straight from the description.
        /// </summary>
        public string Name { get { return Description.Name; } }
        public string DataType { get { return Description.DataType; } }
        public AccessRights AccessRights { get { return Description.AccessRights; } }

        /// <summary>
        /// Kept for operations on the tag rather than for display.
        /// </summary>
        internal Guid PlantId { get; private set; }
        internal SvTagDescription Description { get; private set; }
        internal IFieldDataServer FieldDataServer { get; private set; }
    }
}
