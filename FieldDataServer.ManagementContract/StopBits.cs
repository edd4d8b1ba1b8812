/*
 * Serial stop-bit settings. None is zero, the value of an unset field.
 */
namespace FieldDataServer.ManagementContract
{
    public enum StopBits
    {
#pragma warning disable CA1008 // Enums should have zero value
        None,
#pragma warning restore CA1008 // Enums should have zero value
        One,
        OnePointFive,
        Two
    }
}
