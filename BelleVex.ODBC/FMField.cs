/*
 * Describes one result column: its name, ordinal, precision, provider type, mapped FMFieldType and
 * nullability. A column is built either from a name, a type-name string and an ordinal, or from a
 * row of a schema table. Two GetType overloads map either .NET type names or SQL-style type names
 * onto FMFieldType. Both fall back to Text for any name they don't list.
 */
using System;
using System.Data;
using System.Data.Odbc;

namespace BelleVex.ODBC
{
    public class FMField
    {
        public string Name { get; set; }
        public int Index { get; set; }
        public int Precision { get; set; }
        public int ProviderType { get; set; }
        public FMFieldType DataType { get; set; }
        public bool AllowNull { get; set; }

        /// <summary>
        /// Returns null for a null or empty name. Otherwise precision and provider type are -1,
        /// since this path has no such information, and the column is treated as nullable.
        /// </summary>
        public static FMField Create(string name, string dataTypeName, int columnOrdinal)
        {
            FMField returnValue = null;

            if (!string.IsNullOrEmpty(name))
            {
                returnValue = new FMField
                {
                    Name = name,
                    Index = columnOrdinal,
                    Precision = -1,
                    ProviderType = -1,
                    DataType = GetType(dataTypeName),
                    AllowNull = true
                };
            }

            return returnValue;
        }

        /// <summary>
        /// Reads the ColumnName, ColumnOrdinal, NumericPrecision, ProviderType, DataType and
        /// AllowDBNull columns of the row. A value that doesn't parse, such as DBNull whose text is
        /// empty, leaves the property at its default. That default is 0 for the numbers, not the -1
        /// of the other overload, and false for AllowNull. A null row gives null.
        /// </summary>
        public static FMField Create(DataRow row)
        {
            FMField returnValue = null;

            if (row != null)
            {
                returnValue = new FMField
                {
                    Name = row["ColumnName"].ToString(),
                };

                if (int.TryParse(row["ColumnOrdinal"].ToString(), out int columnOrdinal))
                {
                    returnValue.Index = columnOrdinal;
                }

                if (int.TryParse(row["NumericPrecision"].ToString(), out int columnPrecision))
                {
                    returnValue.Precision = columnPrecision;
                }

                if (int.TryParse(row["ProviderType"].ToString(), out int providerType))
                {
                    returnValue.ProviderType = providerType;
                }

                // ProviderType has to be parsed first because it decides between Timestamp and
                // Date.
                returnValue.DataType = GetType(row["DataType"].ToString(), returnValue.ProviderType);

                if (bool.TryParse(row["AllowDBNull"].ToString(), out bool allowNull))
                {
                    returnValue.AllowNull = allowNull;
                }
            }


            return returnValue;
        }

        /// <summary>
        /// Matching ignores case and needs the full type name. For example, "System.Int64" gives
        /// Number, while "System.Boolean" or "System.Guid" fall through to Text. A null dataType
        /// throws on ToLowerInvariant.
        /// </summary>
        public static FMFieldType GetType(string dataType, int providerType)
        {
            FMFieldType returnValue = FMFieldType.Text;

            switch (dataType.ToLowerInvariant())
            {
                case "system.string":
                    returnValue = FMFieldType.Text;
                    break;
                case "system.double":
                case "system.decimal":
                case "system.int16":
                case "system.int32":
                case "system.int64":
                    returnValue = FMFieldType.Number;
                    break;
                case "system.datetime":
                    // Only provider type 5 yields Timestamp. Any other value, including the 0 left
                    // by a failed parse, gives Date.
                    returnValue = providerType == 5 ? FMFieldType.Timestamp : FMFieldType.Date;
                    break;
                case "system.timespan":
                    returnValue = FMFieldType.Time;
                    break;
                case "system.byte[]":
                    returnValue = FMFieldType.Container;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Names must match exactly after lowering. "DECIMAL[10]" gives Number, but "decimal[12]"
        /// or "int" fall through to Text.
        /// </summary>
        public static FMFieldType GetType(string dataTypeName)
        {
            FMFieldType returnValue = FMFieldType.Text;

            switch (dataTypeName.ToLowerInvariant())
            {
                case "varchar":
                    returnValue = FMFieldType.Text;
                    break;
                case "decimal":
                case "decimal[10]":
                case "double":
                    returnValue = FMFieldType.Number;
                    break;
                case "date":
                    returnValue = FMFieldType.Date;
                    break;
                case "timestamp":
                    returnValue = FMFieldType.Timestamp;
                    break;
                case "time":
                    returnValue = FMFieldType.Time;
                    break;
                case "blob":
                case "binary":
                    returnValue = FMFieldType.Container;
                    break;
            }

            return returnValue;
        }
    }
}
