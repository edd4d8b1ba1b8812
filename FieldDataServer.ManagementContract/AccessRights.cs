/*
 * Access levels for a tag; the implicit values make ReadNWrite equal Read | Write (1 | 2 = 3).
 */
using System;

namespace FieldDataServer.ManagementContract
{
    [Flags]
    public enum AccessRights
    {
        NoAccess,
        Read,
        Write,
        ReadNWrite
    }
}
