/*
 * Contract for any sink that accepts text messages one at a time.
 */
namespace ManagementPanel.WizardCommon
{
    public interface ILogger
    {
        void Write(string message);
    }
}
