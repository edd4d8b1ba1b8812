using System.ComponentModel;
using System.Windows;

namespace ManagementPanel.Wizard
{
    /// <summary>
    /// Base wizard step. The observer calls PrepareStep when the step becomes current, shows the
    /// Prepared and Finished messages, and enables Next only on a Finished without an error.
    /// </summary>
    public class Step : DependencyObject, INotifyPropertyChanged
    {
        protected const string SuccessMessage = "Успешно\n"; 
        
        public bool IsFinished { get; set; }

        public virtual void PrepareStep()
        {
        }

        public virtual void Work()
        {
        }

        public delegate void FinishedEventHandler(object sender, FinishedEventArgs e);
        public event FinishedEventHandler Finished;
        
        protected virtual void OnFinished(FinishedEventArgs e)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot cause a null invocation.
            var handler = Finished;
            if (handler != null) handler(this, e);
        }

        public delegate void PreparedEventHandler(Step sender, PreparedEventArgs e);
        public event PreparedEventHandler Prepared;
 
        protected virtual void OnPrepared(PreparedEventArgs e)
        {
            var handler = Prepared;
            if (handler != null) handler(this, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
