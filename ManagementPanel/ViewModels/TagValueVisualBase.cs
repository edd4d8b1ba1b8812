using System;
using System.Windows.Input;

namespace ManagementPanel.ViewModels
{
    /// <summary>
    /// Значение тега для диалога TagValueDialog: показ и ввод значения
    /// </summary>
    public abstract class TagValueVisualBase
    {
        protected TagValueVisualBase()
        {
            // The commands only raise events, so the dialog can close itself without the model
            // knowing about it.
            AcceptCommand = new ActionCommand(() => OnEvent(Accepted));
            CancelCommand = new ActionCommand(() => OnEvent(Canceled));
        }

        public string Name { get; set; }
        public string ValueType { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsEditable { get { return !IsReadOnly; } }
        public ICommand AcceptCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// Значение в строковом виде (как в SvTagStringValue)
        /// </summary>
        public abstract string Text { get; set; }

        public event EventHandler Accepted;
        public event EventHandler Canceled;

        private void OnEvent(EventHandler handler)
        {
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public static TagValueVisualBase Create(string name, string valueType, string text, bool isReadOnly)
        {
            // Only the exact type name "Boolean" gets a bool editor. Every other type, including
            // null, is edited as free text.
            TagValueVisualBase visual = valueType == "Boolean" ? (TagValueVisualBase)new BoolTagValueVisual() : new TextTagValueVisual();
            visual.Name = name;
            visual.ValueType = valueType;
            // Text is set after the concrete type is chosen, so that type's parsing applies to the
            // initial value.
            visual.Text = text;
            visual.IsReadOnly = isReadOnly;
            return visual;
        }

        private class ActionCommand : ICommand
        {
            private readonly Action _action;
            public ActionCommand(Action action) { _action = action; }
            public bool CanExecute(object parameter) { return true; }
            public void Execute(object parameter) { _action(); }
            /// <summary>
            /// CanExecute is always true, so the event is never raised and its accessors do
            /// nothing.
            /// </summary>
            public event EventHandler CanExecuteChanged { add { } remove { } }
        }
    }

    public class TextTagValueVisual : TagValueVisualBase
    {
        public string Value { get; set; }
        public override string Text { get { return Value; } set { Value = value; } }
    }

    public class BoolTagValueVisual : TagValueVisualBase
    {
        public bool Value { get; set; }
        /// <summary>
        /// Anything that does not parse as a bool becomes false. For example, "1", "" and null all
        /// give false. Text then reads back as "True" or "False".
        /// </summary>
        public override string Text { get { return Value.ToString(); } set { bool parsed; Value = bool.TryParse(value, out parsed) && parsed; } }
    }
}
