/*
 * Exception base recording a tag's Guid; TagId stays Guid.Empty unless the thrower sets it.
 */
using System;

namespace PlantWorking
{
    public class TagOperationBaseException: Exception
    {
        public Guid TagId { get; set; }
    }
}
