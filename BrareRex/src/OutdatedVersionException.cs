/*
 * Thrown by CheckVersion when the service's version differs from the tool's.
 */
using System;

namespace BrareRex
{
    public class OutdatedVersionException : Exception
    {
        public OutdatedVersionException()
            : base("Service version is newer than application version! Please update this tool.")
        {
        }
    }
}
