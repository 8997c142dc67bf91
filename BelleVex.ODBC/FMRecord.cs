/*
 * Holds one result row as a list of values, one per column field. It exposes them either as
 * export-ready values in column order or as a field-to-value dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelleVex.ODBC
{
    public class FMRecord
    {
        public IEnumerable<Object> AsData => Values.Select(x => x.ExportValue);
        public Dictionary<FMField, Object> AsDataValues
        {
            get
            {
                // Built fresh on each read, so changes to the returned dictionary do not reach
                // Values; Add throws if two values carry equal fields.
                Dictionary<FMField, Object> retVal = new Dictionary<FMField, Object>();
                foreach (FMRecordValue value in Values)
                {
                    retVal.Add(value.Field, value.FieldValue);
                }
                return retVal;
            }
        }
        public List<FMRecordValue> Values { get; } = new List<FMRecordValue>();

        public FMRecord(List<FMField> fields)
        {
            foreach (FMField field in fields)
            {
                Values.Add(new FMRecordValue(field));
            }
        }
    }
}
