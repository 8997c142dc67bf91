/*
 * Marks an entity class with the table it maps to, an optional layout, and its primary key. The
 * key defaults to a text field named UUID.
 */
using System;

namespace BelleVex.ODBC
{
    [AttributeUsage(AttributeTargets.Class)]
    public class FMTableAttribute : Attribute
    {
        public String Name { get; private set; }
        public String? LayoutName { get; set; }
        public String PkFieldName { get; private set; }
        public FMFieldType PkFieldType { get; private set; }

        public FMTableAttribute(String name, String pkFieldName = "UUID", FMFieldType pkFieldType = FMFieldType.Text)
        {
            this.Name = name;
            this.PkFieldName = pkFieldName;
            this.PkFieldType = pkFieldType;
        }
    }
}
