/*
 * An empty PlantOperationBaseException subtype, letting handlers tell this case apart by type.
 */
namespace PlantWorking
{
    public class PlantNotFoundException: PlantOperationBaseException
    {
    }
}
