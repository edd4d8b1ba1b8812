namespace PlantWorking
{
    /// <summary>
    /// Adds no members; only its type sets it apart from PlantOperationBaseException.
    /// </summary>
    public class PlantNotStoppedException: PlantOperationBaseException
    {
    }
}
