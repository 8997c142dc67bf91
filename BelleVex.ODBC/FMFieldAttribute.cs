/*
 * Marks a property as mapped to a named field with a given FMFieldType. FMMapper only considers
 * properties carrying it, and filters them by IncludeInFieldList and OperationTypes.
 */
using System;

namespace BelleVex.ODBC
{
    [AttributeUsage(AttributeTargets.Property)]
    public class FMFieldAttribute : Attribute
    {
        public string Name { get; private set; }
        public FMFieldType FieldType { get; private set; }
        public bool IncludeInFieldList { get; set; }
        public DbOperationTypes OperationTypes { get; set; }
        public string RelationFieldName { get; set; }

        public FMFieldAttribute(string name, FMFieldType fieldType)
        {
            Name = name;
            FieldType = fieldType;
            IncludeInFieldList = true;
            // With this default, GetProperties includes the property for an operation only when
            // the Delete flag's bits contain that operation's bits.
            OperationTypes = DbOperationTypes.Delete;
        }
    }
}
