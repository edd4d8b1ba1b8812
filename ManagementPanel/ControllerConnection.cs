/*
 * Display record that pairs a controller connection type with its name and description.
 */
namespace ManagementPanel
{
    public class ControllerConnection
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public ControllerConnectionType ControllerConnectionType { get; set; }
    }
}
