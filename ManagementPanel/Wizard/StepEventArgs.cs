namespace ManagementPanel.Wizard
{
    public class StepEventArgs
    {
        /// <summary>
        /// When a step finishes with HasError set, the wizard's Next stays disabled.
        /// </summary>
        public bool HasError { get; set; }

        public string Message { get; set; }
    }

    public class FinishedEventArgs : StepEventArgs
    {
    }

    public class PreparedEventArgs : StepEventArgs
    {
    }
}
