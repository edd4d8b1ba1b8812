/*
 * Holds a data item's name and description, plus a private type property.
 */
using System;

namespace ManagementPanel
{
    public class DataDescriptor
    {
        public string Name { get; set; }
        public string Description { get; set; }
        private Type DataType { get; set; }
    }
}
