using System;

namespace ManagementPanel
{
    /// <summary>
    /// Ошибка операции для показа пользователю
    /// </summary>
    public class ExceptionArgs : EventArgs
    {
        /// <summary>
        /// Text shown to the user as is.
        /// </summary>
        public string Message { get; set; }
    }
}
