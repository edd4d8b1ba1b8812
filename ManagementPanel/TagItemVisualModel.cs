using System;
using System.Linq;
using System.ComponentModel;
using FieldDataServer.ManagementContract;

namespace ManagementPanel
{
    /// <summary>
    /// Узел дерева тегов OPC-сервера
    /// </summary>
    public class TagItemVisualModel
    {
        public TagItemVisualModel()
        {
            // An empty array rather than null lets callers and tree bindings enumerate children
            // without null checks.
            SubTags = new TagItemVisualModel[0];
        }

        public object Content { get; set; }
        public OpcTagId Tag { get; set; }
        public TagItemVisualModel[] SubTags { get; set; }

        public static object GetContent(OpcTagId opcTagId)
        {
            // Name "T1" with ValueType "Float" shows as "T1 (Float)". A null ValueType shows only
            // the name.
            return opcTagId.ValueType == null ? opcTagId.Name : opcTagId.Name + " (" + opcTagId.ValueType + ")";
        }
    }
}

namespace ManagementPanel.Dialogs
{
    /// <summary>
    /// Тег OPC-сервера с отметкой выбора (TagSelectionDialog); отметка узла переходит на вложенные теги
    /// </summary>
    public class TagSelectionVisual : INotifyPropertyChanged
    {
        public TagSelectionVisual()
        {
            SubTags = new TagSelectionVisual[0];
        }

        public Guid ItemId { get; set; }
        public string ItemName { get; set; }
        public string ItemPath { get; set; }
        public string ValueType { get; set; }
        public TagSelectionVisual[] SubTags { get; set; }

        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                // Setting the flag pushes the same value down the whole subtree, and each child
                // raises its own PropertyChanged. A notification is raised even when the value
                // does not change.
                foreach (var subTag in SubTags) subTag.IsChecked = value;
                var handler = PropertyChanged;
                if (handler != null) handler(this, new PropertyChangedEventArgs("IsChecked"));
            }
        }

        /// <summary>
        /// Only leaves count, so a parent's own flag is ignored. A node with no SubTags is a leaf
        /// and returns itself only when checked.
        /// </summary>
        public TagSelectionVisual[] GetCheckedLeafs()
        {
            return SubTags.Length == 0
                ? (IsChecked ? new[] { this } : new TagSelectionVisual[0])
                : SubTags.SelectMany(subTag => subTag.GetCheckedLeafs()).ToArray();
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
