/*
 * Plant template kinds, passed to GetStandartTagListForPlantType to pick a tag list.
 */
namespace FieldDataServer.ManagementContract
{
    public enum PlantTemplateType
    {
        Segnetics,
        Owen02,
        Owen04,
        User,
        SimplePlant,
        SimplePump,
        Saumds
    }
}
