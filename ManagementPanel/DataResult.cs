/*
 * Result of a data request: a has-result flag plus named values.
 */
namespace ManagementPanel
{
    public class DataResult
    {
        public bool HasResult { get; set; }

        public DataValue[] DataValues { get; set; }
    }
}
