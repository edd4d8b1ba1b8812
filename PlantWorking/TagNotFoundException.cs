/*
 * An empty TagOperationBaseException subtype that handlers can distinguish from its siblings by
 * type.
 */
namespace PlantWorking
{
    public class TagNotFoundException: TagOperationBaseException
    {
    }
}
