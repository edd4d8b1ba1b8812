/*
 * Serial parity modes. Even is the zero value, so an unset Parity reads as Even.
 */
namespace FieldDataServer.ManagementContract
{
    public enum Parity
    {
#pragma warning disable CA1008 // Enums should have zero value
        Even,
        Mark,
        None,
        Odd,
        Space,
    }
#pragma warning restore CA1008 // Enums should have zero value
}
