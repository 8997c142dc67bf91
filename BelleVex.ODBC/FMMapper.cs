/*
 * Turns attributed entity types into SQL text for select, single-row select, delete, insert and
 * update statements. It also builds JSON request bodies for field data, single-record lookups and
 * finds, and writes returned values back onto entity properties. Reflection over FMTableAttribute
 * and FMFieldAttribute supplies table names, field names, field types and which properties take
 * part in each operation, with GetProperties as the common filter. Values are rendered as literal
 * text according to field type. Container contents are the exception: they become "?"
 * placeholders, and their bytes are appended to a caller-supplied list in the order they appear.
 * Select queries and property mappings are cached per type and never evicted.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;

namespace BelleVex.ODBC
{
    public class FMMapper
    {
        #region DAPI Methods
        /// <summary>
        /// Only the full-field query, with propertiesToInclude null, is cached. A subset list
        /// always rebuilds the query and never touches the cache. For a table "Person" with fields
        /// Name and Id the result is SELECT "Person"."Name","Person"."Id" FROM "Person".
        /// </summary>
        public string ComposeSelectQuery<T>(List<string> propertiesToInclude = null)
        {
            var returnValue = "";

            var type = typeof(T);

            if (propertiesToInclude == null && _cachedSelectQueries.ContainsKey(type))
            {
                returnValue = _cachedSelectQueries[type];
            }
            else
            {
                var query = new StringBuilder();
                var tableName = GetTableName(type);

                query.Append("SELECT " + GetFieldList(type, propertiesToInclude, DbOperationTypes.Select) + " FROM \"" + tableName + "\"");

                returnValue = query.ToString();

                if (propertiesToInclude == null)
                {
                    _cachedSelectQueries.TryAdd(type, returnValue);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// The key clause compares LOWER of both sides, so the match ignores case. FETCH FIRST ROW
        /// ONLY keeps at most one row. The clause throws ArgumentException when the key name has no
        /// matching property.
        /// </summary>
        public string ComposeSelectSingleQuery<T>(object pk, List<string> propertiesToInclude = null)
        {
            var type = typeof(T);
            var pkDetail = GetTablePrimaryKey(type);

            var query = ComposeSelectQuery<T>(propertiesToInclude) + " " + GetPrimaryKeyWhereClause(type, pkDetail.FieldName, pkDetail.FieldType, pk) + " FETCH FIRST ROW ONLY";

            return query;
        }

        /// <summary>
        /// Uses the same case-insensitive key clause as the single select but has no row limit.
        /// Every row whose key matches, ignoring case, is deleted.
        /// </summary>
        public string ComposeDeleteSingleQuery<T>(object pk)
        {
            var type = typeof(T);
            var tableName = GetTableName(type);
            var pkDetail = GetTablePrimaryKey(type);
            var query = "DELETE FROM \"" + tableName + "\" " + GetPrimaryKeyWhereClause(type, pkDetail.FieldName, pkDetail.FieldType, pk);
            return query;
        }

        /// <summary>
        /// Builds one multi-row INSERT with a parenthesised tuple per entity. Tuple values follow
        /// the column order because both come from GetProperties with the same arguments. Returns
        /// an empty string when no property qualifies for Insert. An empty entities list leaves the
        /// text ending at "VALUES ".
        /// </summary>
        public string ComposeInsertQuery<T>(List<T> entities, List<string> propertiesToInclude = null, List<object> containerParameters = null)
        {
            var query = new StringBuilder();

            var type = typeof(T);
            var tableName = GetTableName(type);
            var properties = GetProperties(type, propertiesToInclude, true, DbOperationTypes.Insert);
            var values = new List<string>();
            
            if (properties?.Count > 0)
            {
                query.Append("INSERT INTO \"" + tableName + "\" (" + GetFieldList(type, propertiesToInclude, DbOperationTypes.Insert) + ") VALUES ");

                foreach (var entity in entities)
                {
                    var line = new List<string>();

                    foreach (var property in properties)
                    {
                        // Container values come back as PutAs(?,...). Their bytes are added to
                        // containerParameters row by row and column by column, which matches the
                        // order of the "?" marks in the text.
                        line.Add(GetQueryValue<T>(entity, property, containerParameters));
                    }

                    values.Add("("+string.Join(",", line)+")");
                }

                query.Append(string.Join(",", values));
            }

            return query.ToString();
        }

        /// <summary>
        /// The row is chosen by the pk argument, not by the entity's own key property. The result
        /// is empty when no property qualifies for Update, in which case no WHERE clause is added
        /// either.
        /// </summary>
        public string ComposeUpdateSingleQuery<T>(T entity, object pk, List<string> propertiesToInclude = null, List<object> containerParameters = null)
        {
            var query = new StringBuilder();

            var type = typeof(T);
            var tableName = GetTableName(type);
            var properties = GetProperties(type, propertiesToInclude, true, DbOperationTypes.Update);
            var pkDetails = GetTablePrimaryKey(type);
            var values = new List<string>();

            if (properties?.Count > 0)
            {
                query.Append("UPDATE \"" + tableName + "\" SET ");

                foreach (var property in properties)
                {
                    values.Add("\"" + GetFMFieldName(type, property.Name) + "\"=" + GetQueryValue(entity, property, containerParameters));
                }

                query.Append(string.Join(",", values));

                query.Append(" " + GetPrimaryKeyWhereClause(type, pkDetails.FieldName, pkDetails.FieldType, pk));
            }

            return query.ToString();
        }

        /// <summary>
        /// Falls back to the CLR type name when the type has no FMTableAttribute.
        /// </summary>
        public string GetTableName(Type target)
        {
            var returnValue = target.Name;

            FMTableAttribute attr = target.GetCustomAttribute<FMTableAttribute>();
            if (attr != null)
            {
                returnValue = attr.Name;
            }

            return returnValue;
        }

        /// <summary>
        /// For Select, each field is qualified with the quoted table name. Other operations get the
        /// quoted field name alone. With tablePrefix "p" and field Name, a select item becomes
        /// "Person"."Name" as p_Name, with the alias left unquoted.
        /// </summary>
        public string GetFieldList(Type target, List<string> propertiesToInclude, DbOperationTypes operationType, string tablePrefix = null)
        {
            var returnValue = new StringBuilder();
            var tableName = GetTableName(target);

            var properties = GetProperties(target, propertiesToInclude, true, operationType);

            if (properties?.Count > 0)
            {
                returnValue.Append(string.Join(",", properties.Select(x => (operationType == DbOperationTypes.Select ? "\"" + tableName + "\"." : "") + "\"" + GetFMFieldName(target, x.Name) + "\"" + (tablePrefix != null ? " as " + tablePrefix + "_" + GetFMFieldName(target, x.Name) : ""))));
            }

            return returnValue.ToString();
        }
        #endregion

        #region Portals Methods
        /// <summary>
        /// Builds {"fieldData":{...}} by hand. Field names are inserted without escaping. Values
        /// come from GetFieldsetValue, so text and containers are JSON-escaped strings, numbers are
        /// bare, and dates and times are quoted. A comma follows every pair except the last. The
        /// result is empty when no property qualifies.
        /// </summary>
        public string ComposeFieldset<T>(T entity, DbOperationTypes operationType, List<string> propertiesToInclude = null)
        {
            var returnValue = new StringBuilder();

            var type = typeof(T);

            var properties = GetProperties(type, propertiesToInclude, true, operationType);

            if (properties?.Count > 0)
            {
                returnValue.Append("{\"fieldData\":{");

                for (var i = 0; i < properties.Count; i++)
                {
                    returnValue.Append("\"" + GetFMFieldName(typeof(T), properties[i].Name) + "\": " + GetFieldsetValue(entity, properties[i]) + (i + 1 < properties.Count ? "," : ""));
                }

                returnValue.Append("}}");
            }

            return returnValue.ToString();
        }

        /// <summary>
        /// The key name is used exactly as given by the table attribute (or "UUID"), without
        /// passing through GetFMFieldName. The value is the SQL literal with its single quotes
        /// stripped. For example, Text "abc" renders 'abc' and is sent as abc.
        /// </summary>
        public string ComposeSingleRequest<T>(object pk)
        {
            var returnValue = new StringBuilder();

            var pkDetails = GetTablePrimaryKey(typeof(T));

            returnValue.Append("{\"query\":[{");
            returnValue.Append("\"" + pkDetails.FieldName + "\": \"" + GetFMFieldValue(pkDetails.FieldType, pk).Replace("'", "") + "\"");
            returnValue.Append("}],\"limit\": \"1\"}");

            return returnValue.ToString();
        }

        /// <summary>
        /// Each criterion becomes its own object in the query array. Keys and values are inserted
        /// without escaping. With limit 50 and {Name: x}, the body is {"query":[{"Name":
        /// "x"}],"limit": "50"}. Null or empty criteria give an empty array.
        /// </summary>
        public string ComposeFindRequest(Dictionary<string, string> criteria, int limit)
        {
            var returnValue = new StringBuilder();

            var pairs = new List<string>();

            returnValue.Append("{\"query\":[");
            if (criteria != null && criteria.Any())
            {
                foreach (var criterium in criteria)
                {
                    pairs.Add("{\"" + criterium.Key + "\": \"" + criterium.Value + "\"}");
                }

                returnValue.Append(string.Join<string>(',', pairs));
            }

            // The doubled braces in the format string emit a literal closing brace.
            returnValue.Append(string.Format("],\"limit\": \"{0}\"}}", limit));

            return returnValue.ToString();
        }


        #endregion

        /// <summary>
        /// When the attribute is present, its LayoutName is returned as it is, even if empty.
        /// Otherwise the CLR type name is used.
        /// </summary>
        public string GetTableLayoutName(Type target)
        {
            var returnValue = target.Name;

            FMTableAttribute attr = target.GetCustomAttribute<FMTableAttribute>();
            if (attr != null)
            {
                returnValue = attr.LayoutName;
            }

            return returnValue;
        }

        /// <summary>
        /// Without the attribute the key is "UUID" with type Text. The returned name is later
        /// looked up as a CLR property name, not as a field name.
        /// </summary>
        public (string FieldName, FMFieldType FieldType) GetTablePrimaryKey(Type target)
        {
            var returnValue = "UUID";
            var type = FMFieldType.Text;

            FMTableAttribute attr = target.GetCustomAttribute<FMTableAttribute>();
            if (attr != null)
            {
                returnValue = attr.PkFieldName;
                type = attr.PkFieldType;
            }

            return (returnValue, type);
        }

        /// <summary>
        /// This overload matches on FieldName only and assigns the raw value unchanged. The one
        /// exception is Guid and Guid? properties, which are parsed from the value's text. Null and
        /// DBNull values are skipped, leaving the property untouched. Names with no mapping are
        /// ignored. A runtime type that doesn't fit the property makes SetValue throw.
        /// </summary>
        public void SetEntityValues<T>(T entity, Dictionary<FMField, object> values)
        {
            var properties = GetPropertyMapping<T>();

            if (values?.Count > 0)
            {
                foreach (var value in values)
                {
                    if (value.Value != null && !(value.Value is DBNull))
                    {
                        var mapping = properties.FirstOrDefault(x => x.FieldName == value.Key.Name);
                        if (mapping != null)
                        {
                            if (mapping.Property.PropertyType == typeof(Guid) || mapping.Property.PropertyType == typeof(Guid?))
                            {
                                mapping.Property.SetValue(entity, Guid.Parse(value.Value.ToString()));
                            }
                            else
                            {
                                mapping.Property.SetValue(entity, value.Value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This overload also matches on RelationFieldName and converts text by field type. Null
        /// and DBNull values are skipped. An empty string is written as null for every type except
        /// Text and Container.
        /// </summary>
        public void SetEntityValues<T>(T entity, Dictionary<string, object> values)
        {
            var properties = GetPropertyMapping<T>();

            if (values?.Count > 0)
            {
                foreach (var value in values)
                {
                    if (value.Value != null && !(value.Value is DBNull))
                    {
                        // The first mapping in property order wins. GetFMRelationFieldName falls
                        // back to the property name, so a key equal to a property name also
                        // matches.
                        var mapping = properties.FirstOrDefault(x => x.FieldName == value.Key || x.RelationFieldName == value.Key );
                        if (mapping != null) 
                        {
                            if (mapping.Property.PropertyType == typeof(Guid) || mapping.Property.PropertyType == typeof(Guid?))
                            {
                                mapping.Property.SetValue(entity, Guid.Parse(value.Value.ToString()));
                            }
                            else
                            {
                                switch (mapping.FieldType)
                                {
                                    case FMFieldType.Text:
                                    case FMFieldType.Container:
                                        mapping.Property.SetValue(entity, value.Value);
                                        break;
                                    case FMFieldType.Number:
                                        if (string.IsNullOrEmpty(value.Value.ToString()))
                                        {
                                            mapping.Property.SetValue(entity, null);
                                        }
                                        else
                                        {
                                            // The value is stored as a double, so the property
                                            // must accept a double. For example, "12.5" becomes
                                            // 12.5, parsed with the current culture.
                                            var number = Convert.ToDouble(value.Value);
                                            mapping.Property.SetValue(entity, number);
                                        }
                                        break;
                                    case FMFieldType.Date:
                                        if (string.IsNullOrEmpty(value.Value.ToString()))
                                        {
                                            mapping.Property.SetValue(entity, null);
                                        }
                                        else
                                        {
                                            // Only the exact invariant MM/dd/yyyy form is
                                            // accepted; anything else throws.
                                            if (DateTime.TryParseExact(value.Value.ToString(), "MM/dd/yyyy", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime date))
                                            {
                                                mapping.Property.SetValue(entity, date);
                                            }
                                            else
                                            {
                                                throw new Exception(string.Format("Could not convert {0} to DateTime", value.Value));
                                            }
                                        }
                                        break;
                                    case FMFieldType.Time:
                                        if (string.IsNullOrEmpty(value.Value.ToString()))
                                        {
                                            mapping.Property.SetValue(entity, null);
                                        }
                                        else
                                        {
                                            if (DateTime.TryParseExact(value.Value.ToString(), "HH:mm:ss", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime time))
                                            {
                                                // Only the time of day is kept, so the property must
                                                // accept a TimeSpan.
                                                mapping.Property.SetValue(entity, time.TimeOfDay);
                                            }
                                            else
                                            {
                                                throw new Exception(string.Format("Could not convert {0} to TimeSpan", value.Value));
                                            }
                                        }
                                        break;
                                    case FMFieldType.Timestamp:
                                        if (string.IsNullOrEmpty(value.Value.ToString()))
                                        {
                                            mapping.Property.SetValue(entity, null);
                                        }
                                        else
                                        {
                                            // Requires the exact MM/dd/yyyy HH:mm:ss form, with a
                                            // 24-hour clock.
                                            if (DateTime.TryParseExact(value.Value.ToString(), "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime time))
                                            {
                                                mapping.Property.SetValue(entity, time);
                                            }
                                            else
                                            {
                                                throw new Exception(string.Format("Could not convert {0} to DateTime", value.Value));
                                            }
                                        }
                                        break;
                                    default:
                                        if (string.IsNullOrEmpty(value.Value.ToString()))
                                        {
                                            mapping.Property.SetValue(entity, null);
                                        }
                                        else
                                        {
                                            mapping.Property.SetValue(entity, value.Value);
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Without forDapi this renders an ODBC DATEVAL('yyyy-MM-dd') call. With forDapi it renders
        /// a quoted MM/dd/yyyy JSON string, formatted invariantly so the slashes are not replaced
        /// by the culture's date separator.
        /// </summary>
        public string GetDateValue(DateTime? value, bool forDapi = false)
        {
            return !forDapi ? $"DATEVAL('{value:yyyy-MM-dd}')" : FormattableString.Invariant($"\"{value:MM/dd/yyyy}\"");
        }

        /// <summary>
        /// hh is the hours component without days. A span of 26 hours (1.02:00:00) therefore
        /// renders as 02:00:00.
        /// </summary>
        public string GetTimeValue(TimeSpan? value, bool forDapi = false)
        {
            return !forDapi ? $"TIMEVAL('{value:hh\\:mm\\:ss}')" : $"\"{value:hh\\:mm\\:ss}\"";
        }

        public string GetTimestampValue(DateTime? value, bool forDapi = false)
        {
            return !forDapi ? $"TIMESTAMPVAL('{value:yyyy-MM-dd HH:mm:ss}')" : FormattableString.Invariant($"\"{value:MM/dd/yyyy HH:mm:ss}\"");
        }

        /// <summary>
        /// For SQL the text is wrapped in single quotes with embedded quotes doubled, so O'Brien
        /// becomes 'O''Brien' and null becomes ''. For JSON, JsonConvert.ToString produces an
        /// escaped, quoted string.
        /// </summary>
        public string GetTextValue(string value, bool forDapi = false)
        {
            return !forDapi ? $"'{value?.Replace("'", "''")}'" : JsonConvert.ToString(value);
        }

        /// <summary>
        /// Null gives "0". Otherwise the current culture's decimal separator is swapped for "." and
        /// the result must parse as an invariant float, or FormatException is thrown. Under a
        /// culture using ",", the double 3.5 arrives as "3,5" and returns "3.5". The returned text
        /// is the normalised input, not a reformatted number.
        /// </summary>
        public string GetNumberValue(string value)
        {
            if (value == null)
            {
                return "0";
            }

            var normalized = value.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".");

            if (!double.TryParse(normalized, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
            {
                throw new FormatException(string.Format("Could not convert {0} to a number", value));
            }

            return normalized;
        }

        /// <summary>
        /// Expects "name||contents". Exactly two non-empty parts give PutAs(?,'name') and hand the
        /// contents out. For example, "photo.jpg||&lt;base64 text&gt;" yields PutAs(?,'photo.jpg')
        /// plus the base64 text. Any other non-null input is returned as it is, and null gives ''.
        /// </summary>
        public string GetContainerValue(string value, out string containerValue)
        {
            var returnValue = value;
            containerValue = "";

            if (value != null)
            {
                var values = value.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                if (values.Length == 2)
                {
                    returnValue = "PutAs(?,'" + values[0].Replace("'", "''") + "')";
                    containerValue = values[1];
                }
            }
            else
            {
                returnValue = "''";
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the attribute's Name. When the property or the attribute is missing, the
        /// property name itself is returned.
        /// </summary>
        public string GetFMFieldName(Type target, string propertyName)
        {
            var returnValue = propertyName;

            var prop = target.GetProperty(propertyName);

            if (prop != null)
            {
                var attr = prop.GetCustomAttribute<FMFieldAttribute>();
                if (attr != null)
                {
                    returnValue = attr.Name;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Falls back to the property name when the property, its attribute, or the attribute's
        /// RelationFieldName is absent or empty.
        /// </summary>
        public string GetFMRelationFieldName(Type target, string propertyName)
        {
            var returnValue = propertyName;

            var prop = target.GetProperty(propertyName);

            if (prop != null)
            {
                var attr = prop.GetCustomAttribute<FMFieldAttribute>();
                if (attr != null && !string.IsNullOrEmpty(attr.RelationFieldName))
                {
                    returnValue = attr.RelationFieldName;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Text is the fallback when the property or its attribute is missing.
        /// </summary>
        public FMFieldType GetFieldType(Type target, string propertyName)
        {
            var returnValue = FMFieldType.Text;

            var prop = target.GetProperty(propertyName);

            if (prop != null)
            {
                var attr = prop.GetCustomAttribute<FMFieldAttribute>();
                if (attr != null)
                {
                    returnValue = attr.FieldType;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// A property without FMFieldAttribute renders as ''. GetProperties already excludes such
        /// properties, though.
        /// </summary>
        private string GetQueryValue<T>(T entity, PropertyInfo property, List<object> containerParameters)
        {
            var returnValue = "''";

            var value = property.GetValue(entity);

            var attr = property.GetCustomAttribute<FMFieldAttribute>();
            if (attr != null)
            {
                returnValue = GetFMFieldValue(attr.FieldType, value, containerParameters);
            }

            return returnValue;
        }

        private string GetFieldsetValue<T>(T entity, PropertyInfo property)
        {
            var returnValue = "''";

            var value = property.GetValue(entity);

            var attr = property.GetCustomAttribute<FMFieldAttribute>();
            if (attr != null)
            {
                returnValue = GetFieldsetValue(attr.FieldType, value);
            }

            return returnValue;
        }

        /// <summary>
        /// SQL rendering. A Date, Time or Timestamp field whose value has another runtime type,
        /// including null, stays ''.
        /// </summary>
        private string GetFMFieldValue(FMFieldType fieldType, object value, List<object> containerParameters = null)
        {
            var returnValue = "''";

            switch (fieldType)
            {
                case FMFieldType.Container:
                    returnValue = GetContainerValue(value?.ToString(), out string contents);
                    // The contents are base64 text; their bytes are bound to PutAs's parameter.
                    if (returnValue.StartsWith("PutAs(?"))
                    {
                        // Nothing is collected when containerParameters is null, yet the
                        // placeholder stays in the text. Invalid base64 throws FormatException.
                        containerParameters?.Add(Convert.FromBase64String(contents));
                    }
                    break;
                case FMFieldType.Date:
                    if (value is DateTime date)
                    {
                        returnValue = GetDateValue(date);
                    }
                    break;
                case FMFieldType.Number:
                    returnValue = GetNumberValue(value?.ToString());
                    break;
                case FMFieldType.Text:
                    returnValue = GetTextValue(value?.ToString());
                    break;
                case FMFieldType.Time:
                    if (value is TimeSpan time)
                    {
                        returnValue = GetTimeValue(time);
                    }
                    break;
                case FMFieldType.Timestamp:
                    if (value is DateTime timestamp)
                    {
                        returnValue = GetTimestampValue(timestamp);
                    }
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// JSON rendering, whose default is an empty JSON string. Numbers are emitted bare, and
        /// containers are sent as the escaped text of their value.
        /// </summary>
        private string GetFieldsetValue(FMFieldType fieldType, object value)
        {
            var returnValue = "\"\"";

            switch (fieldType)
            {
                case FMFieldType.Container:
                    returnValue = GetTextValue(value?.ToString(), true);
                    break;
                case FMFieldType.Date:
                    if (value is DateTime date)
                    {
                        returnValue = GetDateValue(date, true);
                    }
                    break;
                case FMFieldType.Number:
                    returnValue = GetNumberValue(value?.ToString());
                    break;
                case FMFieldType.Text:
                    returnValue = GetTextValue(value?.ToString(), true);
                    break;
                case FMFieldType.Time:
                    if (value is TimeSpan time)
                    {
                        returnValue = GetTimeValue(time, true);
                    }
                    break;
                case FMFieldType.Timestamp:
                    if (value is DateTime timestamp)
                    {
                        returnValue = GetTimestampValue(timestamp, true);
                    }
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Keeps public instance properties that have both a public getter and a public setter and
        /// carry FMFieldAttribute. forFieldList additionally requires IncludeInFieldList. An
        /// operation type requires the attribute's OperationTypes to contain that flag.
        /// propertiesToInclude lists CLR property names, not field names. The result is null only
        /// when the type has no such read-write properties; otherwise it may be empty, which
        /// callers check with ?.Count &gt; 0.
        /// </summary>
        private List<PropertyInfo> GetProperties(Type target, List<string> propertiesToInclude, bool forFieldList, DbOperationTypes? dbOperationType)
        {
            List<PropertyInfo> properties = null;
            var readWriteProperties = target.GetProperties(BindingFlags.Instance | BindingFlags.Public)?.Where(x => x.GetSetMethod() != null && x.GetGetMethod() != null);

            if (readWriteProperties != null && readWriteProperties.Count() > 0)
            {
                properties = new List<PropertyInfo>();

                foreach (var property in readWriteProperties)
                {
                    var attr = property.GetCustomAttribute<FMFieldAttribute>();
                    if (attr != null && (!forFieldList || attr.IncludeInFieldList) && (!dbOperationType.HasValue || attr.OperationTypes.HasFlag(dbOperationType)))
                    {
                        if (propertiesToInclude == null || propertiesToInclude.Contains(property.Name))
                        {
                            properties.Add(property);
                        }
                    }
                }
            }

            return properties;
        }

        #region Mapping Cache
        /// <summary>
        /// Entries are added but never removed, so attribute metadata is read once per type.
        /// </summary>
        private readonly ConcurrentDictionary<Type, string> _cachedSelectQueries = new ConcurrentDictionary<Type, string>();
        private readonly ConcurrentDictionary<Type, List<PropertyMapping>> _cachedPropertyMappings = new ConcurrentDictionary<Type, List<PropertyMapping>>();
        private readonly ConcurrentDictionary<Type, List<PropertyMapping>> _cachedPropertyPortalMappings = new ConcurrentDictionary<Type, List<PropertyMapping>>();


        /// <summary>
        /// Maps every attributed property, ignoring IncludeInFieldList and operation types. Only
        /// non-empty results are cached, so a type without attributed properties is reflected again
        /// on each call.
        /// </summary>
        private List<PropertyMapping> GetPropertyMapping<T>()
        {
            List<PropertyMapping> returnValue;

            var type = typeof(T);

            if (_cachedPropertyMappings.ContainsKey(type))
            {
                returnValue = _cachedPropertyMappings[type];
            }
            else
            {
                returnValue = new List<PropertyMapping>();
                var properties = GetProperties(type, null, false, null);

                if (properties?.Count > 0)
                {
                    foreach (var property in properties)
                    {
                        returnValue.Add(new PropertyMapping
                        {
                            Property = property,
                            FieldName = GetFMFieldName(type, property.Name),
                            RelationFieldName = GetFMRelationFieldName(type, property.Name),
                            FieldType = GetFieldType(type, property.Name)
                        });
                    }

                    _cachedPropertyMappings.TryAdd(type, returnValue);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// One entry per attributed property, with its field name, relation name and type resolved
        /// once.
        /// </summary>
        class PropertyMapping
        {
            public PropertyInfo Property { get; set; }
            public string FieldName { get; set; }
            public string RelationFieldName { get; set; }
            public FMFieldType FieldType { get; set; }
        }
        #endregion

        /// <summary>
        /// The key name must be a CLR property of the target, or ArgumentException is thrown. It is
        /// then mapped to its field name. For example, property Id mapped to field "id" with Text
        /// key "AbC" gives WHERE LOWER("Person"."id")=LOWER('AbC').
        /// </summary>
        private string GetPrimaryKeyWhereClause(Type target, string pkPropertyName, FMFieldType pkFieldType, object pk)
        {
            string returnValue;
            var tableName = GetTableName(target);

            if (target.GetProperty(pkPropertyName) != null)
            {
                returnValue = "WHERE LOWER(\"" + tableName + "\".\"" + GetFMFieldName(target, pkPropertyName) + "\")=LOWER(" + GetFMFieldValue(pkFieldType, pk) + ")";
            }
            else
            {
                throw new ArgumentException("The primary key field '" + pkPropertyName + "' does not have a corresponding property.");
            }

            return returnValue;
        }
    }
}
