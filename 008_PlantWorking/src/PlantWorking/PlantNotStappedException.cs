namespace PlantWorking
{
    public class PlantNotStappedException: PlantOperationBaseException
    {
    }
}
