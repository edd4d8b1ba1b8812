/*
 * Subtype of TagOperationBaseException with no members, so handlers can catch it by type.
 */
namespace PlantWorking
{
    public class TagNotBindedException: TagOperationBaseException
    {
    }
}
