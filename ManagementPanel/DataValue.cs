/*
 * A single name and value pair, with the value held untyped as object.
 */
namespace ManagementPanel
{
    public class DataValue
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }
}
