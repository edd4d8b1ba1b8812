/*
 * A memberless plant-operation exception subtype, so it can be caught on its own.
 */
namespace PlantWorking
{
    public class PlantNotStartedException: PlantOperationBaseException
    {
    }
}
