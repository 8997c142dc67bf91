/*
 * Holds a query result: the name of the table it came from and its rows.
 */
using System;
using System.Collections.Generic;

namespace BelleVex.ODBC
{
    public class FMTable
    {
        public String Name { get; private set; }
        public List<FMRecord> Records { get; } = new List<FMRecord>();

        public FMTable(String name)
        {
            this.Name = name;
        }
    }
}
