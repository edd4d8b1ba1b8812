using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FieldDataServer.ManagementContract;

namespace ManagementPanel.Wizard
{
    public class WizardObserver : INotifyPropertyChanged
    {
        protected readonly IFieldDataServerManagement ServerManagement;

        public WizardObserver()
        {
        }

        public WizardObserver(IFieldDataServerManagement serverManagement)
        {
            ServerManagement = serverManagement;
        }

        public virtual int StepsCount { get { return 0; } }

        public virtual string[] StepDescriptions { get { return new string[0]; } }

        /// <summary>
        /// An index past the end of the descriptions gives an empty string. The base class has no
        /// descriptions, so this is always empty there.
        /// </summary>
        public string StepDescription { get { return StepIndex <= StepDescriptions.Count() - 1 ? StepDescriptions[StepIndex] : string.Empty; } }

        private int _stepIndex;
        public int StepIndex
        {
            get { return _stepIndex; }
            // StepDescription and IsNextVisible are derived from the index, so their notifications
            // must be raised here too.
            set
            {
                _stepIndex = value;
                OnPropertyChanged("StepIndex"); 
                OnPropertyChanged("StepDescription"); 
                OnPropertyChanged("IsNextVisible"); 
            }
        }

        public List<Step> Steps { get; set; }

        /// <summary>
        /// ElementAt throws if Steps is null, for example before Start, or if the index is out of
        /// range.
        /// </summary>
        public Step CurrentStep { get { return Steps.ElementAt(StepIndex); } }

        private bool _isNextEnabled;
        public bool IsNextEnabled
        {
            get { return _isNextEnabled; }
            set
            {
                _isNextEnabled = value;
                OnPropertyChanged("IsNextEnabled");
            }
        }

        /// <summary>
        /// Hidden only on the last step, e.g. index 4 when there are 5 steps.
        /// </summary>
        public bool IsNextVisible { get { return StepIndex != StepsCount - 1; } }

        private string _message;
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        public virtual void Start()
        {
        }

        /// <summary>
        /// Does nothing on the last step. Next stays disabled until the new step reports Finished
        /// without an error.
        /// </summary>
        public virtual void Next()
        {
            if (StepIndex >= StepsCount - 1) return;
            StepIndex++;
            PrepareStep(StepIndex);
            // This runs after PrepareStep returns, so it overrides a Finished raised synchronously
            // during preparation.
            IsNextEnabled = false;
        }

        protected void PrepareStep(int stepIndex)
        {
            // This stays shown until the step raises Prepared, which replaces it.
            Message = "Подготовка к работе...";
            Steps.ElementAt(stepIndex).PrepareStep();
        }  

        /// <summary>
        /// Each call attaches the handlers again. Calls must be paired with UnsubscribeSteps, or
        /// each event is handled twice.
        /// </summary>
        protected void SubscribeSteps()
        {
            foreach (var step in Steps)
            {
                step.Prepared += StepOnPrepared;
                step.Finished += StepOnFinished;
            }
        }

        protected void UnsubscribeSteps()
        {
            foreach (var step in Steps)
            {
                step.Prepared -= StepOnPrepared;
                step.Finished -= StepOnFinished;
            }
        }

        private void StepOnPrepared(object sender, PreparedEventArgs eventArgs)
        {
            Message = eventArgs.Message;
        }

        private void StepOnFinished(object sender, FinishedEventArgs eventArgs)
        {
            IsNextEnabled = !eventArgs.HasError;
            Message = eventArgs.Message;
        }

        /// <summary>
        /// Only detaches handlers. Steps must not be null.
        /// </summary>
        public virtual void Dispose()
        {
            UnsubscribeSteps();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
