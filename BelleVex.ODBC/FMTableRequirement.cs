/*
 * Names a table and the fields, each with its expected type, that the ODBC requirement check looks
 * for.
 */
using System;
using System.Collections.Generic;

namespace BelleVex.ODBC
{
    public class FMTableRequirement
    {
        public String TableName { get; private set; }
        public Dictionary<String, FMFieldType> RequiredFields { get; set; }

        public FMTableRequirement(String tableName)
        {
            this.TableName = tableName;
        }
    }
}
