/*
 * Tag value quality. Good is zero, so a default quality is Good.
 */
namespace FieldDataServer.ManagementContract
{
    public enum QualityEnum
    {
        Good,
        Bad
    }
}
