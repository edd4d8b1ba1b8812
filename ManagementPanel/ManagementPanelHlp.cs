/*
 * Supplies fixed catalogues for the panel: plant variable-map templates and controller connection
 * options. Each entry has a type enum value, a display name and a Russian-language description.
 * Every call builds new arrays and objects, so a caller that edits the result does not affect
 * later calls.
 */
using FieldDataServer.ManagementContract;

namespace ManagementPanel
{
    public static class ManagementPanelHlp
    {

        /// <summary>
        /// Three templates, one for each PlantTemplateType value listed. TemplateName and
        /// Description are user-facing display text only.
        /// </summary>
        public static PlantTemplateDescription[] GetPlantTemplateDescriptions()
        {
            return new[]
            {
                new PlantTemplateDescription
                {
                    PlantTemplateType = PlantTemplateType.Segnetics,
                    TemplateName = "Segnetics",
                    Description = "Карта переменных для контроллеров Segnetics."
                },
                new PlantTemplateDescription
                {
                    PlantTemplateType = PlantTemplateType.Owen02,
                    TemplateName = "ОВЕН ТРМ133М-02",
                    Description = "Карта переменных для контроллера ОВЕН ТРМ133М-02."
                },
                new PlantTemplateDescription
                {
                    PlantTemplateType = PlantTemplateType.Owen04,
                    TemplateName = "ОВЕН ТРМ133М-04",
                    Description = "Карта переменных для контроллеров ОВЕН ТРМ133М-04."
                }
            };
        }
        /// <summary>
        /// Three connection options. In the Modbus RTU and Modbus TCP options the field server
        /// polls the controllers itself over that protocol. In the OPC option an OPC server polls
        /// the controllers, and the field server connects to that OPC server to get the data.
        /// </summary>
        public static ControllerConnection[] GetControllerConnections()
        {
            return new[]
            {
                new ControllerConnection
                {
                    ControllerConnectionType = ControllerConnectionType.ModbusRTU,
                    Name = "Modbus RTU",
                    Description = "Контроллеры опрашиваются полевым сервером по протоколу Modbus RTU"
                },
                new ControllerConnection
                {
                    ControllerConnectionType = ControllerConnectionType.ModbusTCP,
                    Name = "Modbus TCP",
                    Description = "Контроллеры опрашиваются полевым сервером по протоколу Modbus TCP"
                },
                new ControllerConnection
                {
                    ControllerConnectionType = ControllerConnectionType.OPC,
                    Name = "OPC сервер",
                    Description = "Контроллеры опрашиваются OPC сервером. Для того, чтобы получить данные с контроллеров, полевой сервер будет подключатся к OPC серверу."
                }
            };
        }
    }
}
