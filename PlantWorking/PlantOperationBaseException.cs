/*
 * Exception base carrying a plant's name and id; unless set, they stay null and Guid.Empty.
 */
using System;

namespace PlantWorking
{
    public class PlantOperationBaseException: Exception
    {
        public string PlantName { get; set; }

        public Guid PlantId { get; set; }
    }
}
