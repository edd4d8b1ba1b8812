/*
 * Subtype of PlantOperationBaseException with no members of its own, so handlers can catch it
 * separately.
 */
namespace PlantWorking
{
    public class PlantAlreadyExistedException: PlantOperationBaseException
    {
    }
}
