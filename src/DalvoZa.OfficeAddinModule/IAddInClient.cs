/*
 * Per-host client: a host name, the active document's path, and COM cleanup.
 */
using System;

namespace DalvoZa.OfficeAddinModule
{
    interface IAddInClient : IDisposable
    {
        string ActiveDocument { get; }

        string Name { get; }
    }
}
