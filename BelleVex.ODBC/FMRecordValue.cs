/*
 * Pairs one column field with the value read for it, and yields the form of that value used for
 * export.
 */
using System;

namespace BelleVex.ODBC
{
    public class FMRecordValue
    {
        public FMField Field { get; private set; }
        public Object FieldValue { get; set; }
        public String ExportedContainerId { get; set; }
        public Object ExportValue
        {
            get
            {
                object retVal;
                if (this.Field.DataType == FMFieldType.Container)
                {
                    // Container values get their export id appended in double braces, e.g. value
                    // photo.jpg with id 7 gives photo.jpg{{7}}.
                    retVal = FieldValue.ToString() + "{{" + ExportedContainerId + "}}";
                }
                else
                {
                    retVal = FieldValue;
                }
                return retVal;
            }
        }

        public FMRecordValue(FMField field)
        {
            this.Field = field;
        }
    }
}
