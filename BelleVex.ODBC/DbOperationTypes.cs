using System;

namespace BelleVex.ODBC
{
    /// <summary>
    /// The operations a field takes part in. Delete, the attribute's default, includes every
    /// operation; LoadSingleTask marks a field the server owns: it is read, never written.
    /// </summary>
    [Flags]
    public enum DbOperationTypes
    {
        Select = 1,
        Insert = 2,
        Update = 4,
        Delete = Select | Insert | Update | 8,
        LoadSingleTask = Select | 16,
    }
}
