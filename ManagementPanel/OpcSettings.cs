/*
 * Holds a single Name as the OPC setting.
 */
namespace ManagementPanel
{
    public class OpcSettings
    {
        public string Name { get; set; }
    }
}
