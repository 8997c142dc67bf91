/*
 * Names a layout and the fields it must provide, each with its expected FMFieldType.
 * RequiredFields starts out null.
 */
using System.Collections.Generic;

namespace BelleVex.ODBC
{
    public class FMLayoutRequirement
    {
        public string LayoutName { get; private set; }
        public Dictionary<string, FMFieldType> RequiredFields { get; set; }
        public FMLayoutRequirement(string layoutName)
        {
            LayoutName = layoutName;
        }
    }
}
