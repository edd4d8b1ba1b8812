/*
 * Supplies GUIDs through an interface; the default returns a fresh random Guid on each call.
 */
using System;

namespace Utils
{
    public interface IGuidProvider
    {
        Guid Next();
    }

    public class DefaultGuidProvider : IGuidProvider
    {
        public Guid Next()
        {
            return Guid.NewGuid();
        }
    }
}
