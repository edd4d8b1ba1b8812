/*
 * Collects log messages into an observable list that a view can bind to. Each message is added
 * through the dispatcher given at construction, so the collection only changes on that
 * dispatcher's thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace ManagementPanel.WizardCommon
{
    public class Logger : IMessageLogger
    {
        #region Fields

        private Dispatcher _dispatcher;
        public ObservableCollection<string> Messages
        {
            get { return _messages; }
        }
        private ObservableCollection<string> _messages = new ObservableCollection<string>();

        #endregion

        #region Ctor

        public Logger(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        #endregion

        #region ILogger members

        public void Write(string message)
        {
            // BeginInvoke queues the add and returns at once, so a message may not be in Messages
            // yet when Write returns.
            _dispatcher.BeginInvoke(new Action(() => _messages.Add(message)));
        }

        #endregion
    }
}
